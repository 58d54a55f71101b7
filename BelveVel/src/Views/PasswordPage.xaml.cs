/*
 * Xamarin.Forms page code-behind that logs an App Center analytics event on each construction.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class PasswordPage : ContentPage
    {
        public PasswordPage()
        {
            // Logged before the XAML loads, so the event is recorded even if InitializeComponent
            // throws.
            Analytics.TrackEvent("PasswordPage Start");

            InitializeComponent();
        }
    }
}
