/*
 * Login page recording an App Center analytics event when constructed.
 */
namespace BelveVel.Views.New.Philippines {
	using Microsoft.AppCenter.Analytics;
	using Xamarin.Forms;
	
	public partial class LoginPage : global::Xamarin.Forms.ContentPage {
		
		public LoginPage() {
            // Tracked before InitializeComponent, so it's recorded even if initialization throws.
            Analytics.TrackEvent("PHPLoginPage Start");
			InitializeComponent();
		}
	}
}
