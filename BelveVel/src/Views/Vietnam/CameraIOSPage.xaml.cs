using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.Vietnam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraIOSPage : ContentPage
    {
        public CameraIOSPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if building the
            // XAML fails.
            Analytics.TrackEvent("VNDCameraIOSPage Start");
            InitializeComponent();
        }

        /// <summary>
        /// Hands the named camera view to the view model; the cast throws if the binding context is
        /// not a CameraIOSPageViewModel; null is skipped.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext == null)
                return;
            ((CameraIOSPageViewModel)BindingContext).CameraView = cameraView;
        }
    }
}
