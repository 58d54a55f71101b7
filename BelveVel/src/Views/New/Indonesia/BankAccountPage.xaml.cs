/*
 * Code-behind for a XAML page that logs an App Center analytics event whenever it is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Plugin.Popups;
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia
{
    public partial class BankAccountPage : ContentPage
    {
        public BankAccountPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if XAML loading
            // throws.
            Analytics.TrackEvent("IDRBankAccountPage Start");
            InitializeComponent();
        }
    }
}
