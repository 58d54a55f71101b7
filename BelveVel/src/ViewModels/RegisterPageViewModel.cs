/*
 * Drives a registration form: it holds the user's entries, localized labels, three identity-card
 * images and a signature, and submits them as a new member. Tap switches an image slot from its
 * placeholder to capture controls. Photo (gallery or iOS picker) and Camera each load the chosen
 * image into a preview source and a byte array for that slot. Next checks the fields in a fixed
 * order and awaits SignatureFromStream, which must be assigned from outside this class. It then
 * checks the images, the signature and the expiry date, stores the member in AppData and calls
 * DataService.RegisterAsync; on code "0000" it navigates to SMSPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Acr.UserDialogs;
using System.IO;
using Prism.Commands;
using Newtonsoft.Json.Linq;

using BelveVel.Models;
using BelveVel.Service;


namespace BelveVel.ViewModels
{
    /// <summary>
    /// Every user action is an async void command handler, so each handler shows its own alerts and
    /// returns early instead of reporting results to a caller.
    /// </summary>
    public class RegisterPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor to "yyyy/MM/dd" and not changed anywhere in this class.
        /// </summary>
        private string dateFormat;
        private string inviteCode;
        private string name;
        private string password1;
        private string password2;
        private string phone;
        private string arc;
        private string address;
        /// <summary>
        /// The three card image sources start as placeholder files from the constructor. Tap clears
        /// them, and Photo or Camera replace them with a preview of the picked stream.
        /// </summary>
        private ImageSource arcFrontImage;
        private ImageSource arcBackImage;
        private ImageSource arcAndPeopleImage;
        private ImageSource signImage;
        /// <summary>
        /// Only the constructor sets this, and only to true when AppData.Language is PHP; for every
        /// other language it keeps the default false.
        /// </summary>
        private bool isShowAddress;
        private string image1;
        private string image2;

        public string DateFormat { get => dateFormat; set => SetProperty(ref dateFormat, value); }
        public string InviteCode { get => inviteCode; set => SetProperty(ref inviteCode, value); }
        public string Name { get => name; set => SetProperty(ref name, value); }
        public string Password1 { get => password1; set => SetProperty(ref password1, value); }
        public string Password2 { get => password2; set => SetProperty(ref password2, value); }
        public string Phone { get => phone; set => SetProperty(ref phone, value); }
        public string ARC { get => arc; set => SetProperty(ref arc, value); }
        public string Address { get => address; set => SetProperty(ref address, value); }
        /// <summary>
        /// Next rejects registration unless this date is more than 30 whole days ahead of the
        /// current time.
        /// </summary>
        public DateTime ArcExpireDate { get => arcExpireDate; set => SetProperty(ref arcExpireDate, value); }
        public DateTime Birthday { get => birthday; set => SetProperty(ref birthday, value); }

        /// <summary>
        /// Each image slot has a Simple/Photo flag pair that moves as one. The constructor sets
        /// Simple true and Photo false. Tap sets Photo true and Simple false. A pick that returns a
        /// stream sets Photo false and Simple true, and a cancelled pick goes back to Photo true
        /// and Simple false.
        /// </summary>
        public bool IsARCFrontSimple { get => isARCFrontSimple; set => SetProperty(ref isARCFrontSimple, value); }
        public bool IsARCFrontPhoto { get => isARCFrontPhoto; set => SetProperty(ref isARCFrontPhoto, value); }
        public bool IsARCBackSimple { get => isARCBackSimple; set => SetProperty(ref isARCBackSimple, value); }
        public bool IsARCBackPhoto { get => isARCBackPhoto; set => SetProperty(ref isARCBackPhoto, value); }
        public bool IsARCAndPeopleSimple { get => isARCAndPeopleSimple; set => SetProperty(ref isARCAndPeopleSimple, value); }
        public bool IsARCAndPeoplePhoto { get => isARCAndPeoplePhoto; set => SetProperty(ref isARCAndPeoplePhoto, value); }
        public bool IsSignPhoto { get => isSignPhoto; set => SetProperty(ref isSignPhoto, value); }
        /// <summary>
        /// Raw bytes of the picked front image. Only Photo and Camera assign it, and Next refuses
        /// to register while this or either of the other two arrays is null.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        public ImageSource ARCFrontImage { get => arcFrontImage; set => SetProperty(ref arcFrontImage, value); }
        private byte[] ARCBackBytes { get; set; }
        public ImageSource ARCBackImage { get => arcBackImage; set => SetProperty(ref arcBackImage, value); }
        private byte[] ARCAndPeopleBytes { get; set; }
        public ImageSource ARCAndPeopleImage { get => arcAndPeopleImage; set => SetProperty(ref arcAndPeopleImage, value); }
        public ImageSource SignImage { get => signImage; set => SetProperty(ref signImage, value); }

        public bool IsShowAddress { get => isShowAddress; set => SetProperty(ref isShowAddress, value); }
        /// <summary>
        /// Next awaits this to get the signature bytes. If it is unassigned, or it throws, the
        /// exception is caught, the signature counts as missing, and Next shows alert "76".
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        public string Image1 { get => image1; set => SetProperty(ref image1, value); }
        public string Image2 { get => image2; set => SetProperty(ref image2, value); }

        /// <summary>
        /// These labels hold whatever Language.GetString returned when the view model was built;
        /// nothing here reloads them if the language changes later.
        /// </summary>
        public string Text78 { get => text78; set => SetProperty(ref text78, value); }
        public string Text79 { get => text79; set => SetProperty(ref text79, value); }
        public string Text80 { get => text80; set => SetProperty(ref text80, value); }
        public string Text81 { get => text81; set => SetProperty(ref text81, value); }
        public string Text82 { get => text82; set => SetProperty(ref text82, value); }
        public string Text83 { get => text83; set => SetProperty(ref text83, value); }
        public string Text84 { get => text84; set => SetProperty(ref text84, value); }
        public string Text85 { get => text85; set => SetProperty(ref text85, value); }
        public string Text86 { get => text86; set => SetProperty(ref text86, value); }
        public string Text87 { get => text87; set => SetProperty(ref text87, value); }
        public string Text88 { get => text88; set => SetProperty(ref text88, value); }
        public string Text89 { get => text89; set => SetProperty(ref text89, value); }
        public string Text141 { get => text141; set => SetProperty(ref text141, value); }
        public string Text150 { get => text150; set => SetProperty(ref text150, value); }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }
        public DelegateCommand CustomerCommand { get ; }

        public SignaturePad.Forms.SignaturePadView signaturePadView { get ; set; }

        /// <summary>
        /// Because the expiry date starts at today, Next always rejects it with alert "77" until
        /// the user picks a later date.
        /// </summary>
        private DateTime arcExpireDate = DateTime.Today;
        /// <summary>
        /// The birthday picker starts twenty years before today.
        /// </summary>
        private DateTime birthday = DateTime.Today.AddYears(-20);
        /// <summary>
        /// These flags start true, but the constructor then sets the three ARC Photo flags to
        /// false, leaving only the Simple flags and IsSignPhoto true.
        /// </summary>
        private bool isARCFrontSimple = true;
        private bool isARCFrontPhoto = true;
        private bool isARCBackSimple = true;
        private bool isARCBackPhoto = true;
        private bool isARCAndPeopleSimple = true;
        private bool isARCAndPeoplePhoto = true;
        private bool isSignPhoto = true;

        /// <summary>
        /// Field initializers run before the constructor body, so each label is looked up once, in
        /// the language active when the view model is created.
        /// </summary>
        private string text78 = Language.GetString("78");
        private string text79 = Language.GetString("79");
        private string text80 = Language.GetString("80");
        private string text81 = Language.GetString("81");
        private string text82 = Language.GetString("82");
        private string text83 = Language.GetString("83");
        private string text84 = Language.GetString("84");
        private string text85 = Language.GetString("85");
        private string text86 = Language.GetString("86");
        private string text87 = Language.GetString("87");
        private string text88 = Language.GetString("88");
        private string text89 = Language.GetString("89");
        private string text141 = Language.GetString("141");
        private string text150 = Language.GetString("150");

        /// <summary>
        /// Binds each command to its handler, shows the placeholder card images and picks
        /// language-specific example images. For a language other than IDR, VND or PHP, Image1 and
        /// Image2 stay null.
        /// </summary>
        public RegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = "Registrasi";
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            CustomerCommand = new DelegateCommand(Customer);

            // Placeholder images stay in place until Tap clears a slot to show its capture
            // controls.
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            ARCAndPeopleImage = ImageSource.FromFile("people_old");
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;

            if(AppData.Language == (int)Models.Language.Types.PHP)
            {
                IsShowAddress = true;
            }
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                Image1 = "a004p.png";
                Image2 = "a004c.png";
            }
            else if (AppData.Language == (int)Models.Language.Types.VND) {
                Image1 = "a004p2.png";
                Image2 = "a004c2.png";
            }
            else if (AppData.Language == (int)Models.Language.Types.PHP)
            {
                Image1 = "a004p3.png";
                Image2 = "a004c3.png";
            }

            DateFormat = "yyyy/MM/dd";
        }

        /// <summary>
        /// Chooses the login page for the current language and falls back to
        /// "/NavigationPage/LoginPage". The language pages are relative names. On iOS, except major
        /// version 12, a leading "/" is added so Prism navigates with an absolute path and resets
        /// the stack. For example, IDR on iOS 13 gives "/IDRLoginPage", while iOS 12 and Android
        /// push "IDRLoginPage" onto the current stack.
        /// </summary>
        async void Back()
        {
            var p = "/NavigationPage/LoginPage";
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                p = "IDRLoginPage";
            }
            else if (AppData.Language == (int)Models.Language.Types.VND)
            {
                p = "VNDLoginPage";
            }
            else if (AppData.Language == (int)Models.Language.Types.PHP)
            {
                p = "PHPLoginPage";
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync(p); //ios 12
                }
                else
                {
                    p = "/" + p;
                    await NavigationService.NavigateAsync(p); //ios 13
                }
            }
            else
            {
                await NavigationService.NavigateAsync(p); //android
            }
        }

        /// <summary>
        /// The type values are "1" front, "2" back and "3" card-with-person; any other value
        /// changes nothing. Note that Photo and Camera use the names "ARCFront", "ARCBack" and
        /// "ARCAndPeople" for the same slots.
        /// </summary>
        void Tap(string type)
        {
            if (type == "1")
            {
                ARCFrontImage = null;
                IsARCFrontPhoto = true;
                IsARCFrontSimple = false;
            }
            if (type == "2")
            {
                ARCBackImage = null;
                IsARCBackPhoto = true;
                IsARCBackSimple = false;
            }
            if (type == "3")
            {
                ARCAndPeopleImage = null;
                IsARCAndPeoplePhoto = true;
                IsARCAndPeopleSimple = false;
            }
        }

        /// <summary>
        /// On iOS the stream comes from the IPicturePicker dependency service. Elsewhere it comes
        /// from CrossMedia's gallery picker at quality 90 and medium size. In both cases stream
        /// stays null if the user cancels.
        /// </summary>
        async void Photo(string type)
        {
            Stream stream = null;
            if (Device.RuntimePlatform == Device.iOS)
            {
                var t =  await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
                stream = t;
            }
            else
            {
                // When picking is unsupported, this returns before any slot state is changed.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }
                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
                {
                    CompressionQuality = 90,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
                });
                if (file != null) { stream = file.GetStream(); }
            }
        
            // The slot first switches to preview mode. If no stream arrived, it switches back to
            // capture mode so the user can try again.
            if (type == "ARCFront")
            {
                IsARCFrontPhoto = false;
                IsARCFrontSimple = true;
                if (stream != null)
                {
                    // The same stream feeds both the preview and the byte copy.
                    ARCFrontImage = ImageSource.FromStream(() => { return stream; });
                    var ms = new MemoryStream();
                    stream.CopyTo(ms);
                    // After CopyTo the stream sits at its end. Resetting Position to 0 lets the
                    // image source read the picture from the start when it pulls from the stream.
                    stream.Position = 0;
                    if (ms != null)
                    {
                        // This array, not the preview, is what Next sends in the Member as the
                        // front image.
                        ARCFrontBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                    }
                }
                else
                {
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }
            else if (type == "ARCBack")
            {
                IsARCBackPhoto = false;
                IsARCBackSimple = true;
                if (stream != null)
                {
                    ARCBackImage = ImageSource.FromStream(() => { return stream; });
                    var ms = new MemoryStream();
                    stream.CopyTo(ms);
                    stream.Position = 0;
                    if (ms != null)
                    {
                        ARCBackBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose(); 
                    }
                }
                else
                {
                    IsARCBackPhoto = true;
                    IsARCBackSimple = false;
                }
            }
            else if (type == "ARCAndPeople")
            {
                IsARCAndPeoplePhoto = false;
                IsARCAndPeopleSimple = true;
                if (stream != null)
                {
                    ARCAndPeopleImage = ImageSource.FromStream(() => { return stream; });
                    var ms = new MemoryStream();
                    stream.CopyTo(ms);
                    stream.Position = 0;
                    if (ms != null)
                    {
                        ARCAndPeopleBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                    }
                }
                else
                {
                    IsARCAndPeoplePhoto = true;
                    IsARCAndPeopleSimple = false;
                }
            }
        }

        /// <summary>
        /// Always shows the alert built from keys "1" and "68" before checking for a camera. If no
        /// camera is available, it returns without changing any slot.
        /// </summary>
        async void Camera(string type)
        {
            var alert = Language.GetString("1");
            var body = Language.GetString("68");
            await DialogService.DisplayAlertAsync(alert, body, "Ok");

            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await DisplayAlertAsync("1", "Camera Not Supported");
                return;
            }
            Stream stream = null;
            // Takes a photo at quality 90 and medium size. A null result, such as a cancelled
            // capture, leaves stream null, and the slot below returns to capture mode.
            var file = await CrossMedia.Current.TakePhotoAsync(
                new Plugin.Media.Abstractions.StoreCameraMediaOptions()
                {
                    CompressionQuality = 90,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
                });
            if (file != null) { stream = file.GetStream(); }

            // Slot handling is the same as in Photo: switch to preview, copy the bytes, rewind the
            // stream, or go back to capture mode if there is no stream.
            if (type == "ARCFront")
            {
                IsARCFrontPhoto = false;
                IsARCFrontSimple = true;
                if (stream != null)
                {
                    ARCFrontImage = ImageSource.FromStream(() => { return stream; });
                    var ms = new MemoryStream();
                    stream.CopyTo(ms);
                    stream.Position = 0;
                    if (ms != null)
                    {
                       ARCFrontBytes = ms.ToArray();
                       ms.Close();
                       ms.Dispose();
                    }
                }
                else
                {
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }
            else if (type == "ARCBack")
            {
                IsARCBackPhoto = false;
                IsARCBackSimple = true;
                if (stream != null)
                {
                    ARCBackImage = ImageSource.FromStream(() => { return stream; });
                    var ms = new MemoryStream();
                    stream.CopyTo(ms);
                    stream.Position = 0;
                    if (ms != null)
                    {
                        ARCBackBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                    }
                }
                else
                {
                    IsARCBackPhoto = true;
                    IsARCBackSimple = false;
                }
            }
            else if (type == "ARCAndPeople")
            {
                IsARCAndPeoplePhoto = false;
                IsARCAndPeopleSimple = true;
                if (stream != null)
                {
                    ARCAndPeopleImage = ImageSource.FromStream(() => { return stream; });
                    var ms = new MemoryStream();
                    stream.CopyTo(ms);
                    stream.Position = 0;
                    if (ms != null)
                    {
                        ARCAndPeopleBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                    }
                }
                else
                {
                    IsARCAndPeoplePhoto = true;
                    IsARCAndPeopleSimple = false;
                }
            }
        }

        /// <summary>
        /// Checks run in this order, and the first failure shows its alert and stops: ARC, phone,
        /// password present, passwords equal, password length, then images, signature and expiry
        /// date. Only after all checks pass does it build the member and call the server.
        /// </summary>
        async void Next()
        {
            if (String.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("1", "69");
                return;
            }
            if (String.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("1", "70");
                return;
            }
            Regex phoneRegex = new Regex("^[1]+[3,5]+\\d{9}");
            if (String.IsNullOrEmpty(Password1))
            {
                await DisplayAlertAsync("1", "72");
                return;
            }
            // Password1 is known to be non-null here. A null or different Password2 makes Equals
            // false, which shows alert "73".
            if (!Password1.Equals(Password2))
            {
                await DisplayAlertAsync("1", "73");
                return;
            }
            Regex pwdRegex = new Regex("^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z]){6,20}$");
            // The length check is the only password rule applied here: at least 6 characters, with
            // no upper limit checked.
            if (Password1.Length < 6)
            {
                await DisplayAlertAsync("1", "74");
                return;
            }

            byte[] signData = null;
            try
            {
                // A thrown exception, including one from an unassigned delegate, leaves signData
                // null, which the check further down turns into alert "76".
                signData = await SignatureFromStream();
            }
            catch (Exception e)
            {
                var str = e.Message;
            }
           

            DataService service = new DataService();
            try
            {
               
                // All three card images are required. Because the byte arrays are set only by a
                // successful pick, placeholders or cleared slots do not count.
                if (ARCFrontBytes == null || ARCBackBytes == null || ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "75");
                    return;
                }
                if (signData == null)
                {
                    await DisplayAlertAsync("2", "76");
                    return;
                }
                // TimeSpan.Days truncates. Suppose it is 10:00 now and the expiry is midnight 31
                // days ahead: the difference is 30 days 14 hours, so Days is 30 and the date is
                // rejected. An expiry 32 days ahead gives 31 and passes. Past dates give negative
                // values and are also rejected.
                TimeSpan diff = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);
                if (diff.Days <= 30)
                {
                    await DisplayAlertAsync("2", "77");
                    return;
                }
                // AppData.member is assigned before the request is sent, so it stays set even when
                // registration fails.
                AppData.member = new Member()
                {
                    ArcNo = ARC,
                    Password = Password1,
                    ArcExpire = ArcExpireDate,
                    BirthDay = Birthday,
                    Phone = Phone,
                    MemberName = Name,
                    Status = 1,
                    SignImage = signData,
                    ARCFrontImage = this.ARCFrontBytes,
                    ARCBackImage = this.ARCBackBytes,
                    ARCAndPeopleImage = this.ARCAndPeopleBytes,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    InviteCode = this.InviteCode,
                    country_id = AppData.CountryId,
                };
                // The loading overlay stays up for the whole using block, which includes the
                // navigation and the error alerts below.
                using (UserDialogs.Instance.Loading("Register....", null, null, true, null))
                {
                    var result = await service.RegisterAsync(AppData.member);
                    if (result != null)
                    {
                        // "0000" marks success. The returned data replaces AppData.DeviceToken,
                        // even though the old token was sent in the request.
                        if (result.code == "0000")
                        {
                            AppData.Phone = Phone;
                            AppData.DeviceToken = result.data.ToString();
                            AppData.DeviceStatus = 1;
                            // Uses the same iOS 12 rule as Back: a relative push on iOS 12 and
                            // Android, and an absolute "/SMSPage" that resets the stack on other
                            // iOS versions.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                {
                                    await NavigationService.NavigateAsync("SMSPage");  //ios-12
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("/SMSPage");  //ios-13
                                }
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("SMSPage");  //android
                            }
                        }
                        else
                        {
                            // Any other code shows the server's message text as-is.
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
                await DialogService.DisplayAlertAsync(Language.GetString("2"), ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Opens AppData.CustomUrl only on Android; on other platforms the command does nothing.
        /// </summary>
        private async void Customer()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await Xamarin.Essentials.Launcher.OpenAsync(AppData.CustomUrl);
            }
        }

        /// <summary>
        /// Clears the signature delegate so the view model no longer holds a reference to the
        /// function supplied from outside.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            SignatureFromStream = null;
        }
    }
}
