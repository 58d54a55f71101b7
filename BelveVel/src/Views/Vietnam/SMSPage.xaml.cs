/*
 * Xamarin.Forms page whose constructor logs an App Center analytics event, then loads its compiled
 * XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMSPage : ContentPage
    {
        public SMSPage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if layout loading
            // throws.
            Analytics.TrackEvent("VNDSMSPage Start");
            
            InitializeComponent();
        }
    }
}
