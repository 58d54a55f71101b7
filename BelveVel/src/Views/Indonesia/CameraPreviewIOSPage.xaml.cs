/*
 * Code-behind for a camera preview page: on construction it logs an analytics event, loads its
 * XAML, then sets the image row's orientation and the page title from the shared
 * AppData.ARCPhotoType value.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Models;
using BelveVel.ViewModels.Indonesia;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPreviewIOSPage : ContentPage
    {
        public CameraPreviewIOSPage()
        {
            Analytics.TrackEvent("IDRCameraPreviewIOSPage Start");
            // This must run before img_layout is touched, because the XAML-named field is only
            // assigned here.
            InitializeComponent();
            // Only type 3 gets a horizontal layout; every other value, including an unset one,
            // takes the vertical branch.
            if (AppData.ARCPhotoType == 3)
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
