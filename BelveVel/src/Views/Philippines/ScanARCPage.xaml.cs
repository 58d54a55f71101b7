/*
 * Records an App Center start event, loads the XAML layout, then sets the page title.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;


namespace BelveVel.Views.Philippines
{
	public partial class ScanARCPage : ContentPage
	{
		public ScanARCPage()
		{
            // Runs before InitializeComponent, so the event is recorded even if loading the layout
            // throws.
            Analytics.TrackEvent("PHPScanARCPage Start");
            InitializeComponent();
            Title = "Upload ARC photo";
        }
    }
}
