/*
 * Sets up a preview page that logs its opening to App Center Analytics, then arranges its image
 * layout and title from the shared photo type.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.Models;

namespace BelveVel.Views.Vietnam
{
    public partial class CameraPreviewPage : ContentPage
    {
        public CameraPreviewPage()
        {
            Analytics.TrackEvent("VNDCameraPreviewPage Start");
            // This must run before img_layout is touched, because that element is created from the
            // XAML here.
            InitializeComponent();

            // Type 3 stacks the images vertically; every other value lays them side by side. Both
            // are centered.
            if(AppData.ARCPhotoType == 3)
            {
                img_layout.Orientation = StackOrientation.Vertical;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;

                Title = "Ảnh chân dung";
            }
            else
            {
                img_layout.Orientation = StackOrientation.Horizontal;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;

                Title = "Xác nhận thẻ cư trú";
            }
        }
    }
}
