/*
 * Login page that records an App Center analytics event, then loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            Analytics.TrackEvent("LoginPage Start");
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
