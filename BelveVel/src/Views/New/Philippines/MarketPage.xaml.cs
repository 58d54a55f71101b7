/*
 * Code-behind for a XAML page that logs an App Center analytics event when constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPage : ContentPage
    {
        public MarketPage()
        {
            // Tracking happens before InitializeComponent, so the event is recorded even if
            // building the layout throws.
            Analytics.TrackEvent("PHPMarketPage Start");
            InitializeComponent();
        }
    }
}
