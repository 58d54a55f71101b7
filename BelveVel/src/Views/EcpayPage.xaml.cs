/*
 * Xamarin.Forms page whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EcpayPage : ContentPage
    {
        public EcpayPage()
        {
            // Elements named in the XAML stay null until this runs.
            InitializeComponent();
        }
    }
}
