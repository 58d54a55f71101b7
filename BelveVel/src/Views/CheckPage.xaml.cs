/*
 * Xamarin.Forms page that records an App Center start event, then loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BelveVel.Views
{
    public partial class CheckPage : ContentPage
    {
        public CheckPage()
        {
            // Logged first, so the start is recorded even if loading the layout throws.
            Analytics.TrackEvent("CheckPage Start");
			InitializeComponent();
        }
    }
}
