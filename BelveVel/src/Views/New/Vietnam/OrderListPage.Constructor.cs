/*
 * Builds the order list page by loading its XAML-defined layout.
 */
using Syncfusion.XForms.ListView;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
namespace BelveVel.Views.New.Vietnam
{
    public partial class OrderListPage : ContentPage
    {
        public OrderListPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
