/*
 * A XAML-compiled page that logs an App Center event each time it is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftPage
    {
        public GiftPage()
        {
            // Runs before InitializeComponent, so the event is logged even if loading the layout
            // throws.
            Analytics.TrackEvent("IDRGiftPage Start");
            InitializeComponent();
        }
    }
}
