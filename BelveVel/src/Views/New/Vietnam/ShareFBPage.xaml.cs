/*
 * Code-behind for a XAML page that logs an App Center analytics event whenever an instance is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareFBPage : ContentPage
    {
        public ShareFBPage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // XAML throws.
            Analytics.TrackEvent("VNDShareFBPage Start");
            InitializeComponent();
        }
    }
}
