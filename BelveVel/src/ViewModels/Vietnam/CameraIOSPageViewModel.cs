/*
 * Runs an iOS camera screen that takes one photo and hands it to the preview page. OnNavigatedTo
 * attaches handlers to the view's CameraView and picks the lens from AppData.ARCPhotoType.
 * CaptureCommand fires the shutter. The MediaCaptured handler stores the bytes in the matching
 * AppData.member slot, detaches the handlers and pushes VNDCameraPreviewIOSPage. The constructor,
 * OnNavigatedTo and the capture handler all read AppData.ARCPhotoType, so it must be set before
 * this page opens, and the view must assign CameraView before OnNavigatedTo runs.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Views.Camera;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Vietnam
{
    public class CameraIOSPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set after the first capture starts navigation, so a later MediaCaptured event cannot
        /// push the preview page a second time. OnNavigatedTo clears it on each arrival.
        /// </summary>
        private bool Go = false;
        public Func<Task<byte[]>> CameraStream { get; set; }
        public CameraView CameraView { get; set; }
        public DelegateCommand CaptureCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Bound photo type. It holds 2 from the constructor until OnNavigatedTo copies
        /// AppData.ARCPhotoType into it.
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

        public CameraIOSPageViewModel(INavigationService navigationService, IPageDialogService dialogService) :
            base(navigationService, dialogService)
        {
            this.CaptureCommand = new DelegateCommand(this.Capture);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            this.ARCType = 2;
            // Types 1 and 2 use the Default camera with the camera_bottom2 image. Any other value,
            // 3 included, uses the Front camera with camera_bottom3. Pic is set only here, so it
            // reflects the type seen when the view model was built.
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
            // The work is queued on the UI thread because the loading dialog and the camera view
            // are UI objects. The lambda is async void, so its own try block is the only handler
            // for errors raised inside it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Disposing the Loading handle closes the dialog, so the dialog covers the
                    // 1500 ms wait. The image arrives through the MediaCaptured event, not from
                    // Shutter itself.
                    using (UserDialogs.Instance.Loading("Loading..."))
                    {
                        CameraView.Shutter();
                        await Task.Delay(1500);
                    }
                }
                catch (Exception ex)
                {
                    string chk = ex.Message;
                    // The exception message is shown in an alert titled "Test", and nothing is
                    // retried.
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
            // Handlers are attached on every arrival, including a return from the preview page.
            // CameraView_MediaCaptured removes them before it navigates, which leaves one
            // subscription per visit.
            this.CameraView.MediaCaptured += this.CameraView_MediaCaptured;
            this.CameraView.MediaCaptureFailed += this.CameraView_MediaCaptureFailed;
            this.CameraView.OnAvailable += this.CameraView_OnAvailable;
            // Re-arms one navigation for this visit.
            this.Go = false;
            this.ARCType = AppData.ARCPhotoType;
            // Repeats the constructor's lens choice, so the lens follows a type that changed after
            // construction.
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
            // Creates the shared member on first use, so the photo has an object to go into.
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }

            var chk = e.ImageData;

            // Type 1 fills ARCFrontImage, type 2 fills ARCBackImage and type 3 fills
            // ARCAndPeopleImage. Any other value stores nothing but still navigates.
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
            // Handlers are removed first, so no further image can overwrite AppData.member while
            // the preview is open. The relative page name pushes the preview onto the stack, so
            // its GoBackAsync returns here and OnNavigatedTo re-attaches the handlers.
            if (!this.Go)
            {
                this.CameraView.MediaCaptured -= this.CameraView_MediaCaptured;
                this.CameraView.MediaCaptureFailed -= this.CameraView_MediaCaptureFailed;
                this.CameraView.OnAvailable -= this.CameraView_OnAvailable;
                this.NavigationService.NavigateAsync("VNDCameraPreviewIOSPage");
                this.Go = true;
            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end into a fresh MemoryStream and
        /// returns those bytes. The input is left open, positioned at its end.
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
