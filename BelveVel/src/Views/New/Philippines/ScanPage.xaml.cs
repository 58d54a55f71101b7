/*
 * Code-behind for a XAML page whose constructor records an App Center analytics event and then
 * builds the page's compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using BelveVel.Service;
using BelveVel.ViewModels;
using BelveVel.ViewModels.New.Philippines;
using UXDivers.Grial;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage {
        public ScanPage() {
            // Tracking comes before InitializeComponent, so the event is recorded even if building
            // the layout throws.
            Analytics.TrackEvent("PHPScanPage Start");
            InitializeComponent();
        }
    }
}
