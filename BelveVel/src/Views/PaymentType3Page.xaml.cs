/*
 * Builds a page that logs a start event to App Center Analytics, loads its compiled XAML, then
 * sets its icon and title.
 */
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelveVel.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentType3Page : ContentPage
	{
		public PaymentType3Page ()
		{
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // layout throws.
            Analytics.TrackEvent("PaymentType3Page Start");
            InitializeComponent();
            IconImageSource = "exchange";

            Title = Language.GetString("135");
        }
	}
}
