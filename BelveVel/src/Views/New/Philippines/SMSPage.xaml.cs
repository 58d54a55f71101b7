/*
 * Xamarin.Forms page code-behind that logs an App Center event, then builds its XAML content.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMSPage : ContentPage
    {
        public SMSPage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // XAML throws.
            Analytics.TrackEvent("PHPSMSPage Start");
            InitializeComponent();
        }
    }
}
