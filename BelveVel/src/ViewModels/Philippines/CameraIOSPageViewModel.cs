/*
 * Drives a camera page. On arrival it hooks the CameraView's events and chooses the front or
 * default camera from AppData.ARCPhotoType. The capture command fires the shutter behind a loading
 * dialog. The first MediaCaptured event stores the image bytes on AppData.member, in the slot
 * chosen by that same type value, then detaches the handlers and navigates to
 * PHPCameraPreviewIOSPage. CameraView must be assigned before OnNavigatedTo runs, because the
 * handlers are attached to it there.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using BelveVel.Views.Camera;
using BelveVel.Models;
using BelveVel.Service;

namespace BelveVel.ViewModels.Philippines
{
    public class CameraIOSPageViewModel : ViewModelBase
    {
        public Func<Task<byte[]>> CameraStream { get; set; }
        public CameraView CameraView { get; set; }

        /// <summary>
        /// Set once the first capture has triggered navigation, and reset to false on each arrival
        /// so that a new visit can navigate again.
        /// </summary>
        private bool Go;
        public DelegateCommand CaptureCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public CameraIOSPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            CaptureCommand = new DelegateCommand(Capture);
            CancelCommand = new DelegateCommand(Cancel);

            // Provisional value; OnNavigatedTo replaces it with AppData.ARCPhotoType.
            ARCType = 2;

            // Types 1 and 2 share the default camera and the camera_bottom2_ph name, while every
            // other value, including 3, uses the front camera and camera_bottom3_ph.
            if (AppData.ARCPhotoType == 1)
            {
                Pic = "camera_bottom2_ph";
                Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 2)
            {
                Pic = "camera_bottom2_ph";
                Option = CameraOptions.Default;
            }
            else
            {
                Pic = "camera_bottom3_ph";
                Option = CameraOptions.Front;
            }
        }

        private int arcType;
        public int ARCType
        {
            get { return arcType; }
            set { SetProperty(ref arcType, value); }
        }

        private bool showImage;
        public bool ShowImage
        {
            get { return showImage; }
            set { SetProperty(ref showImage, value); }
        }


        private ImageSource pImageSource;
        public ImageSource PImageSource
        {
            get { return pImageSource; }
            set { SetProperty(ref pImageSource, value); }
        }

        private string pic;
        public string Pic
        {
            get { return pic; }
            set { SetProperty(ref pic, value); }
        }

        private CameraOptions option;
        public CameraOptions Option
        {
            get { return option; }
            set { SetProperty(ref option, value); }
        }

        private void Capture()
        {
            // Runs on the UI thread; the 1.5 second delay keeps the loading dialog up while the
            // shot is delivered through MediaCaptured, and the dialog closes when the using block
            // ends.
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
                catch (Exception ex)
                {
                    // Any exception from the shutter is shown as an alert with its message instead
                    // of being propagated.
                    string strMsg = ex.Message;

                    UserDialogs.Instance.Alert("Test", strMsg.ToString(), "Ok");
                }
            });
        }

        private async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Handlers are added on every arrival and removed only when a capture arrives.
            CameraView.MediaCaptured += CameraView_MediaCaptured;
            CameraView.MediaCaptureFailed += CameraView_MediaCaptureFailed;
            CameraView.OnAvailable += CameraView_OnAvailable;

            Go = false;

            // Only Option is re-evaluated here; Pic keeps the value the constructor chose.
            ARCType = AppData.ARCPhotoType;

            if (AppData.ARCPhotoType == 1)
            {
                Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 2)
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

        private void CameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            // A capture can arrive before any member exists, so one is created to hold the bytes.
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }

            // Type 1 fills the front image, 2 the back and 3 the portrait with the card; any other
            // value stores nothing but still navigates.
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

            // Detaching before navigating means later capture events no longer reach this
            // instance, and Go also blocks a second navigation within the same visit.
            if (!Go)
            {
                CameraView.MediaCaptured -= CameraView_MediaCaptured;
                CameraView.MediaCaptureFailed -= CameraView_MediaCaptureFailed;
                CameraView.OnAvailable -= CameraView_OnAvailable;

                NavigationService.NavigateAsync("PHPCameraPreviewIOSPage");

                Go = true;
            }
        }

        /// <summary>
        /// Copies input from its current position to the end and returns those bytes, so an input
        /// already at its end yields an empty array.
        /// </summary>
        public static byte[] streamToByteArray(Stream input)
        {
            MemoryStream ms = new MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }


    }
}
