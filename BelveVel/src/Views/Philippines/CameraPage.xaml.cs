using Microsoft.AppCenter.Analytics;
using BelveVel.Views.Camera;
using BelveVel.ViewModels.Philippines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage : ContentPage
    {
        public CameraPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if building the
            // layout fails.
            Analytics.TrackEvent("PHPCameraPage Start");

            InitializeComponent();
        }
        /// <summary>
        /// Hands the XAML-declared cameraView to the view model; the cast throws if the binding
        /// context is not a CameraPageViewModel; a null context is skipped.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext == null)
                return;
            ((CameraPageViewModel)BindingContext).CameraView = cameraView;
        }
    }
}
