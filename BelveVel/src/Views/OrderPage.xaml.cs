/*
 * Builds the compiled XAML order page and records an App Center analytics event whenever one is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPage : ContentPage
    {
        public OrderPage()
        {
            // The event is sent before the XAML loads, so it is recorded even if
            // InitializeComponent throws.
            Analytics.TrackEvent("OrderPage Start");
            InitializeComponent();
        }
    }
}
