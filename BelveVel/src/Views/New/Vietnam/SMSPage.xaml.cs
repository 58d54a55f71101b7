/*
 * Xamarin.Forms page whose constructor logs an App Center event, then loads its XAML.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    public partial class SMSPage : ContentPage
    {
        public SMSPage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if XAML loading
            // throws.
            Analytics.TrackEvent("VNDSMSPage Start");
            InitializeComponent();
        }
    }
}
