/*
 * Xamarin.Forms page code-behind that logs an App Center event, then builds its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia
{
    public partial class MarketPage : ContentPage
    {
        public MarketPage()
        {
            Analytics.TrackEvent("IDRMarketPage Start");
            InitializeComponent();
        }
    }
}
