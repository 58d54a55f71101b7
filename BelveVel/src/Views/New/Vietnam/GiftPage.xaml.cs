/*
 * Xamarin.Forms page that records an App Center analytics event each time it is constructed.
 */
namespace BelveVel.Views.New.Vietnam
{
    public partial class GiftPage : global::Xamarin.Forms.ContentPage
    {
        public GiftPage()
        {
            // Logged before the XAML loads, so the event is sent even if InitializeComponent
            // throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDGiftPage Start");
            InitializeComponent();
        }
    }
}
