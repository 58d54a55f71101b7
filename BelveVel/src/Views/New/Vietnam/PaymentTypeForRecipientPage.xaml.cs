/*
 * Builds a XAML-compiled content page and reports a start event to App Center Analytics before
 * loading its layout.
 */
using Prism.Commands;
using BelveVel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentTypeForRecipientPage : ContentPage
	{
		public PaymentTypeForRecipientPage ()
		{
            // Tracked first, so the event is still sent if loading the layout throws.
            Analytics.TrackEvent("VNDPaymentTypeForRecipientPage Start");
            InitializeComponent ();
		}
    }
}
