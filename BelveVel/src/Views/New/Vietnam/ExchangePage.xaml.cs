/*
 * A XAML-compiled page that logs an App Center event on each construction, then builds its markup.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExchangePage : ContentPage
    {
        public ExchangePage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // markup throws.
            Analytics.TrackEvent("VNDExchangePage Start");
            InitializeComponent();
        }
    }
}
