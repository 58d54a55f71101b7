/*
 * Confirmation page for a captured photo: on construction it logs a start event, builds the XAML
 * layout, then arranges the preview images according to the shared photo type.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BelveVel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPreviewIOSPage : ContentPage
    {
        public CameraPreviewIOSPage()
        {


            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PHPCameraPreviewIOSPage Start");
            // Must run before img_layout is used, since it creates the named elements.
            InitializeComponent();

            // Type 3 stacks images vertically; any other value lays them side by side.
            if (AppData.ARCPhotoType == 3)
            {
                img_layout.Orientation = Xamarin.Forms.StackOrientation.Vertical;
                img_layout.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                this.Title = "Confirm ARC";
            }
            else
            {
                img_layout.Orientation = Xamarin.Forms.StackOrientation.Horizontal;
                img_layout.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
                this.Title = "Confirm ARC";
            }
        }
    }
}
