/*
 * Compiled XAML page that sends an analytics event on each construction, then loads its layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderEditPage : ContentPage
    {
        public OrderEditPage()
        {
            // Sent first, so the event is logged even if InitializeComponent throws.
            Analytics.TrackEvent("PHPOrderEditPage Start");
            InitializeComponent();
        }
    }
}
