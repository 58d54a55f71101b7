/*
 * Page that records an analytics event when constructed, builds its XAML layout, and hands the
 * layout's camera view to its view model whenever the binding context changes.
 */
using BelveVel.Views.Camera;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.ViewModels.Philippines;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BelveVel.Views.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraIOSPage : ContentPage
    {
        #region Public

        #region Constructors

        public CameraIOSPage()
        { 
           Analytics.TrackEvent("PHPCameraIOSPage Start");
          
           InitializeComponent();
     
        }
#endregion

        #endregion

#region Overrides

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context of another type throws here, and a null context is skipped.
            var page = (CameraIOSPageViewModel)BindingContext;
            if (page == null)
                return;
            // Runs on each context change, so every newly set view model receives the same
            // cameraView element.
            page.CameraView = cameraView;
        }

        #endregion
    }
}
