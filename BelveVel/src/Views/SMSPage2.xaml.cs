/*
 * Code-behind for a XAML page that records an analytics start event, loads its layout, and hides
 * the navigation back button.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    public partial class SMSPage2 : ContentPage
    {
        public SMSPage2()
        {
            // Tracked before InitializeComponent, so the event is sent even if loading the layout
            // throws.
            Analytics.TrackEvent("SMSPage2 Start");
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
