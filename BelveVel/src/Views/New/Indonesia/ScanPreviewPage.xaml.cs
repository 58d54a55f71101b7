/*
 * Defines a compiled-XAML page whose constructor reports a start event to App Center analytics,
 * then loads its layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScanPreviewPage : ContentPage
    {
        public ScanPreviewPage()
        {
            // Tracking runs before InitializeComponent, so the event is still reported if loading
            // the XAML throws.
            Analytics.TrackEvent("IDRScanPreviewPage Start");
            InitializeComponent();
        }
    }

}
