/*
 * Code-behind for a Xamarin.Forms page whose constructor sends an App Center analytics event, then
 * builds the compiled XAML layout.
 */
using SkiaSharp;

using Newtonsoft.Json;

using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EddaAccountSettingsPage : ContentPage
    {
        public EddaAccountSettingsPage()
        {
            // Sent before InitializeComponent, so the event is still recorded if building the
            // layout throws.
            Analytics.TrackEvent("EddaAccountSettingsPage Start");
            InitializeComponent();
        }
    }
}
