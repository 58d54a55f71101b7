/*
 * Page that logs an App Center analytics event when constructed, then loads its XAML layout.
 */
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    public partial class PreViewPage : ContentPage
    {
        public PreViewPage()
        {
            // Tracked before InitializeComponent, so the event is logged even if layout loading
            // throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDPreViewPage Start");
            InitializeComponent();
        }
    }
}
