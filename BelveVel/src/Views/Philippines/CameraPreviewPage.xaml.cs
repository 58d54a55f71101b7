/*
 * Logs an analytics event when the page is created, loads the XAML layout, then stacks the images
 * side by side when AppData.ARCPhotoType is 3 and top to bottom otherwise. Both branches center
 * the stack and set the same title.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Philippines
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class CameraPreviewPage : ContentPage
    {
		public CameraPreviewPage()
        {

#pragma warning disable MSTEXP101 // Analytics.TrackEvent is for evaluation purposes only and is subject to change or removal in future updates. Suppress this diagnostic to proceed.
            Analytics.TrackEvent("PHPCameraPreviewPage Start");
#pragma warning restore MSTEXP101 // Analytics.TrackEvent is for evaluation purposes only and is subject to change or removal in future updates. Suppress this diagnostic to proceed.

			// This must run before img_layout is used, because the XAML load is what assigns that
			// field.
			this.InitializeComponent ();

            // Only the value 3 gives a horizontal layout; every other value, including 0, falls to
            // the vertical branch.
            if (AppData.ARCPhotoType == 3)
            {
                img_layout.Orientation = StackOrientation.Horizontal;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                Title = "Confirm ARC";
            }
            else
            {
                img_layout.Orientation = StackOrientation.Vertical;
                img_layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                Title = "Confirm ARC";
            }
        }
    }
}
