/*
 * Xamarin.Forms page that logs an App Center analytics event, then loads its compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPreviewPage : ContentPage
    {
        public ScanPreviewPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if loading the
            // layout throws.
            Analytics.TrackEvent("PHPScanPreviewPage Start");
            InitializeComponent();
        }
    }
}
