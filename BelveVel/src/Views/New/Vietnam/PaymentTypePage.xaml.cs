/*
 * Xamarin.Forms page that logs an App Center analytics event when created, then loads its
 * XAML-defined layout.
 */
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Vietnam
{
    public partial class PaymentTypePage : ContentPage
    {
        public PaymentTypePage()
        {
            // Logged before InitializeComponent, so the event is recorded even if loading the
            // layout throws.
            Analytics.TrackEvent("VNDPaymentTypePage Start");

            InitializeComponent();
        }
    }
}
