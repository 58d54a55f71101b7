/*
 * Runs the second registration step. It collects a phone number, an optional invite code, a selfie
 * holding the ARC card and a drawn signature, then registers the member. The selfie comes from a
 * gallery pick (Photo) or the camera (Camera). Camera shots go through a face-mask check first,
 * and each successful capture clears the other kind of image source, raw bytes or an uploaded file
 * name. Update copies page state into the shared AppData.member, Init restores it on navigation,
 * and Next validates everything, posts AppData.member to the register service and moves on to SMS
 * verification.
 */
using Prism.Commands;
using Prism.Navigation;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using BelveVel.Models;
using Newtonsoft.Json.Linq;
using Prism.Services;
using BelveVel.Service;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Navigation.Xaml;
using System.Text;
using System.IO;
using static BelveVel.Models.ErrorNotice;
using SignaturePad.Forms;
using System.Threading.Tasks;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class Register2PageViewModel : ViewModelBase
    {
        private string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }
        private string inviteCode;
        public string InviteCode 
        {
            get { return inviteCode; }
            set { SetProperty(ref inviteCode, value); }
        }
        private string dateFormat;
        public string DateFormat
        {
            get { return dateFormat; }
            set { SetProperty(ref dateFormat, value); }
        }
        /// <summary>
        /// Always toggled together with IsARCAndPeoplePhoto, in opposite states: Simple is true
        /// once a selfie is held, and Photo is true while one still has to be captured.
        /// </summary>
        private bool isARCAndPeopleSimple = true;
        public bool IsARCAndPeopleSimple
        {
            get { return isARCAndPeopleSimple; }
            set { SetProperty(ref isARCAndPeopleSimple, value); }
        }
        private bool isARCAndPeoplePhoto = true;
        public bool IsARCAndPeoplePhoto
        {
            get { return isARCAndPeoplePhoto; }
            set { SetProperty(ref isARCAndPeoplePhoto, value); }
        }
        private bool isSignPhoto = true;
        public bool IsSignPhoto
        {
            get { return isSignPhoto; }
            set { SetProperty(ref isSignPhoto, value); }
        }
        private bool isRegister = true;
        public bool IsRegister
        {
            get { return isRegister; }
            set { SetProperty(ref isRegister, value); }
        }        
        /// <summary>
        /// Raw selfie bytes from a gallery pick or the Android camera. The iOS camera path nulls
        /// this and stores an uploaded file name in AppData.member.ARCAndPeopleImageUrl instead.
        /// Next requires at least one of the two.
        /// </summary>
        private byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;
        public ImageSource ARCAndPeopleImage
        {
            get { return arcAndPeopleImage; }
            set { SetProperty(ref arcAndPeopleImage, value); }
        }
        private string text183 = Language.GetString("183");
        public string Text183
        {
            get { return text183; }
            set { SetProperty(ref text183, value); }
        }
        /// <summary>
        /// Supplied from outside the view model to read the drawn signature. Next calls it, and if
        /// it is unassigned or throws, the signature is treated as missing.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }
        /// <summary>
        /// Starts with a placeholder selfie image and IsARCAndPeoplePhoto false, so the page opens
        /// in the "image shown" state until Tap resets it.
        /// </summary>
        public Register2PageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        : base (navigationService,dialogService)
        {
            Title = "Registrasi";
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            ARCAndPeopleImage = ImageSource.FromFile("people_old");
            IsARCAndPeoplePhoto = false;
            DateFormat = "yyyy/MM/dd";
            TapCommand = new DelegateCommand<string>(Tap);
        }
        /// <summary>
        /// Mirrors the page's fields into AppData.member after each capture, so the data persists
        /// in the shared member. Unlike Next, it does not copy the signature or the referrer URL.
        /// </summary>
        private void Update()
        {
            AppData.member.Phone = Phone;
            AppData.member.Status = 1;
            AppData.member.Lang = AppData.Language;
            AppData.member.DeviceToken = AppData.DeviceToken;
            AppData.member.DeviceID = AppData.DeviceID;
            AppData.member.InviteCode = InviteCode;
            AppData.member.country_id = AppData.CountryId;
            AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
            AppData.member.FromScan = 0;
        }
        /// <summary>
        /// Discards the displayed selfie and switches both flags back to the capture state. The
        /// stored bytes or URL are left as they are.
        /// </summary>
        void Tap(string type)
        {
            ARCAndPeopleImage = null;
            IsARCAndPeoplePhoto = true;
            IsARCAndPeopleSimple = false;
        }
        /// <summary>
        /// On iOS 12 the page is pushed with a relative path. Every other case uses an absolute "/"
        /// path, which in Prism resets the navigation stack.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("IDRScanPreviewPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/IDRScanPreviewPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/IDRScanPreviewPage");
            }
        }
        /// <summary>
        /// On iOS the stream comes from the platform picker service, elsewhere from the media
        /// plugin at medium size and quality 90. A null stream means the pick was cancelled.
        /// </summary>
        private async void Photo(string type)
        {
            Stream stream = null;
            if (Device.RuntimePlatform == Device.iOS)
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }
                var mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium,
                });
                if (mediaFile != null)
                {
                    stream = mediaFile.GetStream();
                }
            }
            // Only the "ARCAndPeople" type is handled; any other value just runs Update.
            if (type == "ARCAndPeople")
            {
                if (stream != null)
                {
                    // The picked stream is copied into memory to get a byte array that can be
                    // reread later.
                    MemoryStream aImage = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(aImage);
                    if (aImage != null)
                    {
                        IsARCAndPeoplePhoto = false;
                        IsARCAndPeopleSimple = true;
                        ARCAndPeopleBytes = aImage.ToArray();
                        AppData.member.ARCAndPeopleImageUrl = null;
                        AppData.member.AndroidAndPeopleImageUrl = null;
                        aImage.Close();
                        aImage.Dispose();
                        // The lambda reads ARCAndPeopleBytes each time it runs and wraps it in a
                        // fresh stream, so the image can be reloaded and follows later changes to
                        // the field.
                        ARCAndPeopleImage = new CustomStreamImageSource()
                        {
                            Key = "ARCAndPeopleImage",
                            Stream = (token) => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))
                        };
                        // On iOS the member is updated before the popup opens, so the popup sees
                        // the new image. Other platforms only show a reminder to check that the
                        // photo is sharp.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            Update();
                            await NavigationService.NavigateAsync("CustomPopup");
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
                        }
                    }
                }
                else
                {
                    // A cancelled pick puts the page back into the capture state.
                    IsARCAndPeoplePhoto = true;
                    IsARCAndPeopleSimple = false;
                }
            }
            Update();
        }
        private async void Camera(string type)
        {
            // The loading dialog is disposed by the using block, so it closes on every early
            // return as well.
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    try
                    {
                        // The permission is requested only when the current status is not Granted.
                        // A refusal after the request ends the flow with an alert.
                        var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                        if (status != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                        }
                        if (status != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            await DisplayAlertAsync("1", "201");
                            return;
                        }
                        if (type == "ARCAndPeople")
                        {
                            Member member = AppData.member;
                            // The camera service returns a file name, not image bytes. Combined
                            // with the storage base address, it forms the URL that the face-mask
                            // check and the image use.
                            string retPath = await DependencyService.Get<ICameraService>().TakePhoto3Async(3);
                            member.ARCAndPeopleImageUrl = retPath;
                            if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                            {
                                string url = "https://storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                                try
                                {
                                    Data3Service data3Service = new Data3Service();
                                    Result result3 = await data3Service.CheckFaceMaskByUrlAsync(url);
                                    // Only a "0000" response whose data has isOK false rejects the
                                    // photo and clears the stored name. A failed or thrown check
                                    // is ignored and the photo is accepted.
                                    if (result3 != null && result3.code == "0000")
                                    {
                                        JObject result3Data = result3.data as JObject;
                                        if (result3Data.ContainsKey("isOK") && !(bool)result3Data["isOK"])
                                        {
                                            AppData.member.ARCAndPeopleImageUrl = null;
                                            await DisplayAlertAsync("1", result3.message);
                                            return;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                IsARCAndPeoplePhoto = false;
                                IsARCAndPeopleSimple = true;
                                // Clearing the bytes makes the uploaded URL the only selfie source
                                // sent at registration.
                                ARCAndPeopleBytes = null;
                                AppData.member.ARCAndPeopleImage = null;
                                ARCAndPeopleImage = ImageSource.FromUri(new Uri(url));
                                Update();
                                await NavigationService.NavigateAsync("CustomPopup");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception in the iOS branch, not only a permission error, shows this
                        // message and opens the app's system settings.
                        await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");
                        // this prompts the user to change their settings.
                        Xamarin.Essentials.AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                    if (status != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                    }
                    if (status == Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        if (type == "ARCAndPeople")
                        {
                            // On Android the camera returns the image bytes directly, and they are
                            // checked by upload instead of by URL.
                            var cameraBytes = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(3);
                            if (cameraBytes != null)
                            {
                                try
                                {
                                    Data3Service data3Service = new Data3Service();
                                    Result result3 = await data3Service.CheckFaceMaskByByteAsync(cameraBytes);
                                    if (result3 != null && result3.code == "0000")
                                    {
                                        JObject result3Data = result3.data as JObject;
                                        if (result3Data.ContainsKey("isOK") && !(bool)result3Data["isOK"])
                                        {
                                            await DisplayAlertAsync("1", result3.message);
                                            return;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                // Storing bytes clears both URL fields, so the bytes become the
                                // only selfie source.
                                AppData.member.ARCAndPeopleImageUrl = null;
                                AppData.member.AndroidAndPeopleImageUrl = null;
                                ARCAndPeopleBytes = cameraBytes;
                                IsARCAndPeoplePhoto = false;
                                IsARCAndPeopleSimple = true;
                                ARCAndPeopleImage = new CustomStreamImageSource()
                                {
                                    Key = "ARCAndPeopleImage",
                                    Stream = (token) => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))
                                };
                            }
                            
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "201");
                    }
                }
                Update();
            }
        }
        /// <summary>
        /// Checks the phone, selfie and signature in that order and stops at the first failure. It
        /// then fills AppData.member and calls RegisterAsync. On success the in-memory and
        /// persisted member are cleared and the page moves on to SMS verification.
        /// </summary>
        private async void Next()
        {
            if (string.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan nomor telepon");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            // For example, "0913456789" passes both checks, "091234" fails here, and "0813456789"
            // fails the prefix check below.
            if (Phone.Length != 10)
            {
                await DisplayAlertAsync("Peringatan", "No HP yang anda isi tidak sesuai. Silahkan isi no HP contoh 0913456789 (depan harus pakai 09)");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            // Substring(0, 2) cannot go out of range here because the length check above already
            // requires 10 characters.
            if (Phone.Substring(0, 2) != "09")
            {
                await DisplayAlertAsync("Peringatan", "No HP yang anda isi tidak sesuai. Silahkan isi no HP contoh 0913456789 (depan harus pakai 09)");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            // IsRegister stays false while registration runs and is set back to true on every path
            // out of the try block.
            IsRegister = false;
            byte[] signData = null;
            try
            {
                // The signature is read before the selfie check, but its absence is reported only
                // after the selfie check passes.
                signData = await SignatureFromStream();
            }
            catch (Exception)
            {
            }
            Data6Service data6Service = new Data6Service();
            try
            {
                // Either an uploaded image name or local bytes is enough.
                if (string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl) && ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload Selfie dengan pegang ARC");
                    IsRegister = true;
                    return;
                }
                if (signData == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan untuk tanda tangan di kolom putih");
                    IsRegister = true;
                    return;
                }
                // Same fields as Update, plus the signature and the referrer URL, which only
                // registration sends.
                AppData.member.Phone = Phone;
                AppData.member.Status = 1;
                AppData.member.SignImage = signData;
                AppData.member.Lang = AppData.Language;
                AppData.member.DeviceToken = AppData.DeviceToken;
                AppData.member.DeviceID = AppData.DeviceID;
                AppData.member.InviteCode = InviteCode;
                AppData.member.country_id = AppData.CountryId;
                AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
                AppData.member.ReferrerUrl = AppData.ReferrerUrl;
                using (UserDialogs.Instance.Loading("Register...."))
                {
                    Result result = await data6Service.RegisterAsync(AppData.member);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // The member is cleared in memory and in storage, so Init will not
                            // restore this finished registration next time.
                            AppData.member = null;
                            JObject resultData = result.data as JObject;
                            AppData.Phone = Phone;
                            AppData.LoginToken = resultData["LoginToken"]?.ToString();
                            AppData.DeviceStatus = 1;
                            AppData.RegisterPage = 0;
                            AppData.ReferrerUrl = null;
                            AppData.CleanObject("AppMember");
                            // A negative SendStatus only triggers a warning about the number.
                            // Navigation to the SMS page still happens.
                            if ((int)resultData["SendStatus"] < 0)
                            {
                                await DisplayAlertAsync("1", $"No HP anda masukkan {AppData.Phone} tidak sah atau tidak bisa menerima sms kode verifikasi. Silahkan untuk masukkan no HP lainnya");
                            }
                            await NavigationService.NavigateAsync("IDRSMSPage");
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync(Language.GetString("2"), result.message, "Ok");
                        }
                    }
                    else
                    {
                        await DialogService.DisplayAlertAsync(Language.GetString("2"), "System Error", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from registration, including the register call, go to the shared
                // guest error notice helper.
                await Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
            IsRegister = true;
        }
        /// <summary>
        /// Opens AppData.CustomUrl only on Android and does nothing on other platforms.
        /// </summary>
        private async void Customer()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await Xamarin.Essentials.Launcher.OpenAsync(AppData.CustomUrl);
            }
        }
        /// <summary>
        /// Drops the signature delegate so the view model no longer holds the page's reader after
        /// the page is destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            SignatureFromStream = null;
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }
        /// <summary>
        /// Prefers the member already in memory. Otherwise it loads the persisted "AppMember"
        /// object, and leaves the fields unchanged if neither exists.
        /// </summary>
        void Init()
        {
            if (AppData.member != null)
            {
                Phone = AppData.member.Phone;
                InviteCode = AppData.member.InviteCode;
                return;
            }
            AppData.member = AppData.LoadObject<Member>("AppMember");
            if (AppData.member != null)
            {
                Phone = AppData.member.Phone;
                InviteCode = AppData.member.InviteCode;
            }
        }
        /// <summary>
        /// Used by Next to scroll back to the top when phone validation fails, so it must be set
        /// before then.
        /// </summary>
        public ScrollView scrollView { get; set; }
        public SignaturePadView signaturePadView { get; set; }
    }
}
