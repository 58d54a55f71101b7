/*
 * Code-behind for a XAML item-template view whose constructor logs an App Center analytics event,
 * then builds the view from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BelveVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ArticlesBrowserHeaderItemTemplate : ContentView
	{
		public ArticlesBrowserHeaderItemTemplate ()
		{
            // Tracked before InitializeComponent, so the event is sent even if loading the XAML
            // throws.
            Analytics.TrackEvent("ArticlesBrowserHeaderItemTemplate Start");

            InitializeComponent ();
		}
	}
}
