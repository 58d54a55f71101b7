/*
 * Runs the second registration step: it collects a phone number, an invite code, a selfie photo
 * and a signature, then submits them. The photo and camera commands fill ARCAndPeopleBytes, or, on
 * the iOS camera path, store an image name on AppData.member. Camera captures pass a face-mask
 * check before they are accepted. Update copies the form state into the shared AppData.member
 * after each picture step, and Next validates the phone, reads the signature through the
 * view-supplied SignatureFromStream, fills the member and calls RegisterAsync. Each time the page
 * is shown, Init restores the phone and invite code from AppData.member or from the saved
 * "AppMember" object.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class Register2PageViewModel : ViewModelBase
    {
        private string address;
        public string Address { get => address; set => SetProperty(ref address, value); }
        private string phone;
        public string Phone { get => phone; set => SetProperty(ref phone, value); }
        private string inviteCode;
        public string InviteCode { get => inviteCode; set => SetProperty(ref inviteCode, value); }

        private string dateFormat;
        public string DateFormat { get => dateFormat; set => SetProperty(ref dateFormat, value); }

        private bool isARCAndPeopleSimple = true;
        public bool IsARCAndPeopleSimple { get => isARCAndPeopleSimple; set => SetProperty(ref isARCAndPeopleSimple, value); }

        /// <summary>
        /// Outside the constructor, Tap, Photo and Camera always set this flag and
        /// IsARCAndPeopleSimple to opposite values: this one is true and the other false when no
        /// picture is held, and the reverse after a picture is accepted.
        /// </summary>
        private bool isARCAndPeoplePhoto = true;
        public bool IsARCAndPeoplePhoto { get => isARCAndPeoplePhoto; set => SetProperty(ref isARCAndPeoplePhoto, value); }

        private bool isSignPhoto = true;
        public bool IsSignPhoto { get => isSignPhoto; set => SetProperty(ref isSignPhoto, value); }

        /// <summary>
        /// Bytes of the picked or captured selfie. The iOS camera path sets this to null and uses
        /// AppData.member.ARCAndPeopleImageUrl instead, and Next rejects the form only when both
        /// are empty.
        /// </summary>
        byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;
        public ImageSource ARCAndPeopleImage
        {
            get { return arcAndPeopleImage; }
            set { SetProperty(ref arcAndPeopleImage, value); }
        }

        /// <summary>
        /// Set by the view and awaited by Next to read the signature bytes. If it is unset or
        /// throws, Next catches the exception, leaves signData null and reports the signature as
        /// missing.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }

        public byte[] Signature { get; set; }

        private bool isRegister = true;
        /// <summary>
        /// Set to false once Next's phone checks pass, and back to true on every later exit path,
        /// so it is false only while a submission is running.
        /// </summary>
        public bool IsRegister { get => isRegister; set => SetProperty(ref isRegister, value); }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }
        /// <summary>
        /// Set by the view; Next scrolls it to the top after each phone error, so it must be set
        /// before Next can run.
        /// </summary>
        public ScrollView scrollView { get; set; }

        public SignaturePad.Forms.SignaturePadView signaturePadView { get; set; }
        public Register2PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = "Registrasi";

            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);


            // Starts with a bundled placeholder and IsARCAndPeoplePhoto false, the same flag state
            // that Photo and Camera leave after an accepted picture.
            ARCAndPeopleImage = ImageSource.FromFile("people_old");
            this.IsARCAndPeoplePhoto = false;
            DateFormat = "yyyy/MM/dd";
            TapCommand = new DelegateCommand<string>(Tap);
        }

        /// <summary>
        /// Copies the current form values and the selfie bytes into the shared AppData.member, so
        /// they are still there after navigating to the popup. It does not set SignImage or
        /// ReferrerUrl, which only Next fills, and it needs AppData.member to be non-null.
        /// </summary>
        void Update()
        {
            AppData.member.Phone = this.Phone;
            AppData.member.Status = 1;
            AppData.member.Lang = AppData.Language;
            AppData.member.DeviceToken = AppData.DeviceToken;
            AppData.member.DeviceID = AppData.DeviceID;
            AppData.member.InviteCode = this.InviteCode;
            AppData.member.country_id = AppData.CountryId;
            AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
            AppData.member.FromScan = 0;
        }

        /// <summary>
        /// Clears the preview and flips the flags to the no-picture state, but leaves
        /// ARCAndPeopleBytes and the member's image URL as they are, so Next still counts an
        /// earlier picture as present.
        /// </summary>
        private void Tap(string type)
        {
            ARCAndPeopleImage = null;
            this.IsARCAndPeoplePhoto = true;
            this.IsARCAndPeopleSimple = false;
        }

        /// <summary>
        /// On iOS 12 the relative name pushes the preview page onto the stack. In every other case
        /// the leading slash makes Prism navigate absolutely, which resets the navigation stack to
        /// that page.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await this.NavigationService.NavigateAsync("PHPScanPreviewPage");
                }
                else
                {
                    await this.NavigationService.NavigateAsync("/PHPScanPreviewPage");
                }
            }
            else
            {
                await this.NavigationService.NavigateAsync("/PHPScanPreviewPage");
            }
        }

        /// <summary>
        /// Gets a picture stream from the platform IPicturePicker on iOS, or from the CrossMedia
        /// gallery picker (quality 90, medium size) elsewhere. A cancelled pick leaves stream null.
        /// </summary>
        private async void Photo(string type)
        {
            Stream stream = null;

            if (Device.RuntimePlatform == "iOS")
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await this.DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium
                });

                if (file != null)
                {
                    stream = file.GetStream();
                }
            }


            if (type == "ARCAndPeople")
            {
                if (stream != null)
                {
                    var ms = new MemoryStream();
                    // CopyTo reads from the current position, so rewinding ensures the whole image
                    // is copied; this requires the picker's stream to be seekable.
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    if (ms != null)
                    {
                        this.IsARCAndPeoplePhoto = false;
                        this.IsARCAndPeopleSimple = true;
                        this.ARCAndPeopleBytes = ms.ToArray();
                        // Clearing both URL fields leaves these bytes as the only image source, so
                        // Next sends them rather than an earlier camera upload.
                        AppData.member.ARCAndPeopleImageUrl = null;
                        AppData.member.AndroidAndPeopleImageUrl = null;
                        ms.Close();
                        ms.Dispose();
                        // The factory opens a new MemoryStream over the stored bytes each time the
                        // image is loaded, so the preview can reload even though ms has been
                        // disposed.
                        ARCAndPeopleImage = new CustomStreamImageSource
                        {
                            Key = "ARCAndPeopleImage",
                            Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCAndPeopleBytes))
                        };

                        // On iOS the member is saved with Update before the popup opens; on other
                        // platforms only a clarity warning is shown.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            Update();
                            await NavigationService.NavigateAsync(new Uri("CustomPopup", UriKind.Relative));
                        }
                        else
                        {
                            await this.DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
                        }
                    }
                }
                else
                {
                    // A cancelled pick restores the no-picture flags but keeps any earlier
                    // ARCAndPeopleBytes.
                    this.IsARCAndPeoplePhoto = true;
                    this.IsARCAndPeopleSimple = false;
                }
            }

            // Runs for every type, and also after a cancel, so the phone and invite code typed so
            // far are stored even when no picture was chosen.
            Update();
        }

        private async void Camera(string type)
        {
            // Disposing the loading dialog at the end of the using block hides it on every path,
            // early returns included.
            using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await this.DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                // The iOS path gets a string from ICameraService.TakePhoto3Async, stores it as the
                // member's image URL and appends it to a storage address for the face-mask check
                // and the preview.
                if (Device.RuntimePlatform == "iOS")
                {
                    try
                    {
                        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                        if (status != PermissionStatus.Granted)
                        {
                            status = await Permissions.RequestAsync<Permissions.Camera>();
                        }

                        if (status != PermissionStatus.Granted)
                        {
                            await this.DisplayAlertAsync("1", "201");
                            return;
                        }
                        else
                        {
                            if (type == "ARCAndPeople")
                            {
                                Member member = AppData.member;
                                var file = await DependencyService.Get<ICameraService>().TakePhoto3Async(3);
                                member.ARCAndPeopleImageUrl = file;
                                if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                                {
                                    string url = "https://storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                                    try
                                    {
                                        var data3Service = new Data3Service();
                                        Result result1 = await data3Service.CheckFaceMaskByUrlAsync(url);
                                        // Only a "0000" reply whose data holds isOK set to false
                                        // rejects the picture. A null result, another code, a
                                        // missing key or any exception from the check is ignored,
                                        // and the picture is accepted.
                                        if (result1 != null && result1.code == "0000")
                                        {
                                            JObject objData = result1.data as JObject;
                                            if (objData.ContainsKey("isOK"))
                                            {
                                                if ((bool)objData["isOK"] == false)
                                                {
                                                    // Clearing the name on rejection makes Next treat
                                                    // the selfie as missing.
                                                    AppData.member.ARCAndPeopleImageUrl = null;
                                                    await this.DisplayAlertAsync("1", result1.message);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }

                                    this.IsARCAndPeoplePhoto = false;
                                    this.IsARCAndPeopleSimple = true;
                                    // Accepting a remote picture clears the bytes, so the URL is
                                    // the single image source and the preview loads from it.
                                    AppData.member.ARCAndPeopleImage = null;
                                    ARCAndPeopleBytes = null;
                                    ARCAndPeopleImage = ImageSource.FromUri(new Uri(url));
                                    Update();
                                    await NavigationService.NavigateAsync(new Uri("CustomPopup", UriKind.Relative));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await this.DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");
                        AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    // Other platforms get the captured bytes directly and check them with
                    // CheckFaceMaskByByteAsync. A rejected picture returns before anything is
                    // stored, so the previous picture stays.
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        if (type == "ARCAndPeople")
                        {
                            // A null result, such as a cancelled capture, leaves the previous
                            // preview, flags and bytes untouched.
                            var capturedBytes = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(3);

                            if (capturedBytes != null)
                            {
                                try
                                {
                                    var data3Service = new Data3Service();
                                    Result result1 = await data3Service.CheckFaceMaskByByteAsync(capturedBytes);
                                    if (result1 != null && result1.code == "0000")
                                    {
                                        JObject objData = result1.data as JObject;
                                        if (objData.ContainsKey("isOK"))
                                        {
                                            if ((bool)objData["isOK"] == false)
                                            {
                                                await this.DisplayAlertAsync("1", result1.message);
                                                return;
                                            }
                                        }
                                    }
                                }
                                catch
                                {

                                }

                                // Accepting the bytes clears both URL fields, so the bytes become
                                // the only image source.
                                AppData.member.ARCAndPeopleImageUrl = null;
                                AppData.member.AndroidAndPeopleImageUrl = null;
                                ARCAndPeopleBytes = capturedBytes;
                                this.IsARCAndPeoplePhoto = false;
                                this.IsARCAndPeopleSimple = true;
                                ARCAndPeopleImage = new CustomStreamImageSource
                                {
                                    Key = "ARCAndPeopleImage",
                                    Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCAndPeopleBytes))
                                };
                            }
                        }


                    }
                    else
                    {
                        await this.DisplayAlertAsync("1", "201");
                    }
                }

                // Reached after either platform path unless it returned early. A rejection or a
                // permission failure on iOS skips it.
                Update();
            }
        }

        private async void Next()
        {
            // The checks run in order. For example, "0912345678" passes all three; "9123456789"
            // has ten characters but fails the prefix check.
            if (string.IsNullOrEmpty(Phone))
            {
                await this.DisplayAlertAsync("1", "70");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            if (Phone.Length != 10)
            {
                await this.DisplayAlertAsync("1", "Please enter the correct Phone (09123456789)");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            // Substring(0, 2) cannot go out of range here, because the length was already checked
            // to be 10.
            if (Phone.Substring(0, 2) != "09")
            {
                await this.DisplayAlertAsync("1", "Please enter the phone number starting with '09'");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            // Cleared before the first await of the submission, so IsRegister stays false while
            // the signature is read and the request runs.
            IsRegister = false;

            byte[] signData = null;
            try
            {
                // The signature is read before the photo check, so a failing delegate still ends
                // in the missing-signature message if a photo is present.
                signData = await this.SignatureFromStream();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }

            var data6Service = new Data6Service();
            try
            {
                // Either a remote image name or picked bytes satisfies the photo requirement.
                if (string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl) && ARCAndPeopleBytes == null)
                {
                    await this.DisplayAlertAsync("2", "Please upload the selfie photo with ARC");
                    IsRegister = true;
                    return;
                }
                if (signData == null)
                {
                    await this.DisplayAlertAsync("2", "Please sign you name as below");
                    IsRegister = true;
                    return;
                }


                // Repeats Update's assignments and also sets SignImage and ReferrerUrl, so the
                // full member goes to RegisterAsync.
                AppData.member.Phone = this.Phone;
                AppData.member.Status = 1;
                AppData.member.SignImage = signData;
                AppData.member.Lang = AppData.Language;
                AppData.member.DeviceToken = AppData.DeviceToken;
                AppData.member.DeviceID = AppData.DeviceID;
                AppData.member.InviteCode = this.InviteCode;
                AppData.member.country_id = AppData.CountryId;
                AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
                AppData.member.ReferrerUrl = AppData.ReferrerUrl;
                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Register...."))
                {
                    var result = await data6Service.RegisterAsync(AppData.member);
                    if (result != null)
                    {
                        // On success the in-memory and saved member are both discarded, and the
                        // login token is kept. A negative SendStatus only adds a warning;
                        // navigation to the SMS page still follows.
                        if (result.code == "0000")
                        {
                            AppData.member = null;
                            JObject objData = result.data as JObject;
                            AppData.Phone = Phone;
                            // The null-conditional call leaves LoginToken null when the reply has
                            // no such key.
                            AppData.LoginToken = objData["LoginToken"]?.ToString();
                            AppData.DeviceStatus = 1;
                            AppData.RegisterPage = 0;
                            AppData.ReferrerUrl = null;
                            AppData.CleanObject("AppMember");

                            if ((int)objData["SendStatus"] < 0)
                            {
                                await this.DisplayAlertAsync("1", "This phone number cannot receive the SMS, and please provide another phone number.");
                            }
                            await NavigationService.NavigateAsync("PHPSMSPage");
                        }
                        else
                        {
                            await this.DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        await this.DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during submission is shown with its own message, and IsRegister is
                // restored below.
                await this.DialogService.DisplayAlertAsync(Language.GetString("2"), ex.Message, "Ok");
            }

            IsRegister = true;
        }

        /// <summary>
        /// Opens AppData.CustomUrl with the system launcher on Android; on other platforms it does
        /// nothing.
        /// </summary>
        private async void Customer()
        {
            if (Device.RuntimePlatform == "Android")
            {
                await Launcher.OpenAsync(AppData.CustomUrl);
            }
        }

        /// <summary>
        /// Drops the view-supplied delegate so the view model no longer holds a reference to it
        /// after the page is destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            SignatureFromStream = null;
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs on every arrival at the page, so returning from the popup reloads the fields
            // from the member that Update saved.
            Init();
        }

        /// <summary>
        /// Prefers the in-memory member, otherwise loads the saved "AppMember". If neither exists,
        /// the fields keep their current values and AppData.member stays null.
        /// </summary>
        private void Init()
        {
            if (AppData.member != null)
            {
                this.Phone = AppData.member.Phone;
                this.InviteCode = AppData.member.InviteCode;
            }
            else
            {
                AppData.member = AppData.LoadObject<Member>("AppMember");
                if (AppData.member != null)
                {
                    this.Phone = AppData.member.Phone;
                    this.InviteCode = AppData.member.InviteCode;
                }
            }
        }
    }
}
