/*
 * Page that reports an App Center event when constructed, then loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class ReConsentPage : ContentPage
    {
        public ReConsentPage()
        {
            // Sent before InitializeComponent, so the event goes out even if layout loading
            // throws.
            Analytics.TrackEvent("ReConsentPage Start");
            InitializeComponent();
        }
    }
}
