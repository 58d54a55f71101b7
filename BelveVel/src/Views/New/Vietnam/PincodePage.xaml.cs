/*
 * Xamarin.Forms page code-behind that logs an App Center event, then loads its XAML layout.
 */
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Vietnam
{
    public partial class PincodePage : ContentPage
    {
        public PincodePage()
        {
            // Runs before InitializeComponent, so the event is sent even if XAML loading throws.
            Analytics.TrackEvent("VNDPincodePage Start");
            InitializeComponent();
        }
    }
}
