/*
 * Xamarin.Forms page code-behind that logs an App Center analytics event when constructed, then
 * loads its compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExchangePrePage : ContentPage
    {
        public ExchangePrePage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // XAML throws.
            Analytics.TrackEvent("IDRExchangePrePage Start");

            InitializeComponent();
        }
    }
}
