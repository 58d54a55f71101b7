/*
 * Page code-behind that tracks an analytics event when constructed, then loads its compiled XAML.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage
    {
        public ScanPage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // XAML throws.
            Analytics.TrackEvent($"VNDScanPage Start");
            InitializeComponent();
        }
    }
}
