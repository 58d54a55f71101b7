/*
 * Compiled XAML page code-behind that logs an analytics event on construction.
 */
using Prism.Navigation.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage
    {

        public LoginPage()
        {
            // Tracked first, so it is recorded even if InitializeComponent throws.
            Analytics.TrackEvent("VNDLoginPage Start");
            InitializeComponent();
        }
    }
}
