/*
 * Defines a compiled XAML content page that logs an App Center analytics event whenever one is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftPage : ContentPage
    {
        public GiftPage()
        {
            // The event is tracked before the XAML loads, so it is still recorded if
            // InitializeComponent throws.
            Analytics.TrackEvent("PHPGiftPage Start");
            InitializeComponent();
        }
    }
}
