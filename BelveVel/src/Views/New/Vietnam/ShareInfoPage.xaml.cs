/*
 * A compiled-XAML Xamarin.Forms page that logs an App Center analytics event each time it is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareInfoPage : ContentPage
    {
        public ShareInfoPage()
        {
            // Tracked before InitializeComponent, so the event is logged even if loading the XAML
            // throws.
            Analytics.TrackEvent("VNDShareInfoPage Start");
            InitializeComponent();
        }
    }
}
