/*
 * Code-behind for a Xamarin.Forms page that logs an App Center analytics event on construction,
 * then loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExchangePage : ContentPage
    {
        public ExchangePage()
        {
            // The event is sent before InitializeComponent, so it is recorded even if loading the
            // XAML throws.
            Analytics.TrackEvent("PHPExchangePage Start");
            InitializeComponent();
        }
    }
}
