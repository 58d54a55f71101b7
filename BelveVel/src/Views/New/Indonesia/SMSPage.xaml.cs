/*
 * Xamarin.Forms page whose constructor records an App Center analytics event, then loads its XAML
 * layout.
 */
using Xamarin.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Indonesia
{
    public partial class SMSPage : ContentPage
    {
        public SMSPage()
        {
            // Runs before InitializeComponent, so the event is recorded even if layout loading
            // throws.
            Analytics.TrackEvent("IDRSMSPage Start");
            InitializeComponent();
        }
    }
}
