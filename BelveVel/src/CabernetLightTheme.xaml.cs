/*
 * Xamarin.Forms resource dictionary whose entries come from its paired XAML, loaded when the
 * constructor calls InitializeComponent.
 */
namespace BelveVel {

	public partial class CabernetLightTheme : Xamarin.Forms.ResourceDictionary {
		public CabernetLightTheme() {
			InitializeComponent();
		}
	}
}
