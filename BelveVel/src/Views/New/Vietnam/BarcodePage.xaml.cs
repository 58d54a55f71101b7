/*
 * Builds the XAML-compiled barcode page and records an App Center analytics event whenever one is
 * constructed.
 */
using BelveVel.ViewModels;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodePage
    {
        public BarcodePage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // XAML throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDBarcodePage Start");
            InitializeComponent();
        }
    }
}
