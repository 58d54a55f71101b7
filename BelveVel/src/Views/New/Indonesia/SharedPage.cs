/*
 * Xamarin.Forms page that reports an App Center analytics event, then builds its XAML-defined
 * layout.
 */
# pragma warning disable 162
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Indonesia
{
	public partial class SharedPage : global::Xamarin.Forms.ContentPage
	{

		public SharedPage()
		{
			// The event is sent before InitializeComponent, so it is recorded even if loading the
			// layout throws.
			Analytics.TrackEvent("IDRSharedPage Start");
			InitializeComponent();
		}
	}
}
