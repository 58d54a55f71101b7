/*
 * Runs a Philippines registration flow in which three ARC photos are taken and previewed, and then
 * a phone number and signature are submitted. The shared state is AppData. ARCPhotoType (1, 2 or
 * 3) picks which Member image slot is in play: front, back, or with the person. The camera model
 * writes captured bytes into that slot, and both preview models read them back, keeping them on
 * Send or clearing them on Cancel. The register model restores a draft Member, validates the
 * phone, attaches signature and device data, and posts it through Data6Service.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BelveVel.Models;
using BelveVel.Service;
using Acr.UserDialogs;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Views.Camera;
using SkiaSharp;
using System.Text.RegularExpressions;
using Device = Xamarin.Forms.Device;

namespace BelveVel.ViewModels.Philippines
{
    /// <summary>
    /// Camera page model. ARCPhotoType chooses the overlay picture and lens: types 1 and 2 use the
    /// default camera with one overlay, and any other value uses the front camera with another.
    /// </summary>
    public class CameraPageViewModel : ViewModelBase
    {
        public CameraPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            CaptureCommand = new DelegateCommand(Capture);
            CancelCommand = new DelegateCommand(Cancel);
            // ARCType starts at 2, but OnNavigatedTo replaces it with AppData.ARCPhotoType, so 2
            // is only seen before the first navigation.
            ARCType = 2;

            // Pic is set only here, so it reflects ARCPhotoType as it was when the model was
            // built. Option is chosen again on every OnNavigatedTo.
            if (AppData.ARCPhotoType == 1)
            {
                Pic = "camera_bottom2_ph"; Option = CameraOptions.Default;
            }
            else if (AppData.ARCPhotoType == 2)
            {
                Pic = "camera_bottom2_ph"; Option = CameraOptions.Default;
            }
            else
            {
                Pic = "camera_bottom3_ph"; Option = CameraOptions.Front;
            }
        }

        /// <summary>
        /// Becomes true once the first MediaCaptured has navigated to the preview, so later
        /// captures still store bytes but do not navigate again. Reset to false on each
        /// OnNavigatedTo.
        /// </summary>
        private bool Go;

        public Func<Task<byte[]>> CameraStream { get; set; }

        /// <summary>
        /// Assigned by the page. It must be set before OnNavigatedTo, which subscribes to its
        /// events and would throw on null.
        /// </summary>
        public CameraView CameraView { get; set; }
        public DelegateCommand CaptureCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        private int arcType;

        public int ARCType
        {
            get => this.arcType;
            set => this.SetProperty(ref this.arcType, value);
        }

        private bool showImage;

        public bool ShowImage
        {
            get => this.showImage;
            set => this.SetProperty(ref this.showImage, value);
        }

        private ImageSource pImageSource;

        public ImageSource PImageSource
        {
            get => this.pImageSource;
            set => this.SetProperty(ref this.pImageSource, value);
        }

        private string pic;

        public string Pic
        {
            get => this.pic;
            set => this.SetProperty(ref this.pic, value);
        }

        private CameraOptions option;

        public CameraOptions Option
        {
            get => option;
            set => SetProperty(ref option, value);
        }

        /// <summary>
        /// Shutter only starts a capture; the bytes arrive later through CameraView_MediaCaptured.
        /// The loading overlay covers the shutter call plus a fixed 1.5-second wait, and the using
        /// block closes it even if an exception is thrown. Any exception message is then shown in
        /// an alert.
        /// </summary>
        private void Capture()
        {
            // Runs on the main thread because the camera view and the dialogs are UI objects.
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
                    var stack = ex.Message;
                    UserDialogs.Instance.Alert("Test", stack.ToString(), "Ok");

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

            // Handlers are attached on each navigation here and detached after the first capture,
            // so returning from the preview reattaches them for a retake.
            CameraView.MediaCaptured += CameraView_MediaCaptured;
            CameraView.MediaCaptureFailed += CameraView_MediaCaptureFailed;
            CameraView.OnAvailable += CameraView_OnAvailable;
            Go = false;
            ARCType = AppData.ARCPhotoType;
            // Repeats the constructor's lens rule so that a changed ARCPhotoType takes effect each
            // time the page is shown.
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

        void CameraView_OnAvailable(object sender, bool e)
        {

        }

        void CameraView_MediaCaptureFailed(object sender, string e)
        {
        }

        /// <summary>
        /// Stores the captured bytes in the Member slot for the current ARCPhotoType, creating the
        /// Member first if none exists. A type outside 1–3 stores nothing but still leads to the
        /// preview.
        /// </summary>
        void CameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }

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

            // Detaching the handlers here keeps a late second capture from reaching this model.
            // NavigateAsync is not awaited, so Go is set as soon as navigation starts.
            if (Go == false)
            {
                this.CameraView.MediaCaptured -= CameraView_MediaCaptured;
                this.CameraView.MediaCaptureFailed -= CameraView_MediaCaptureFailed;
                this.CameraView.OnAvailable -= CameraView_OnAvailable;

                NavigationService.NavigateAsync("PHPCameraPreviewPage");
                Go = true;

            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end into a new array. The input stream
        /// is left open.
        /// </summary>
        public static byte[] streamToByteArray(Stream input)
        {
            MemoryStream ms = new MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }

    }


    /// <summary>
    /// iOS preview model. The overlay picture depends on both the photo type and the device model
    /// string.
    /// </summary>
    public class CameraPreviewIOSPageViewModel : ViewModelBase
    {
        public CameraPreviewIOSPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            SendCommand = new DelegateCommand(Send);
            CancelCommand = new DelegateCommand(Cancel);
            // Field initializers run before the constructor body, so versionIs11 and versionIs10
            // are already set when this check runs.
            if (AppData.ARCPhotoType == 3)
            {
                if (versionIs11 && !versionIs10)
                {
                    Pic = "camera_preview1_people_ph_iphone12";
                }
                else
                {
                    Pic = "camera_preview1_people_ph";
                }
            }
            else
            {
                if (versionIs11 && !versionIs10)
                {
                    Pic = "camera_preview1_2_ph_iphone12";
                }
                else
                {
                    Pic = "camera_preview1_2_ph";
                }

            }
        }
        /// <summary>
        /// This is a substring test: "iPhone1" matches both "iPhone12,1" and "iPhone10,3".
        /// versionIs10 then excludes the "iPhone10" models, so "iPhone12,1" gets the iphone12
        /// overlay and "iPhone10,3" gets the default. "iPhone9,1" matches neither and also gets the
        /// default.
        /// </summary>
        private bool versionIs11 = DeviceInfo.Model.Contains("iPhone1");
        private bool versionIs10 = DeviceInfo.Model.Contains("iPhone10");

        private ImageSource previewImage;
        public ImageSource PreviewImage
        {
            get => this.previewImage;
            set => this.SetProperty(ref this.previewImage, value);
        }


        private string pic;

        public string Pic
        {
            get => this.pic;
            set => this.SetProperty(ref this.pic, value);
        }

        public ContentPage page { get; set; }

        public DelegateCommand SendCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// CameraPreviewFinishPage is a one-shot target. It is read, then cleared before navigating
        /// so that later previews fall back to PHPScanARCPage. The leading "/" makes Prism navigate
        /// absolutely, resetting the navigation stack.
        /// </summary>
        private async void Send()
        {
            if(!string.IsNullOrEmpty(AppData.CameraPreviewFinishPage))
            {
                var page = "/" + AppData.CameraPreviewFinishPage;
                AppData.CameraPreviewFinishPage = null;
                await NavigationService.NavigateAsync(page);
            }
            else
            {
                await NavigationService.NavigateAsync("/PHPScanARCPage");
            }
        }

        /// <summary>
        /// Discards the photo of the current type and goes back to the camera page for a retake.
        /// AppData.member must be non-null, which the camera's capture handler ensures.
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

            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Expects ARCPhotoType 1–3 with bytes in the matching slot. The lambda captures data, so
        /// each stream request gets a new MemoryStream over the same array.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            byte[] data = null;

            if (AppData.ARCPhotoType == 1)
            {
                data = AppData.member.ARCFrontImage;
            }

            if (AppData.ARCPhotoType == 2)
            {
                data = AppData.member.ARCBackImage;
            }

            if (AppData.ARCPhotoType == 3)
            {
                data = AppData.member.ARCAndPeopleImage;
            }

            PreviewImage = new CustomStreamImageSource
            {
                Key = "PreviewImage",
                Stream = token => Task.FromResult<Stream>(new MemoryStream(data))
            };
        }

        /// <summary>
        /// Rotates by any angle onto a canvas sized to the rotated bounding box. For example, 90°
        /// on 4000x3000 gives cos≈0 and sin=1, so w=3000 and h=4000. Casting to int truncates the
        /// size. The result is the rotated bitmap encoded as an image.
        /// </summary>
        public static byte[] Rotate(byte[] source, double angle)
        {
            SKBitmap original = SKBitmap.Decode(source);
            Console.WriteLine($"width:{original.Width},hiegh:{original.Height}");
            // Converts degrees to radians, e.g. 90 gives π/2.
            double temp = Math.PI * angle / 180;

            // Absolute values keep the bounding box positive in every quadrant. For example, 135°
            // on 4000x3000 gives sin = cos ≈ 0.7071, so w = h = (int)(0.7071 × 7000) = 4949.
            float sin = (float)Math.Abs(Math.Sin(temp));

            float cos = (float)Math.Abs(Math.Cos(temp));

            int oldWidth = original.Width;
            int oldheight = original.Height;

            int w = (int)(cos * oldWidth + sin * oldheight);
            int h = (int)(cos * oldheight + sin * oldWidth);

            SKBitmap rotateBitmap = new SKBitmap(w, h, false);
            Console.WriteLine($"width:{rotateBitmap.Width},hiegh:{rotateBitmap.Height}");

            using (SKCanvas canvas = new SKCanvas(rotateBitmap))

            {

                // The origin moves to the canvas centre, the canvas rotates about it, and then it
                // shifts back by half the original size so the original's centre lands on the
                // canvas centre. Integer division drops halves, so a width of 3001 shifts by 1500.
                canvas.Translate(w / 2, h / 2);

                canvas.RotateDegrees((float)angle);

                canvas.Translate(-oldWidth / 2, -oldheight / 2);

                canvas.DrawBitmap(original, new SKPoint());

            }
            using (SKImage rotatedImage = SKImage.FromBitmap(rotateBitmap))
            using (SKData encoded = rotatedImage.Encode())
            {
                return encoded.ToArray();
            }
        }
    }

    /// <summary>
    /// Non-iOS preview model. It has the same Send, Cancel and preview loading as the iOS model,
    /// but the overlay depends only on the photo type.
    /// </summary>
    public class CameraPreviewPageViewModel : ViewModelBase
    {
        public CameraPreviewPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            SendCommand = new DelegateCommand(Send);
            CancelCommand = new DelegateCommand(Cancel);
            if (AppData.ARCPhotoType == 3)
            {
                Pic = "camera_preview1_people_ph";
            }
            else
            {
                Pic = "camera_preview1_2_ph";

            }
        }

        private ImageSource previewImage;
        public ImageSource PreviewImage
        {
            get => this.previewImage;
            set => this.SetProperty(ref this.previewImage, value);
        }


        private string pic;

        public string Pic
        {
            get => this.pic;
            set => this.SetProperty(ref this.pic, value);
        }

        public ContentPage page { get; set; }

        public DelegateCommand SendCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Consumes CameraPreviewFinishPage the same way as the iOS Send: clear, then absolute
        /// navigation, with PHPScanARCPage as the fallback.
        /// </summary>
        private async void Send()
        {
            if (!string.IsNullOrEmpty(AppData.CameraPreviewFinishPage))
            {
                var page = "/" + AppData.CameraPreviewFinishPage;
                AppData.CameraPreviewFinishPage = null;
                await NavigationService.NavigateAsync(page);
            }
            else
            {
                await NavigationService.NavigateAsync("/PHPScanARCPage");
            }
        }

        /// <summary>
        /// Clears the slot for the current photo type before going back. AppData.member must
        /// already exist.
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

            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Picks the same slot as the iOS model. The preview stream is rebuilt from the captured
        /// array on every request.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            byte[] data = null;

            if (AppData.ARCPhotoType == 1)
            {
                data = AppData.member.ARCFrontImage;
            }

            if (AppData.ARCPhotoType == 2)
            {
                data = AppData.member.ARCBackImage;
            }

            if (AppData.ARCPhotoType == 3)
            {
                data = AppData.member.ARCAndPeopleImage;
            }

            PreviewImage = new CustomStreamImageSource
            {
                Key = "PreviewImage",
                Stream = token => Task.FromResult<Stream>(new MemoryStream(data))
            };
        }

        /// <summary>
        /// Same bounding-box rotation as the iOS version. 90° on 4000x3000 gives a 3000x4000
        /// image.
        /// </summary>
        public static byte[] Rotate(byte[] source, double angle)
        {
            SKBitmap original = SKBitmap.Decode(source);
            Console.WriteLine($"width:{original.Width},hiegh:{original.Height}");
            // Degrees to radians; 180 gives π, so sin is 0 and cos is 1 after the absolute value.
            double temp = Math.PI * angle / 180;

            float sin = (float)Math.Abs(Math.Sin(temp));

            float cos = (float)Math.Abs(Math.Cos(temp));

            int oldWidth = original.Width;
            int oldheight = original.Height;

            // At 0° or 180° the size is unchanged. At 45° on 100x100, both sides become
            // (int)(0.7071 × 200) = 141.
            int w = (int)(cos * oldWidth + sin * oldheight);
            int h = (int)(cos * oldheight + sin * oldWidth);

            SKBitmap rotateBitmap = new SKBitmap(w, h, false);
            Console.WriteLine($"width:{rotateBitmap.Width},hiegh:{rotateBitmap.Height}");

            using (SKCanvas canvas = new SKCanvas(rotateBitmap))

            {

                // The order is translate, rotate, translate back. Rearranging these calls would
                // change the pivot, and the drawn image would no longer be centred on the canvas.
                canvas.Translate(w / 2, h / 2);

                canvas.RotateDegrees((float)angle);

                canvas.Translate(-oldWidth / 2, -oldheight / 2);

                canvas.DrawBitmap(original, new SKPoint());

            }
            using (SKImage rotatedImage = SKImage.FromBitmap(rotateBitmap))
            using (SKData encoded = rotatedImage.Encode())
            {
                return encoded.ToArray();
            }
        }
    }

    /// <summary>
    /// Registration input model. It collects the phone number and invite code, and it reads the
    /// signature through a delegate supplied by the page.
    /// </summary>
    public class RegisterInputPageViewModel : ViewModelBase
    {

        #region "Private variables"

        private bool isRegister = true;
        private string phone;
        private string inviteCode;
        /// <summary>
        /// Read once from Language when the model is created.
        /// </summary>
        private string text183 = Language.GetString("183");
        #endregion


        #region "Public variables"

        /// <summary>
        /// Set to false while Next is submitting. It returns to true when Next ends, including when
        /// the signature is missing and when an exception is handled.
        /// </summary>
        public bool IsRegister
        {
            get => this.isRegister;
            set => this.SetProperty(ref this.isRegister, value);
        }

        public string Phone
        {
            get => this.phone;
            set => this.SetProperty(ref this.phone, value);
        }

        public string InviteCode
        {
            get => this.inviteCode;
            set => this.SetProperty(ref this.inviteCode, value);
        }

        public string Text183
        {
            get => this.text183;
            set => this.SetProperty(ref this.text183, value);
        }

        /// <summary>
        /// Supplied by the page to read the signature pad as bytes. Cleared in Destroy.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }

        public byte[] Signature { get; set; }

        #endregion

        #region "Bind command functions"
        public DelegateCommand NextCommand { get; }

        public DelegateCommand BackCommand { get; }
        #endregion


        #region "Init set"

        /// <summary>
        /// Must be set by the page; every failed phone check scrolls it back to the top.
        /// </summary>
        public Xamarin.Forms.ScrollView scrollView { get; set; }
        public SignaturePadView signaturePadView { get; set; }
        #endregion


        #region "Constructor"
        public RegisterInputPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);
            NextCommand = new DelegateCommand(Next);
        }

        #endregion

        #region "Private call command funcitons"
        /// <summary>
        /// On iOS 12 this navigates relatively to PHPRegisterPage2. On other iOS versions it
        /// navigates absolutely (leading "/", resetting the stack). On other platforms it navigates
        /// relatively.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPRegisterPage2");
                }
                else
                {
                    await NavigationService.NavigateAsync("/PHPRegisterPage2");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("PHPRegisterPage2");
            }
        }

        /// <summary>
        /// Checks run in order: empty, length, then prefix. Each failure alerts, scrolls to the top
        /// and returns before IsRegister changes. For example, "0912345678" passes, "091234567"
        /// fails the length check, and "0812345678" fails the prefix check.
        /// </summary>
        private async void Next()
        {
            if (string.IsNullOrEmpty(this.Phone))
            {
                await DisplayAlertAsync("1", "70");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            else
            {
                if (this.Phone.Length != 10)
                {
                    await DisplayAlertAsync("1", "Please enter the correct Phone (09123456789)");
                    await scrollView.ScrollToAsync(0, 0, true);
                    return;
                }
                else
                {
                    if (this.Phone.Substring(0, 2) != "09")
                    {
                        await DisplayAlertAsync("1", "Please enter the phone number starting with '09'");
                        await scrollView.ScrollToAsync(0, 0, true);
                        return;
                    }
                }
            }

            // From here on, every exit path must restore IsRegister to true.
            this.IsRegister = false;
            byte[] signData = null;

            // Any failure from the signature delegate is swallowed, leaving signData null, which
            // is then reported as a missing signature.
            try
            {
                signData = await SignatureFromStream();
            }
            catch (Exception)
            {
            }

            Data6Service service = new Data6Service();

            try
            {
                if (signData == null)
                {
                    await DisplayAlertAsync("2", "Please sign you name as below");
                    this.IsRegister = true;
                    return;
                }

                // Fills the draft Member that Init restored or loaded. Status is fixed at 1, and
                // the language, device and country values come from AppData.
                AppData.member.Phone = this.Phone;
                AppData.member.Status = 1;
                AppData.member.SignImage = signData;
                AppData.member.Lang = AppData.Language;
                AppData.member.DeviceToken = AppData.DeviceToken;
                AppData.member.DeviceID = AppData.DeviceID;
                AppData.member.InviteCode = this.InviteCode;
                AppData.member.country_id = AppData.CountryId;
                AppData.member.ReferrerUrl = AppData.ReferrerUrl;

                // A screenshot is attached only when RegisterScreen is 1.
                if (AppData.RegisterScreen == 1)
                {
                    AppData.member.Screenshot = await CaptureScreenshot();
                }

                // The loading overlay covers the request and its handling, and it is dismissed
                // when the block exits, including by exception.
                using (UserDialogs.Instance.Loading("Register....", null, null, true))
                {
                    var results = await service.RegisterAsync(AppData.member);
                    if (results != null)
                    {
                        // Code "0000" means success, and data is read as a JSON object with
                        // LoginToken and SendStatus. Clearing AppData.member and the stored
                        // "AppMember" draft means the next Init starts empty. RegisterPage and
                        // ReferrerUrl are reset as well.
                        if (results.code == "0000")
                        {
                            AppData.member = null;
                            var data = results.data as Newtonsoft.Json.Linq.JObject;

                            AppData.Phone = this.Phone;

                            AppData.LoginToken = data["LoginToken"]?.ToString();
                            AppData.DeviceStatus = 1;
                            AppData.RegisterPage = 0;
                            AppData.ReferrerUrl = null;
                            AppData.CleanObject("AppMember");

                            // A negative SendStatus only shows a warning; the flow still continues
                            // to PHPSMSPage2.
                            if ((int)data["SendStatus"] < 0)
                            {
                                await DisplayAlertAsync("1", "This phone number cannot receive the SMS, and please provide another phone number.");
                            }

                            // Reports the registration through a dependency service with "PHP"
                            // before moving to the SMS page.
                            Xamarin.Forms.DependencyService.Get<IAppsfylerService>().Register("PHP");

                            await NavigationService.NavigateAsync("PHPSMSPage2");
                        }
                        else
                        {
                            // On any other code the server's message is shown and the user stays
                            // on this page.
                            await DisplayAlertAsync("2", results.message);

                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "System Error");
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions from filling the member, taking the screenshot or sending the request
                // are passed to ErrorNotice.Notice_Guest with their message.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
            this.IsRegister = true;
        }

        #endregion

        /// <summary>
        /// Drops the page-supplied delegate so nothing calls into the signature pad after the model
        /// is destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            this.SignatureFromStream = null;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }


        /// <summary>
        /// An in-memory member takes priority. Otherwise the saved "AppMember" draft is loaded and,
        /// if present, refills phone and invite code. When neither exists, the fields keep their
        /// current values.
        /// </summary>
        private void Init()
        {

            if (AppData.member != null)
            {

                this.Phone = AppData.member.Phone;
                this.InviteCode = AppData.member.InviteCode;

                return;
            }

            AppData.member = AppData.LoadObject<Member>("AppMember");
            if (AppData.member != null)
            {
                this.Phone = AppData.member.Phone;
                this.InviteCode = AppData.member.InviteCode;
            }
        }

        /// <summary>
        /// Sizes a buffer to the stream's Length and fills it with a single Read call, returning
        /// the screenshot's encoded bytes.
        /// </summary>
        private async Task<byte[]> CaptureScreenshot()
        {
            var imageData = await Screenshot.CaptureAsync();
            var stream = await imageData.OpenReadAsync();
            byte[] buffer2 = new byte[stream.Length];
            stream.Read(buffer2, 0, buffer2.Length);
            stream.Seek(0, SeekOrigin.Begin);
            return buffer2;
        }
    }
}
