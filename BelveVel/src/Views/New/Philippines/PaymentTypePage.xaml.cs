/*
 * Page code-behind that records an App Center analytics event, then loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class PaymentTypePage : ContentPage
    {
        public PaymentTypePage()
        {
            // Sent before InitializeComponent, so the event is logged even if layout loading
            // throws.
            Analytics.TrackEvent("PHPPaymentTypePage Start");
            InitializeComponent();
        }
    }
}
