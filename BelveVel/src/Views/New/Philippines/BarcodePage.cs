/*
 * Shows a XAML-compiled Xamarin.Forms page and logs an App Center event each time one is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodePage : ContentPage
    {
        public BarcodePage()
        {
            // Sent before InitializeComponent, so the event is logged even if building the layout
            // throws.
            Analytics.TrackEvent("PHPBarcodePage Start");
            InitializeComponent();
        }
    }
}
