/*
 * Login page code-behind that logs an App Center event each time an instance is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage ()
		{
            // Runs before InitializeComponent, so the event is tracked even if loading the XAML
            // throws.
            Analytics.TrackEvent("VNDLoginPage Start", null);
            InitializeComponent();

        }
    }
}
