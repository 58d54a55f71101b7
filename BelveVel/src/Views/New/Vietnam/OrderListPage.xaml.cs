/*
 * Xamarin.Forms page whose constructor only loads the layout declared in its XAML markup.
 */
using Xamarin.Forms;
using Prism.Navigation;
using System.Runtime.CompilerServices;
using Prism.Services.Dialogs;

namespace BelveVel.Views.New.Vietnam
{
    public partial class OrderListPage : ContentPage
    {
        public OrderListPage()
        {
            // Builds the XAML-declared controls; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
