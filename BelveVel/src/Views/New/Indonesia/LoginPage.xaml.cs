/*
 * Code-behind for a XAML-compiled page that records an analytics event when constructed, then
 * builds its layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            Analytics.TrackEvent("IDRLoginPage Start");
            // Builds the page's XAML-declared controls; the event is sent before this runs.
            InitializeComponent();
        }
    }
}
