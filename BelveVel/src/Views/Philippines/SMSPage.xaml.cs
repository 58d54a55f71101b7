/*
 * Xamarin.Forms page that logs an App Center analytics event each time it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMSPage : ContentPage
    {
        public SMSPage()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PHPSMSPage Start");
            // The event is tracked first, so it is logged even if XAML loading fails.
            InitializeComponent();
        }
    }
}
