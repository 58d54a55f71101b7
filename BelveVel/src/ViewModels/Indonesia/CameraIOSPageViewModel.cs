/*
 * Runs a camera screen that takes one identity-document photo for the kind chosen by the shared
 * AppData.ARCPhotoType and stores its bytes on AppData.member. The constructor picks the overlay
 * picture and the lens from that type. OnNavigatedTo subscribes to the CameraView events and
 * re-arms the Go flag. Capture fires the shutter, and CameraView_MediaCaptured files the image
 * bytes into the matching Member slot, detaches the handlers and pushes IDRCameraPreviewIOSPage.
 * CameraView must be assigned before OnNavigatedTo runs, because that method and Capture both
 * dereference it.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Views;
using BelveVel.Views.Camera;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    public class CameraIOSPageViewModel : ViewModelBase
    {
        public Func<Task<byte[]>> CameraStream { get; set; }
        public CameraView CameraView { get; set; }
        public DelegateCommand CaptureCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        /// <summary>
        /// Set once the first captured image has triggered navigation, so a later capture in the
        /// same visit cannot push the preview page a second time; OnNavigatedTo resets it to false
        /// on every arrival.
        /// </summary>
        bool Go;
        #region 拍照類型
        private int arcType;
        public int ARCType
        {
            get { return arcType; }
            set { SetProperty(ref arcType, value); }
        }
        #endregion

        #region 是否顯示圖片
        private bool showImage;
        public bool ShowImage
        {
            get { return showImage; }
            set { SetProperty(ref showImage, value); }
        }
        #endregion

        #region ImageSource
        private ImageSource pImageSource;
        public ImageSource PImageSource
        {
            get { return pImageSource; }
            set { SetProperty(ref pImageSource, value); }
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

        #region Option
        private CameraOptions option;
        public CameraOptions Option
        {
            get { return option; }
            set { SetProperty(ref option, value); }
        }
        #endregion

        /// <summary>
        /// Picks the overlay picture and lens from AppData.ARCPhotoType as it stands when the view
        /// model is built. Types 1 and 2 share one overlay with the default camera, and 4 and 5 get
        /// the passport overlay with the default camera. Every other value, such as 3, gets a third
        /// overlay and the front camera.
        /// </summary>
        public CameraIOSPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            CaptureCommand = new DelegateCommand(Capture);
            CancelCommand = new DelegateCommand(Cancel);
            ARCType = 2;
            if(AppData.ARCPhotoType == 1)
            {
                Pic = "camera_bottom2_indo";
                Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 2)
            {
                Pic = "camera_bottom2_indo";
                Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 4 || AppData.ARCPhotoType == 5)
            {
                Pic = "passport_camera_bottom_indo";
                Option = CameraOptions.Default;
            }
            else
            {
                Pic = "camera_bottom3_indo";
                Option = CameraOptions.Front;
            }
        }

        /// <summary>
        /// Runs on the main thread: it shows a loading dialog, fires the shutter and keeps the
        /// dialog up for 1500 ms before the using block disposes it. The picture does not come back
        /// here; it arrives later through the MediaCaptured event hooked in OnNavigatedTo. An
        /// exception from the shutter or the dialog is shown in an alert with its message.
        /// </summary>
        private void Capture()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    using (UserDialogs.Instance.Loading("Loading..."))
                    {
                        CameraView.Shutter();
                        await Task.Delay(1500);
                    }
                }
                catch (Exception er)
                {
                    var x = er.Message;
                    UserDialogs.Instance.Alert("Test", x.ToString(), "Ok");
                }
            });
        }

        /// <summary>
        /// Leaves the camera page without touching AppData.member.
        /// </summary>
        private async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }
        /// <summary>
        /// Runs on every arrival, including the return from the preview page after its Cancel. The
        /// handlers were removed after the previous capture, so adding them again leaves one
        /// subscription each instead of stacking duplicates.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            CameraView.MediaCaptured += CameraView_MediaCaptured;
            CameraView.MediaCaptureFailed += CameraView_MediaCaptureFailed;
            CameraView.OnAvailable += CameraView_OnAvailable;
            Go = false;
            // Only types 1, 2 and 4 get the default camera here; every other value, 5 included,
            // gets the front camera, and this choice replaces the one made in the constructor.
            ARCType = AppData.ARCPhotoType;
            if (AppData.ARCPhotoType == 1)
            {
                Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 2)
            {
                Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 4)
            {
                Option = CameraOptions.Default;
            }
            else
            {
                Option = CameraOptions.Front;
            }
        }

        private void CameraView_OnAvailable(object sender, bool e)
        {
        }

        private void CameraView_MediaCaptureFailed(object sender, string e)
        {
        }

        /// <summary>
        /// Creates AppData.member if none exists, then stores the bytes in the single slot named
        /// for the type: 1 ARCFrontImage, 2 ARCBackImage, 3 ARCAndPeopleImage, 4
        /// PassportFrontImage, 5 PassportAndPeopleImage. For any other value nothing is stored, but
        /// the page still navigates.
        /// </summary>
        private void CameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }
            var source = e.ImageData;

            if (AppData.ARCPhotoType == 1)
            {
                AppData.member.ARCFrontImage = e.ImageData;
            }
            if (AppData.ARCPhotoType == 2)
            {
                AppData.member.ARCBackImage = e.ImageData;
            }
            if (AppData.ARCPhotoType == 3)
            {
                AppData.member.ARCAndPeopleImage = e.ImageData;
            }
            if (AppData.ARCPhotoType == 4)
            {
                AppData.member.PassportFrontImage = e.ImageData;
            }
            if (AppData.ARCPhotoType == 5)
            {
                AppData.member.PassportAndPeopleImage = e.ImageData;
            }
            
            if (!Go)
            {
                // Detaching all three handlers before navigating stops further camera events from
                // reaching this instance until OnNavigatedTo subscribes again.
                CameraView.MediaCaptured -= CameraView_MediaCaptured;
                CameraView.MediaCaptureFailed -= CameraView_MediaCaptureFailed;
                CameraView.OnAvailable -= CameraView_OnAvailable;
                // For type 4, an alert is started that asks the user to make sure the passport
                // photo is clear. Neither the alert nor the navigation below is awaited, so the
                // preview push begins at once.
                if (AppData.ARCPhotoType == 4){
                    DisplayAlertAsync("1", "Agar proses pre - registrasi lebih cepat, Mohon untuk pastikan jika FOTO PASPOR sudah jelas terlihat. Terima kasih");
                }
                // Relative navigation pushes the preview page on top of this one, so its Cancel
                // can go back here.
                NavigationService.NavigateAsync("IDRCameraPreviewIOSPage");
                Go = true; 
            }
        }

        /// <summary>
        /// Reads input from its current position to the end into a new MemoryStream and returns a
        /// copy of those bytes; input is left open, and an input already at its end yields an empty
        /// array.
        /// </summary>
        public static byte[] streamToByteArray(Stream input)
        {
            MemoryStream ms = new MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
