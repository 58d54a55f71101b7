/*
 * Logs an App Center event on each page construction, then loads the XAML-defined UI.
 */
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.Vietnam
{
    public partial class ARCScanPreviewPage
    {

        public ARCScanPreviewPage()
        {
            // Logged first, so it's recorded even if InitializeComponent throws.
            Analytics.TrackEvent("VNDARCScanPreviewPage Start");
            this.InitializeComponent();
        }
    }



}
