/*
 * Shows the photo just captured for AppData.ARCPhotoType and lets the user accept it or retake it.
 * OnNavigatedTo reads the bytes from AppData.member and wraps them in an image source. Send moves
 * on to a one-time finish page or to the scan page. Cancel clears that slot and goes back to the
 * camera page. The constructor picks an overlay image from the photo type and the device model
 * string. Rotate is a static SkiaSharp helper that turns encoded image bytes by any angle.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Vietnam
{
    public class CameraPreviewIOSPageViewModel : ViewModelBase
    {
        /// <summary>
        /// True when DeviceInfo.Model contains "iPhone1". That matches identifiers such as
        /// "iPhone10,3", "iPhone12,1" or "iPhone13,2", but not "iPhone9,1".
        /// </summary>
        private bool versionIs11 = DeviceInfo.Model.Contains("iPhone1");
        /// <summary>
        /// Used to exclude identifiers starting "iPhone10", which the check above also matches.
        /// </summary>
        private bool versionIs10 = DeviceInfo.Model.Contains("iPhone10");
        private ImageSource previewImage;
        public ImageSource PreviewImage
        {
            get { return this.previewImage; }
            set { this.SetProperty(ref this.previewImage, value); }
        }

        private string pic;
        public string Pic
        {
            get { return this.pic; }
            set { this.SetProperty(ref this.pic, value); }
        }

        public ContentPage page { get; set; }
        public DelegateCommand SendCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public CameraPreviewIOSPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
         : base(navigationService, dialogService)
        {
            this.SendCommand = new DelegateCommand(this.Send);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            if (AppData.ARCPhotoType == 3)
            {
                // Model "iPhone13,2" gives true and false here, which selects the _iphone12 image.
                // "iPhone10,3" gives true and true, and "iPhone8,1" gives false; both fall to the
                // plain image.
                if (versionIs11 && !versionIs10)
                {
                    this.Pic = "camera_preview1_people_iphone12";
                }
                else
                {
                    this.Pic = "camera_preview1_people";
                }
                    
            }
            else
            {
                if (versionIs11 && !versionIs10)
                {
                    this.Pic = "camera_preview1_2_iphone12";
                }
                else
                {
                    this.Pic = "camera_preview1_2";
                }
               
            }
        }

        private async void Send()
        {
            // CameraPreviewFinishPage is used once: it is cleared before navigating, so the next
            // preview falls back to VNDScanARCPage. The leading "/" makes Prism navigate
            // absolutely, replacing the navigation stack instead of pushing onto it.
            if (!string.IsNullOrEmpty(AppData.CameraPreviewFinishPage))
            {
                var finishPage = "/" + AppData.CameraPreviewFinishPage;
                AppData.CameraPreviewFinishPage = null;
                await NavigationService.NavigateAsync(finishPage);
            }
            else
            {
                await NavigationService.NavigateAsync("/VNDScanARCPage");
            }
        }

        private async void Cancel()
        {
            // AppData.member must be non-null here, which the camera page's capture handler
            // ensures. Only the slot for the current type is cleared. GoBackAsync then returns to
            // the camera page, whose OnNavigatedTo re-arms capture.
            if (AppData.ARCPhotoType == 1)
            {
                AppData.member.ARCFrontImage = null;
            }
            if (AppData.ARCPhotoType == 2)
            {
                AppData.member.ARCBackImage = null;
            }
            if (AppData.ARCPhotoType == 3)
            {
                AppData.member.ARCAndPeopleImage = null;
            }
            await NavigationService.GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Expects ARCPhotoType to be 1, 2 or 3. With any other value, source stays null and
            // the MemoryStream constructor throws ArgumentNullException when the image loads.
            byte[] source = null;
            if(AppData.ARCPhotoType == 1)
            {
                source = AppData.member.ARCFrontImage;
            }
            if (AppData.ARCPhotoType == 2)
            {
                source = AppData.member.ARCBackImage;
            }
            if (AppData.ARCPhotoType == 3)
            {
                source = AppData.member.ARCAndPeopleImage;
            }
            // The Stream delegate builds a new MemoryStream over the same array on each call, so a
            // reload never reads a stream that was already consumed.
            PreviewImage = new CustomStreamImageSource
            {
                Key = "PreviewImage",
                Stream = token => Task.FromResult((System.IO.Stream)new System.IO.MemoryStream(source))
            };
        }

        public static byte[] Rotate(byte[] source, double angle)
        {
            // SKBitmap.Decode returns null for bytes it cannot decode, and the Width access on the
            // next line then throws.
            var bitmap = SKBitmap.Decode(source);
            Console.WriteLine($"width:{bitmap.Width},hiegh:{bitmap.Height}");
            double radian = Math.PI * angle / 180;
            var sine = (float)Math.Abs(Math.Sin(radian));
            var cosine = (float)Math.Abs(Math.Cos(radian));
            var originalWidth = bitmap.Width;
            var originalHeight = bitmap.Height;
            // Size of the rotated bounding box. For a 100×50 bitmap at 30°, cos≈0.866 and sin=0.5
            // give width 86.6+25 and height 43.3+50, truncated to 111×93. At 90° the size becomes
            // 50×100.
            var rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            var rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);
            var rotationBmp = new SKBitmap(rotatedWidth, rotatedHeight, false);
            Console.WriteLine($"width:{rotationBmp.Width},hiegh:{rotationBmp.Height}");
            using (var canvas = new SKCanvas(rotationBmp))
            {
                // Moves the origin to the new centre, rotates about it, then shifts back by half
                // the original size, so the source centre lands on the new centre. The halves use
                // integer division before the float cast, so 111/2 becomes 55.
                canvas.Translate((float)(rotatedWidth / 2), (float)(rotatedHeight / 2));
                canvas.RotateDegrees((float)angle);
                canvas.Translate((float)(-originalWidth / 2), (float)(-originalHeight / 2));
                canvas.DrawBitmap(bitmap, new SKPoint());
            }
            // Returns the bitmap encoded as an image file.
            using (SKImage rotatedImage = SKImage.FromBitmap(rotationBmp))
            using (SKData encoded = rotatedImage.Encode())
            {
                // ToArray copies the bytes out, so the result stays valid after the SKData is
                // disposed.
                return encoded.ToArray();
            }
        }
    }
}
