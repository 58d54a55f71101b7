/*
 * Runs a camera screen that takes one identity-document photo for the kind selected by
 * AppData.ARCPhotoType and keeps the bytes on AppData.member. The constructor chooses the overlay
 * picture and the lens from that type. OnNavigatedTo hooks the CameraView events and clears the Go
 * flag. Capture triggers the shutter, and CameraView_MediaCaptured stores the result in the
 * matching Member slot, unhooks the events and pushes IDRCameraPreviewPage. CameraView has to be
 * set before OnNavigatedTo, because both that method and Capture use it directly.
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
    public class CameraPageViewModel : ViewModelBase
    {
        public Func<Task<byte[]>> CameraStream { get; set; }
        public CameraView CameraView { get; set; }
        public DelegateCommand CaptureCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        /// <summary>
        /// Becomes true after the first capture navigates, so a later capture in the same visit
        /// does not push the preview page again; OnNavigatedTo sets it back to false.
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
        /// Types 1 and 2 get the same overlay and the default camera, and type 4 gets the passport
        /// overlay and the default camera. Every other value, 5 included, falls to the third
        /// overlay with the front camera.
        /// </summary>
        public CameraPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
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
            else if (AppData.ARCPhotoType == 4)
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
        /// On the main thread it shows a loading dialog, fires the shutter and waits 1500 ms before
        /// the using block closes the dialog. The image is delivered separately by the
        /// MediaCaptured event subscribed in OnNavigatedTo. Any exception is reported in an alert
        /// carrying its message.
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
        /// Goes back without clearing any stored image.
        /// </summary>
        private async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }
        /// <summary>
        /// Called on each arrival, also when the preview page's Cancel returns here. The previous
        /// capture already removed the handlers, so subscribing again yields exactly one handler
        /// per event.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            CameraView.MediaCaptured += CameraView_MediaCaptured;
            CameraView.MediaCaptureFailed += CameraView_MediaCaptureFailed;
            CameraView.OnAvailable += CameraView_OnAvailable;
            Go = false;
            // Types 1, 2 and 4 use the default camera; every other value uses the front camera,
            // overriding the constructor's choice.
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
        /// Creates AppData.member when it is null, then saves the bytes to the one slot matching
        /// the type: 1 ARCFrontImage, 2 ARCBackImage, 3 ARCAndPeopleImage, 4 PassportFrontImage, 5
        /// PassportAndPeopleImage. Any other value stores nothing, yet navigation still happens.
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
                // All three handlers are removed first so no more camera events reach this
                // instance until the next OnNavigatedTo.
                CameraView.MediaCaptured -= CameraView_MediaCaptured;
                CameraView.MediaCaptureFailed -= CameraView_MediaCaptureFailed;
                CameraView.OnAvailable -= CameraView_OnAvailable;
                // For type 4, an alert asking the user to confirm the passport photo is clear is
                // started without being awaited, and the navigation call is not awaited either.
                if (AppData.ARCPhotoType == 4){
                    DisplayAlertAsync("1", "Agar proses pre - registrasi lebih cepat, Mohon untuk pastikan jika FOTO PASPOR sudah jelas terlihat. Terima kasih");
                }
                // A relative URI pushes the preview page onto the stack, which lets its Cancel
                // return here.
                NavigationService.NavigateAsync("IDRCameraPreviewPage");
                Go = true; 
            }
        }

        /// <summary>
        /// Copies input from its current position to the end into a new MemoryStream and returns
        /// those bytes as a new array; input is not disposed.
        /// </summary>
        public static byte[] streamToByteArray(Stream input)
        {
            MemoryStream ms = new MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
