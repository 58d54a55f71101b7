/*
 * Builds the passport-scanning page from compiled XAML, logging an App Center analytics event on
 * each construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPassportPage : ContentPage
    {
        public ScanPassportPage()
        {
            // Tracked before InitializeComponent, so the event is sent even if loading the XAML
            // throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("IDRScanPassportPage Start");

            InitializeComponent();
        }
    }
}
