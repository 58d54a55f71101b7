/*
 * Popup page that logs its start to analytics and builds its XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views
{
    public partial class CurrencyPopupPage : PopupPage
    {
        public CurrencyPopupPage()
        {
            Analytics.TrackEvent("CurrencyPopupPage Start");
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks back presses handled, so they never close the popup.
            return true;
        }
        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Returning false tells the popup plugin not to close on background taps.
            return false;
        }
    }
}
