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
        /// The hard cast throws NullReferenceException when the binding context is not
        /// CameraIOSPageViewModel, including when it is cleared to null.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as CameraIOSPageViewModel).CameraView = cameraView;
        }


    }
}
