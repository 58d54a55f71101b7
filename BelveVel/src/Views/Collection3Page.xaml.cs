/*
 * Xamarin.Forms page that sends an App Center start event before building its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BelveVel.Views
{
    public partial class Collection3Page : ContentPage
    {
        public Collection3Page()
        {
            // Tracked before InitializeComponent, so a layout failure still leaves the start event
            // recorded.
            Analytics.TrackEvent("Collection3Page Start");
			InitializeComponent();
        }
    }
}
