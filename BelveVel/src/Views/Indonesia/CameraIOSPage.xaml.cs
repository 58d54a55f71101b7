using Prism.Ioc;
using Prism.Services.Dialogs;
using BelveVel.ViewModels.Indonesia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraIOSPage : ContentPage
    {
        public CameraIOSPage()
        {
            Analytics.TrackEvent("IDRCameraIOSPage Start");
            InitializeComponent();
        }

        /// <summary>
        /// Hands the camera view to the binding context when it is a
        /// CameraIOSPageViewModel; any other context, including null, is skipped.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is CameraIOSPageViewModel viewModel)
                viewModel.CameraView = cameraView;
        }


    }
}
