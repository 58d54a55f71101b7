/*
 * Tabbed page that logs an analytics event on creation, loads its XAML, then colors its tab bar.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            Analytics.TrackEvent("MainPage Start");
            InitializeComponent();
            var barColor = Color.FromHex("#ff9d00");
            // Assigned after InitializeComponent, so it overrides any bar color set in the XAML.
            BarBackgroundColor = barColor;
        }
    }
}
