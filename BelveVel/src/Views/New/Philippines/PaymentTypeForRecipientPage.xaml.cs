/*
 * Builds a Xamarin.Forms page from compiled XAML and logs an App Center analytics event each time
 * one is created.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentTypeForRecipientPage : global::Xamarin.Forms.ContentPage
    {

		public PaymentTypeForRecipientPage()
        {
			// Logged before InitializeComponent, so the event is recorded even if loading the XAML
			// throws.
			Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PHPPaymentTypeForRecipientPage Start");

			InitializeComponent();

        }
    }
}
