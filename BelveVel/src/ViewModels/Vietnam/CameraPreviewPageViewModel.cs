/*
 * Preview step after the camera page. On arrival, it loads the image bytes stored in
 * AppData.member for AppData.ARCPhotoType into a bindable image source. SendCommand accepts the
 * photo and navigates absolutely, either to a finish page queued in
 * AppData.CameraPreviewFinishPage or to VNDScanARCPage. CancelCommand discards that photo and pops
 * back to the camera. Rotate is a standalone SkiaSharp routine that re-encodes an image turned by
 * a given number of degrees.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using SkiaSharp;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Vietnam
{
    public class CameraPreviewPageViewModel : ViewModelBase
    {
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

        public CameraPreviewPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
         : base(navigationService, dialogService)
        {
            this.SendCommand = new DelegateCommand(this.Send);
            this.CancelCommand = new DelegateCommand(this.Cancel);

            // Type 3 gets the camera_preview1_people overlay, and every other type shares
            // camera_preview1_2.
            if (AppData.ARCPhotoType == 3)
            {
                this.Pic = "camera_preview1_people";
            }
            else
            {
                this.Pic = "camera_preview1_2";
            }
        }

        private async void Send()
        {
            // The finish page is read and cleared in one step, so it applies to a single Send
            // only. The "/" prefix resets the navigation stack; without it the page would be
            // pushed on top of the camera screens.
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
            // Assumes AppData.member is set, as it is after any capture. Nulling the slot means a
            // later send cannot pick up the rejected photo. GoBackAsync then reveals the camera
            // page, which subscribes again in its OnNavigatedTo.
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

            // Only types 1 to 3 fill source. A null source makes the stream factory throw
            // ArgumentNullException once the image is requested.
            byte[] source = null;
            if (AppData.ARCPhotoType == 1)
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
            // The factory is called each time the image is loaded, so it returns a new
            // MemoryStream each time rather than one stream that would already be at its end.
            PreviewImage = new CustomStreamImageSource
            {
                Key = "PreviewImage",
                Stream = token => Task.FromResult((System.IO.Stream)new System.IO.MemoryStream(source))
            };
        }

        public static byte[] Rotate(byte[] source, double angle)
        {
            // A null result from Decode, for data that is not an image, makes the next line throw.
            var bitmap = SKBitmap.Decode(source);
            Console.WriteLine($"width:{bitmap.Width},hiegh:{bitmap.Height}");
            double radian = Math.PI * angle / 180;
            var sine = (float)Math.Abs(Math.Sin(radian));
            var cosine = (float)Math.Abs(Math.Cos(radian));
            var originalWidth = bitmap.Width;
            var originalHeight = bitmap.Height;
            // Bounding size uses the absolute sine and cosine, so negative angles work. A
            // 4000×3000 image at 90° gives sine 1 and cosine close to 0, so the canvas is
            // 3000×4000.
            var rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            var rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);
            var rotationBmp = new SKBitmap(rotatedWidth, rotatedHeight, false);
            Console.WriteLine($"width:{rotationBmp.Width},hiegh:{rotationBmp.Height}");
            using (var canvas = new SKCanvas(rotationBmp))
            {
                // Order matters: translate to the new centre, rotate, then translate back by half
                // the source size, so the picture turns about its own centre. Odd sizes lose half
                // a pixel through integer division.
                canvas.Translate((float)(rotatedWidth / 2), (float)(rotatedHeight / 2));
                canvas.RotateDegrees((float)angle);
                canvas.Translate((float)(-originalWidth / 2), (float)(-originalHeight / 2));
                canvas.DrawBitmap(bitmap, new SKPoint());
            }
            // These are the bytes of an encoded image.
            using (SKImage rotatedImage = SKImage.FromBitmap(rotationBmp))
            using (SKData encoded = rotatedImage.Encode())
            {
                // The SKData is disposed on return, and ToArray gives an independent copy.
                return encoded.ToArray();
            }
        }
    }
}
