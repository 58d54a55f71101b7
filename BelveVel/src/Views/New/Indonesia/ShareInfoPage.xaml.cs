/*
 * Xamarin.Forms page that logs an App Center analytics event each time it is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareInfoPage : ContentPage
    {
        public ShareInfoPage()
        {
            // Tracked before InitializeComponent, so the event is logged even if building the XAML
            // layout throws.
            Analytics.TrackEvent("IDRShareInfoPage Start");
            InitializeComponent();
        }
    }
}
