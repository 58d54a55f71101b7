/*
 * Xamarin.Forms page code-behind that logs an App Center event, then loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class FinishPage : ContentPage
    {
        public FinishPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if XAML loading
            // throws.
            Analytics.TrackEvent("FinishPage Start");
            InitializeComponent();
        }
    }
}
