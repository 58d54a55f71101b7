/*
 * Shows an order type page and records an App Center event each time one is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderTypePage : ContentPage
	{
		public OrderTypePage()
		{
			Analytics.TrackEvent("VNDPaymentTypePage Start");
			// Builds the XAML-declared controls, which stay unset until this call.
			InitializeComponent();
		}
	}
}
