/*
 * Page whose constructor logs an App Center event, then loads its compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareFBPage : ContentPage
    {
        public ShareFBPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if loading the
            // layout throws.
            Analytics.TrackEvent("PHPShareFBPage Start");
            InitializeComponent();
        }
    }
}
