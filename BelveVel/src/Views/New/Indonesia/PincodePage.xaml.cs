/*
 * Code-behind for the pincode page: logs an App Center event, then loads the XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia
{
    public partial class PincodePage : ContentPage
    {
        public PincodePage()
        {
            // Tracked before layout loading, so the event is recorded even if InitializeComponent
            // throws.
            Analytics.TrackEvent("IDRPincodePage Start");
            InitializeComponent();
        }
    }
}
