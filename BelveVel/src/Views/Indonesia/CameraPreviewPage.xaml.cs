/*
 * Page that logs its opening to App Center Analytics, then lays out its image stack and sets its
 * title from the photo type stored in AppData.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPreviewPage : ContentPage
    {        
        public CameraPreviewPage()
        {
            Analytics.TrackEvent("IDRCameraPreviewPage Start");
            // Must run before the branch below, which needs img_layout to exist.
            InitializeComponent();
            // Type 3 sets images side by side; any other value stacks them vertically.
            if (Models.AppData.ARCPhotoType == 3)
            {
                img_layout.Orientation = StackOrientation.Horizontal;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                this.Title = "Foto selfie";
            }
            else
            {
                img_layout.Orientation = StackOrientation.Vertical;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                this.Title = "Konfirmasi ARC";
            }
        }
    }
}
