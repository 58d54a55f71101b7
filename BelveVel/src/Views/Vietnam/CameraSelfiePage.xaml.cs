using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels;
using BelveVel.ViewModels.Vietnam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraSelfiePage : ContentPage
    {
        public CameraSelfiePage()
        {
            Analytics.TrackEvent("VNDCameraSelfiePage Start");

            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Hard cast: binding context must be a CameraSelfiePageViewModel, otherwise this
            // throws; a null context leaves vm null and is skipped.
            CameraSelfiePageViewModel vm = (CameraSelfiePageViewModel)this.BindingContext;
            if (vm == null)
                return;

            // Hands the view model the CameraView declared in XAML so capture can drive it
            // directly.
            vm.CameraView = cameraView2;
        }
    }
}
