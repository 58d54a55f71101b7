/*
 * A Xamarin.Forms page that logs an App Center event when constructed, then loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using UXDivers.Grial;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    public partial class DiscountPage : ContentPage
    {
        public DiscountPage()
        {
            // Logged before InitializeComponent, so it is recorded even if loading the XAML
            // throws.
            Analytics.TrackEvent("VNDDiscountPage Start");
            InitializeComponent();
        }
    }
}
