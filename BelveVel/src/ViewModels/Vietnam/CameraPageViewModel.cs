/*
 * Drives the camera screen that captures one photo and passes it to VNDCameraPreviewPage. The view
 * supplies CameraView. OnNavigatedTo subscribes to its capture events and sets the lens from
 * AppData.ARCPhotoType. Capture triggers the shutter behind a loading dialog.
 * CameraView_MediaCaptured writes the image into the AppData.member slot for the current type,
 * unsubscribes and navigates once. AppData.ARCPhotoType and AppData.member are the state shared
 * with the preview page, which reads and clears the same slot.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Views.Camera;
using SkiaSharp;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Vietnam
{
    public class CameraPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards against navigating twice from one visit. It is reset in OnNavigatedTo and set
        /// once the preview page has been requested.
        /// </summary>
        private bool Go = false;
        public Func<Task<byte[]>> CameraStream { get; set; }
        public CameraView CameraView { get; set; }
        public DelegateCommand CaptureCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Exposed to the view. The constructor gives it 2, and OnNavigatedTo replaces that with
        /// AppData.ARCPhotoType.
        /// </summary>
        private int arcType;
        public int ARCType{
            get { return this.arcType; }
            set { this.SetProperty(ref this.arcType, value); }
        }

        private bool showImage;
        public bool ShowImage
        {
            get { return this.showImage; }
            set { this.SetProperty(ref this.showImage, value); }
        }

        private ImageSource pImageSource;
        public ImageSource PImageSource
        {
            get { return this.pImageSource; }
            set { this.SetProperty(ref this.pImageSource, value); }
        }

        private string pic;
        public string Pic
        {
            get { return this.pic; }
            set { this.SetProperty(ref this.pic, value); }
        }

        private CameraOptions option;
        public CameraOptions Option
        {
            get { return this.option; }
            set { this.SetProperty(ref this.option, value); }
        }

        public CameraPageViewModel(INavigationService navigationService, IPageDialogService dialogService) :
            base(navigationService, dialogService)
        {
            this.CaptureCommand = new DelegateCommand(this.Capture);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            this.ARCType = 2;
            // Chooses the overlay image and lens. Types 1 and 2 get camera_bottom2 with
            // CameraOptions.Default. Everything else, including 0 and 3, gets camera_bottom3 with
            // CameraOptions.Front. Pic is not recomputed later.
            if (AppData.ARCPhotoType == 1)
            {
                this.Pic = "camera_bottom2";
                this.Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 2)
            {
                this.Pic = "camera_bottom2";
                this.Option = CameraOptions.Default;
            }
            else
            {
                this.Pic = "camera_bottom3";
                this.Option = CameraOptions.Front;
            }
        }

        private void Capture()
        {
            // Dispatches to the main thread because the dialog and CameraView must be touched
            // there. Errors thrown inside the async lambda reach only the catch below, never the
            // command.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The using block keeps the loading dialog open for 1500 ms after Shutter
                    // returns. The captured bytes come back later through
                    // CameraView_MediaCaptured.
                    using (UserDialogs.Instance.Loading("Loading..."))
                    {
                        CameraView.Shutter();
                        await Task.Delay(1500);
                    }
                }
                catch (Exception ex)
                {
                    string chk = ex.Message;
                    // The exception message is shown in an alert titled "Test", and the user can
                    // press capture again.
                    UserDialogs.Instance.Alert("Test", chk.ToString(), "Ok");
                }
            });
        }

        private async void Cancel()
        {
            await this.NavigationService.GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // CameraView must already be assigned, or these lines throw NullReferenceException.
            // Handlers are added on every arrival and removed in CameraView_MediaCaptured before
            // leaving, so each visit has one subscription.
            this.CameraView.MediaCaptured += this.CameraView_MediaCaptured;
            this.CameraView.MediaCaptureFailed += this.CameraView_MediaCaptureFailed;
            this.CameraView.OnAvailable += this.CameraView_OnAvailable;
            // Re-enables navigation for this visit.
            this.Go = false;
            this.ARCType = AppData.ARCPhotoType;
            // Recomputes the lens because AppData.ARCPhotoType may have changed since
            // construction: 1 or 2 selects Default, anything else selects Front.
            if (AppData.ARCPhotoType == 1)
            {
                this.Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 2)
            {
                this.Option = CameraOptions.Default;
            }
            else
            {
                this.Option = CameraOptions.Front;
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
            // Makes sure a shared member exists before its image slot is written.
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }

            // For example, with AppData.ARCPhotoType set to 2, the bytes replace ARCBackImage and
            // the other two slots stay as they were.
            var chk = e.ImageData;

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
            // On the first capture, all three handlers are detached and the preview page is pushed
            // relatively, so the preview's GoBackAsync lands back here. Go is then set to block a
            // repeat.
            if (!this.Go)
            {
                this.CameraView.MediaCaptured -= this.CameraView_MediaCaptured;
                this.CameraView.MediaCaptureFailed -= this.CameraView_MediaCaptureFailed;
                this.CameraView.OnAvailable -= this.CameraView_OnAvailable;
                this.NavigationService.NavigateAsync("VNDCameraPreviewPage");
                this.Go = true;
            }
        }

        /// <summary>
        /// Copies the remaining bytes of input, from its current position to the end, into a new
        /// array. The caller keeps ownership of input and must dispose it.
        /// </summary>
        public static byte[] streamToByteArray(System.IO.Stream input)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }

}
