/*
 * Xamarin.Forms page that logs an App Center event on each construction, then loads its XAML.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class NorlaTraDatePage : ContentPage
    {
		public NorlaTraDatePage()
        {
			// Tracked before InitializeComponent, so the event is sent even if XAML loading
			// throws.
			Analytics.TrackEvent("PHPIRamitDatePage Start");
			InitializeComponent();
		}
    }
}
