using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.Indonesia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage : ContentPage
    {
        public CameraPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if building the
            // page fails.
            Analytics.TrackEvent("IDRCameraPage Start");
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Assumes the binding context is a CameraPageViewModel or null; a null context is skipped,
            // and any other context throws here, since this runs whenever the context changes.
            CameraPageViewModel VM = (CameraPageViewModel)BindingContext;
            if (VM != null)
                VM.CameraView = cameraView;
        }
    }
}
