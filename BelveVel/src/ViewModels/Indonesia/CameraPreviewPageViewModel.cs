/*
 * Shows the photo just captured for the current AppData.ARCPhotoType and offers keeping or
 * retaking it. The constructor picks an overlay picture from the type. OnNavigatedTo loads the
 * matching bytes from AppData.member into PreviewImage. Send continues to a one-time target page
 * or to IDRScanARCPage, and Cancel clears that slot and returns to the camera. Rotate is a
 * standalone SkiaSharp helper producing a rotated, re-encoded copy.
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
using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    public class CameraPreviewPageViewModel : ViewModelBase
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

        public CameraPreviewPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            SendCommand = new DelegateCommand(Send);
            CancelCommand = new DelegateCommand(Cancel);
            // Type 3 gets the person overlay, types 4 and 5 the passport overlay, and every other
            // value the card overlay.
            if (AppData.ARCPhotoType == 3)
            {
                Pic = "camera_preview1_people_indo";
            }
            else if (AppData.ARCPhotoType == 4 || AppData.ARCPhotoType == 5)
            {
                Pic = "passport_camera_preview1_indo";
            }
            else
            {
                Pic = "camera_preview1_2_indo";
            }
        }

        /// <summary>
        /// AppData.CameraPreviewFinishPage is consumed: it is set to null before navigating, so a
        /// later Send goes to IDRScanARCPage. The "/" prefix makes both URIs absolute, which resets
        /// the Prism navigation stack.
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
        /// Nulls the image slot for the current type and goes back to the camera page, which
        /// subscribes again on arrival. AppData.member must be non-null here; the capture handler
        /// creates it before navigating to this page.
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
            // Stays null for a type outside 1 to 5, in which case the MemoryStream constructor
            // throws ArgumentNullException when the image loads.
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
            // Every load builds a new MemoryStream over the captured array, so the image can be
            // reloaded repeatedly.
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
        /// Decodes source, draws it rotated by angle degrees about its centre onto a canvas sized
        /// to fit the rotated image, then encodes that canvas.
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

            // The cast truncates the bounding-box size. For example, 4000 by 3000 at 90 degrees
            // becomes 3000 by 4000; at 30 degrees (sine 0.5, cosine about 0.866) it becomes 4964
            // by 4598.
            int rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            int rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);

            SKBitmap rotatedBitmap = new SKBitmap(rotatedWidth, rotatedHeight);
            Console.WriteLine($"width:{rotatedBitmap.Width},hiegh:{rotatedBitmap.Height}");

            using (SKCanvas surface = new SKCanvas(rotatedBitmap))
            {
                // Centre, rotate, then offset by half the original size so both centres coincide;
                // for 4000 by 3000 at 90 degrees this is (1500, 2000) then (-2000, -1500), with
                // integer halves.
                surface.Translate(rotatedWidth / 2, rotatedHeight / 2);
                surface.RotateDegrees((float)angle);
                surface.Translate(-originalWidth / 2, -originalHeight / 2);
                surface.DrawBitmap(originSKBitmap, new SKPoint());
            }

            // These are the bytes of an encoded image.
            using (SKImage rotatedImage = SKImage.FromBitmap(rotatedBitmap))
            using (SKData encoded = rotatedImage.Encode())
            {
                return encoded.ToArray();
            }
        }
    }
}
