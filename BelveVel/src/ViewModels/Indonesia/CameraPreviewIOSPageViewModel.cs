/*
 * Shows the photo just taken for the current AppData.ARCPhotoType and lets the user keep it or
 * retake it. The constructor picks an overlay picture from the type and the device model string.
 * OnNavigatedTo reads the matching bytes from AppData.member into PreviewImage. Send moves on to a
 * one-time target page or to IDRScanARCPage, and Cancel clears that image slot and returns to the
 * camera page. Rotate is a standalone SkiaSharp helper that returns a rotated, re-encoded copy of
 * an image.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    public class CameraPreviewIOSPageViewModel : ViewModelBase
    {
        #region 預覽圖片
        private ImageSource previewImage;
        public ImageSource PreviewImage
        {
            get { return previewImage; }
            set { SetProperty(ref previewImage, value); }
        }
        #endregion

        #region 圖片路徑
        private string pic;
        public string Pic
        {
            get { return pic; }
            set { SetProperty(ref pic, value); }
        }
        #endregion

        public ContentPage page { get; set; }
        public DelegateCommand SendCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// A model string such as "iPhone13,2" contains "iPhone1", but so does "iPhone10,3". The
        /// second flag lets the constructor separate these, so the combined test is true only when
        /// "iPhone1" appears and "iPhone10" does not.
        /// </summary>
        private bool versionIs11 = DeviceInfo.Model.Contains("iPhone1");
        private bool versionIs10 = DeviceInfo.Model.Contains("iPhone10");

        public CameraPreviewIOSPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            SendCommand = new DelegateCommand(Send);
            CancelCommand = new DelegateCommand(Cancel);
            // Types 3 and 5 use the person overlay, type 4 the passport overlay, and every other
            // value the card overlay. The person and card overlays each have a separate picture
            // for models that pass the flag test.
            if (AppData.ARCPhotoType == 3 || AppData.ARCPhotoType == 5)
            {
                if (versionIs11 && !versionIs10)
                {
                    Pic = "camera_preview1_people_indo_iphone12";
                }
                else
                {
                    Pic = "camera_preview1_people_indo";
                }
            }
            else if (AppData.ARCPhotoType == 4)
            {
                Pic = "passport_camera_preview1_indo";
            }
            else
            {
                if (versionIs11 && !versionIs10)
                {
                    Pic = "camera_preview1_2_indo_iphone12";
                }
                else
                {
                    Pic = "camera_preview1_2_indo";
                }
            }
        }

        /// <summary>
        /// A non-empty AppData.CameraPreviewFinishPage is used only once: it is cleared before
        /// navigating, so the next Send falls back to IDRScanARCPage. The leading "/" makes both
        /// targets absolute Prism URIs, which replace the navigation stack instead of pushing onto
        /// it.
        /// </summary>
        private async void Send()
        {
            if (!String.IsNullOrEmpty(AppData.CameraPreviewFinishPage))
            {
                string nextPage = "/" + AppData.CameraPreviewFinishPage;
                AppData.CameraPreviewFinishPage = null;
                await NavigationService.NavigateAsync(nextPage);
            }
            else
            {
                await NavigationService.NavigateAsync("/IDRScanARCPage");
            }
        }

        /// <summary>
        /// Discards the shot by nulling the slot for the current type, then returns to the camera
        /// page, whose OnNavigatedTo subscribes again for the next capture. This relies on
        /// AppData.member being non-null, which the capture handler ensures before navigating here.
        /// </summary>
        private async void Cancel()
        {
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
            if (AppData.ARCPhotoType == 4)
            {
                AppData.member.PassportFrontImage = null;
            }
            if (AppData.ARCPhotoType == 5)
            {
                AppData.member.PassportAndPeopleImage = null;
            }
            
            await NavigationService.GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // For a type outside 1 to 5, source stays null, and the MemoryStream constructor
            // throws ArgumentNullException when the image is requested.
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
            if (AppData.ARCPhotoType == 4)
            {
                source = AppData.member.PassportFrontImage;
            }
            if (AppData.ARCPhotoType == 5)
            {
                source = AppData.member.PassportAndPeopleImage;
            }
            // The lambda captures source, and each call wraps the same array in a fresh
            // MemoryStream, so the image can be loaded more than once without reusing a consumed
            // stream.
            PreviewImage = new CustomStreamImageSource()
            {
                Key = "PreviewImage",
                Stream = token =>
                {
                    return Task.FromResult(new MemoryStream(source) as Stream);
                }
            };
        }

        /// <summary>
        /// Decodes source, rotates it by angle degrees about its centre onto a canvas sized to the
        /// rotated bounding box, and hands the canvas bitmap to the encoder below.
        /// </summary>
        public static byte[] Rotate(byte[] source, double angle)
        {
            SKBitmap originSKBitmap = SKBitmap.Decode(source);

            Console.WriteLine($"width:{originSKBitmap.Width},hiegh:{originSKBitmap.Height}");
            double radians = Math.PI * angle / 180.0;
            float sine = (float)Math.Abs(Math.Sin(radians));
            float cosine = (float)Math.Abs(Math.Cos(radians));
            int originalWidth = originSKBitmap.Width;
            int originalHeight = originSKBitmap.Height;

            // Bounding box of the rotated rectangle, truncated by the cast. For example, 4000 by
            // 3000 at 90 degrees gives sine 1 and cosine about 0, so 3000 by 4000; at 45 degrees
            // both are about 0.7071, giving 4949 by 4949.
            int rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            int rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);

            SKBitmap rotatedBitmap = new SKBitmap(rotatedWidth, rotatedHeight);
            Console.WriteLine($"width:{rotatedBitmap.Width},hiegh:{rotatedBitmap.Height}");

            using (SKCanvas surface = new SKCanvas(rotatedBitmap))
            {
                // Moves the origin to the canvas centre, rotates, then shifts back by half the
                // original size so the source centre lands on the canvas centre. For 4000 by 3000
                // at 90 degrees this is (1500, 2000) and then (-2000, -1500); the halves use
                // integer division.
                surface.Translate(rotatedWidth / 2, rotatedHeight / 2);
                surface.RotateDegrees((float)angle);
                surface.Translate(-originalWidth / 2, -originalHeight / 2);
                surface.DrawBitmap(originSKBitmap, new SKPoint());
            }

            // Returns the bitmap encoded as an image file.
            using (SKImage rotatedImage = SKImage.FromBitmap(rotatedBitmap))
            using (SKData encoded = rotatedImage.Encode())
            {
                return encoded.ToArray();
            }
        }
    }
}
