/*
 * Code-behind for a XAML page whose constructor logs an App Center analytics event, then builds
 * the page from its markup.
 */
using FFImageLoading.Transformations;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareFBPage : ContentPage
    {
        public ShareFBPage()
        {
            // Logged before InitializeComponent, so the event is sent even if building the page
            // then throws.
            Analytics.TrackEvent("IDRShareFBPage Start");
            InitializeComponent ();
        }
    }
}
