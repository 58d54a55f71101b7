/*
 * Front-camera capture screen that stores one photo and opens VNDCameraPreviewPage. The view
 * assigns CameraView, and OnNavigatedTo subscribes to its events and re-arms the Go flag.
 * CaptureCommand fires the shutter behind a loading dialog. CameraView_MediaCaptured writes the
 * bytes into the AppData.member slot chosen by AppData.ARCPhotoType and navigates once.
 * CancelCommand leaves for VNDExchangePage instead of going back.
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
    public class CameraSelfiePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set after the first navigation to the preview. Because the handlers stay attached, this
        /// flag is what stops further captures from navigating again until OnNavigatedTo clears it.
        /// </summary>
        private bool Go = false;
        public Func<Task<byte[]>> CameraStream { get; set; }
        public CameraView CameraView { get; set; }
        public DelegateCommand CaptureCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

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

        private CameraOptions option;
        public CameraOptions Option
        {
            get { return this.option; }
            set { this.SetProperty(ref this.option, value); }
        }

        public CameraSelfiePageViewModel(INavigationService navigationService, IPageDialogService dialogService) :
            base(navigationService, dialogService)
        {
            this.CaptureCommand = new DelegateCommand(this.Capture);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            // ARCType holds 2 until OnNavigatedTo copies AppData.ARCPhotoType. The lens is fixed
            // to Front for this page and is never changed.
            this.ARCType = 2;
            this.Option = CameraOptions.Front;
        }

        private void Capture()
        {
            // Uses the UI thread for the dialog and the camera. Exceptions raised in the async
            // lambda are handled only by its own try block.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The dialog stays open for 5000 ms after the shutter call. The image itself
                    // is delivered separately through MediaCaptured.
                    using (UserDialogs.Instance.Loading("Loading..."))
                    {
                        CameraView.Shutter();
                        await Task.Delay(5000);
                    }
                }
                catch (Exception ex)
                {
                    string chk = ex.Message;
                    // Shows the exception message in an alert titled "Test", with no retry.
                    UserDialogs.Instance.Alert("Test", chk.ToString(), "Ok");
                }
            });
        }

        private async void Cancel()
        {
            // Relative navigation, so VNDExchangePage is pushed on top of this page rather than
            // replacing the stack.
            await this.NavigationService.NavigateAsync("VNDExchangePage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // CameraView must be assigned by the view before this runs, or a
            // NullReferenceException follows.
            this.CameraView.MediaCaptured += this.CameraView_MediaCaptured;
            this.CameraView.MediaCaptureFailed += this.CameraView_MediaCaptureFailed;
            this.CameraView.OnAvailable += this.CameraView_OnAvailable;
            this.Go = false;
            this.ARCType = AppData.ARCPhotoType;
        }
        private void CameraView_OnAvailable(object sender, bool e)
        {

        }

        private void CameraView_MediaCaptureFailed(object sender, string e)
        {

        }

        private void CameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }

            var chk = e.ImageData;

            // The slot is still chosen by AppData.ARCPhotoType: type 3 writes ARCAndPeopleImage,
            // and a type outside 1 to 3 stores nothing but still opens the preview.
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
            // The handlers are not detached here, so Go alone prevents a repeat navigation. The
            // preview page is pushed, so its GoBackAsync returns to this page.
            if (!this.Go)
            {
                this.NavigationService.NavigateAsync("VNDCameraPreviewPage");
                this.Go = true;
            }
        }

        /// <summary>
        /// Reads input from its current position to the end and returns the bytes. Disposing input
        /// is left to the caller.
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
