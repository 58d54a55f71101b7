using BelveVel.ViewModels.Vietnam;
using BelveVel.Views.Camera;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage : ContentPage
    {
        public CameraPage()
        {
            // Logged before InitializeComponent, so the event records even if XAML loading fails.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDCameraPage Start");
            InitializeComponent();

        }

        /// <summary>
        /// Runs on every BindingContext change; the cast throws InvalidCastException if the context
        /// is not a CameraPageViewModel; a null context is skipped.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            //Binding the CameraView instance of the Page to the CameraView instance
            //of the ViewModel. This is needed to support CameraView interactions with
            //View.
            if (BindingContext == null)
                return;
            ((CameraPageViewModel)BindingContext).CameraView = cameraView;
        }
    }
}
