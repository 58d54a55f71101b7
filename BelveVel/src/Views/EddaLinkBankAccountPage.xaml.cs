/*
 * Code-behind for a Xamarin.Forms page that records an App Center analytics event each time it is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EddaLinkBankAccountPage : ContentPage
    {
        public EddaLinkBankAccountPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if loading the XAML
            // throws.
            Analytics.TrackEvent("EddaLinkBankAccountPage Start");
            InitializeComponent();
        }
    }
}
