/*
 * Content view loaded from XAML that logs an App Center analytics event whenever an instance is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel
{
    public partial class GiftItemTemplate : ContentView
    {
        public GiftItemTemplate()
        {
            // Logged before InitializeComponent, so the event is sent even if XAML loading throws.
            Analytics.TrackEvent("GiftItemTemplate Start");
            InitializeComponent();
        }
    }
}
