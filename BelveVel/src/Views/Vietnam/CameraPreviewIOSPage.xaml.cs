/*
 * Logs the page's start to App Center Analytics, then stacks the images vertically or side by side
 * and sets the title, both chosen by the shared AppData.ARCPhotoType.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using BelveVel.Models;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPreviewIOSPage : ContentPage
    {
        public CameraPreviewIOSPage()
        {
            Analytics.TrackEvent("VNDCameraPreviewIOSPage Start");
            // Must come before the img_layout changes below, since img_layout is not set until the
            // XAML loads.
            InitializeComponent();
            // Only the value 3 takes this branch; every other value gets the horizontal layout.
            if (AppData.ARCPhotoType == 3)
            {
                img_layout.Orientation = StackOrientation.Vertical;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                this.Title = "Ảnh chân dung";
            }
            else
            {

                img_layout.Orientation = StackOrientation.Horizontal;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                this.Title = "Xác nhận thẻ cư trú";
            }
        }
    }
}
