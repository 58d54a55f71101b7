/*
 * Code-behind for a XAML page whose constructor logs an App Center analytics event, then loads the
 * page's XAML layout.
 */
using Prism.Behaviors;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Philippines
{
    public partial class BankAccountPage : ContentPage
    {
        public BankAccountPage()
        {
            // Tracked before InitializeComponent, so the event is logged even if loading the XAML
            // throws.
            Analytics.TrackEvent("PHPBankAccountPage Start");
            InitializeComponent();
        }
    }
}
