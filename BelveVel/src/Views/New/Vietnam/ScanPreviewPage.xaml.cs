/*
 * Records an App Center analytics event each time this Xamarin.Forms page is constructed, then
 * loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    public partial class ScanPreviewPage : ContentPage
    {
        public ScanPreviewPage()
        {
            // Runs before InitializeComponent, so the event is logged even if the XAML fails to
            // load.
            Analytics.TrackEvent("VNDScanPage Start");
            InitializeComponent();
        }
    }
}
