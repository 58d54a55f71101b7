/*
 * Runs a registration form: it holds the typed name, card number, phone, two passwords, dates and
 * invite code, plus three card photos, and mirrors all of them into the shared AppData.member
 * record. Each time the page is shown, Init either seeds AppData.member from the still-empty form
 * or refills the form and photo previews from it, so entries survive trips to the camera page or a
 * popup. Photo and Camera fill a byte array and a preview for one photo, then Update writes the
 * whole form back into AppData.member. Next checks the fields in a fixed order and requires all
 * three photos and a signature. It then sends a fresh Member to the registration service and moves
 * on when the service returns a success code. The view supplies scrollView and
 * SignatureFromStream; if the signature delegate is missing or throws, Next treats that as no
 * signature.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Forms.DependencyService;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class RegisterPageViewModel : ViewModelBase
    {
        private string name;
        public string Name { get => name; set => SetProperty(ref name, value); }

        private string password1;
        public string Password1 { get => password1; set => SetProperty(ref password1, value); }

        private string password2;
        public string Password2 { get => password2; set => SetProperty(ref password2, value); }

        private string phone;
        public string Phone { get => phone; set => SetProperty(ref phone, value); }

        private string arc;
        public string ARC { get => arc; set => SetProperty(ref arc, value); }

        private string address;
        public string Address { get => address; set => SetProperty(ref address, value); }

        /// <summary>
        /// Read once when the view model is built. If a member record already exists, its expiry
        /// date is used; otherwise the default is today, which Next rejects until the user picks a
        /// date more than 30 days ahead.
        /// </summary>
        private DateTime arcExpireDate = AppData.member == null ? DateTime.Today : AppData.member.ArcExpire;
        public DateTime ArcExpireDate { get => arcExpireDate; set => SetProperty(ref arcExpireDate, value); }

        /// <summary>
        /// Defaults to twenty years before today when no member record exists yet; otherwise it
        /// takes the stored birthday.
        /// </summary>
        private DateTime birthday = AppData.member == null ? DateTime.Today.AddYears(-20) : AppData.member.BirthDay;
        public DateTime Birthday { get => birthday; set => SetProperty(ref birthday, value); }

        private string inviteCode;
        public string InviteCode { get => inviteCode; set => SetProperty(ref inviteCode, value); }

        /// <summary>
        /// Set only in the constructor and exposed for binding; nothing here parses dates with it.
        /// </summary>
        private string dateFormat;
        public string DateFormat { get => dateFormat; set => SetProperty(ref dateFormat, value); }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        /// <summary>
        /// Each photo has a Simple/Photo flag pair that the methods always set together. When an
        /// image is shown, Photo is false and Simple is true; Tap and cancelled picks set the
        /// reverse.
        /// </summary>
        private bool isARCFrontSimple = true;
        public bool IsARCFrontSimple { get => isARCFrontSimple; set => SetProperty(ref isARCFrontSimple, value); }

        private bool isARCFrontPhoto = true;
        public bool IsARCFrontPhoto { get => isARCFrontPhoto; set => SetProperty(ref isARCFrontPhoto, value); }

        private bool isARCBackSimple = true;
        public bool IsARCBackSimple { get => isARCBackSimple; set => SetProperty(ref isARCBackSimple, value); }

        private bool isARCBackPhoto = true;
        public bool IsARCBackPhoto { get => isARCBackPhoto; set => SetProperty(ref isARCBackPhoto, value); }

        private bool isARCAndPeopleSimple = true;
        public bool IsARCAndPeopleSimple { get => isARCAndPeopleSimple; set => SetProperty(ref isARCAndPeopleSimple, value); }

        private bool isARCAndPeoplePhoto = true;
        public bool IsARCAndPeoplePhoto { get=> isARCAndPeoplePhoto; set => SetProperty(ref isARCAndPeoplePhoto, value); }
     
        private bool isSignPhoto = true;
        public bool IsSignPhoto
        {
            get => isSignPhoto;
            set => SetProperty(ref isSignPhoto, value);
        }

        /// <summary>
        /// Raw bytes of the chosen front image, kept apart from the preview so Update and Next can
        /// send them. They stay null until a photo is picked, captured or loaded from
        /// AppData.member.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        private ImageSource arcFrontImage;
        public ImageSource ARCFrontImage { get => arcFrontImage; set => SetProperty(ref arcFrontImage, value); }

        private byte[] ARCBackBytes { get; set; }
        private ImageSource arcBackImage;
        public ImageSource ARCBackImage { get => arcBackImage; set => SetProperty(ref arcBackImage, value); }

        private byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;
        public ImageSource ARCAndPeopleImage { get => arcAndPeopleImage; set => SetProperty(ref arcAndPeopleImage, value); }

        /// <summary>
        /// Glyph string bound to the first password field's toggle. Show1 switches it between two
        /// fixed values together with ShowPassword1, so the glyph always matches the current state.
        /// </summary>
        private string passwordType1 = "\ue965";
        public string PasswordType1
        {
            get => passwordType1;
            set
            {
                SetProperty(ref passwordType1, value);
            }
        }

        /// <summary>
        /// Starts true. Show1 flips it, and the view reads it for the first password field.
        /// </summary>
        private bool showPassword1 = true;
        public bool ShowPassword1
        {
            get => showPassword1;
            set
            {
                SetProperty(ref showPassword1, value);
            }
        }

        private string passwordType2 = "\ue965";
        public string PasswordType2
        {
            get => passwordType2;
            set
            {
                SetProperty(ref passwordType2, value);
            }
        }

        private bool showPassword2 = true;
        public bool ShowPassword2
        {
            get => showPassword2;
            set
            {
                SetProperty(ref showPassword2, value);
            }
        }

        /// <summary>
        /// The four tick flags are set only in Init, from whether the name, card number, expiry
        /// date and birthday look filled in.
        /// </summary>
        private bool showTick1;
        public bool ShowTick1
        {
            get => showTick1;
            set
            {
                SetProperty(ref showTick1, value);
            }
        }

        private bool showTick2;
        public bool ShowTick2
        {
            get => showTick2;
            set
            {
                SetProperty(ref showTick2, value);
            }
        }

        private bool showTick3;
        public bool ShowTick3
        {
            get => showTick3;
            set
            {
                SetProperty(ref showTick3, value);
            }
        }

        private bool showTick4;
        public bool ShowTick4
        {
            get => showTick4;
            set
            {
                SetProperty(ref showTick4, value);
            }
        }

        public DelegateCommand Show1Command { get; set; }
        public DelegateCommand Show2Command { get; set; }
        public DelegateCommand Open1Command { get; set; }
        public DelegateCommand Open2Command { get; set; }
        public DelegateCommand Open3Command { get; set; }

        /// <summary>
        /// Supplied by the view and awaited in Next to get the signature bytes. Destroy clears it.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        /// <summary>
        /// Wires every command, shows placeholder images for the three photos, and sets the Photo
        /// flags false so the placeholders appear in the Simple state.
        /// </summary>
        public RegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        : base(navigationService, dialogService)
        {
            Title = "Registrasi";

            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);

            // Placeholder images loaded by file name. A picked, captured or stored photo replaces
            // each one.
            ARCFrontImage = FileImageSource.FromFile("front_old");
            ARCBackImage = FileImageSource.FromFile("back_old");
            ARCAndPeopleImage = FileImageSource.FromFile("people_old");

            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;

            DateFormat = "yyyy/MM/dd";

            TapCommand = new DelegateCommand<string>(Tap);
            Show1Command = new DelegateCommand(Show1);
            Show2Command = new DelegateCommand(Show2);

            Open1Command = new DelegateCommand(Open1);
            Open2Command = new DelegateCommand(Open2);
            Open3Command = new DelegateCommand(Open3);
        }

        /// <summary>
        /// Runs Init on every navigation to this page, including returns from the camera page or
        /// popup. This lets the form pick up whatever those pages left in AppData.member.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await Init();
        }

        /// <summary>
        /// Links the form with AppData.member. On a first visit it creates the record from the
        /// current fields, so later Update and Next calls have a record to write to. On later
        /// visits it copies the record back into the fields and previews.
        /// </summary>
        private async Task Init()
        {
            // Only the first two ticks are reset here; ticks three and four keep their values
            // until the else branch sets them.
            ShowTick1 = false;
            ShowTick2 = false;
            if (AppData.member == null)
            {
                // Built from the form's current, mostly empty values, so the shared record exists
                // before any photo or camera step calls Update.
                AppData.member = new Member
                {
                    ArcNo = ARC,
                    Password = Password1,
                    ArcExpire = ArcExpireDate,
                    BirthDay = Birthday,
                    Phone = Phone,
                    MemberName = Name,
                    Status = 1,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    InviteCode = InviteCode,
                    country_id = AppData.CountryId,
                };
            }
            else
            {
                // Return visit: the form is refilled from the record that Update wrote before the
                // page was left.
                ARC = AppData.member.ArcNo;
                Password1 = AppData.member.Password;
                Password2 = AppData.member.Password2;
                ArcExpireDate = AppData.member.ArcExpire;
                Birthday = AppData.member.BirthDay;
                Phone = AppData.member.Phone;
                Name = AppData.member.MemberName;
                InviteCode = AppData.member.InviteCode;

                ARCFrontBytes = AppData.member.ARCFrontImage;
                ARCBackBytes = AppData.member.ARCBackImage;
                ARCAndPeopleBytes = AppData.member.ARCAndPeopleImage;

                // The year test treats a default DateTime (year 1) as not set. For example, a
                // stored expiry with year 1 leaves ShowTick3 false.
                ShowTick1 = !string.IsNullOrEmpty(Name);
                ShowTick2 = !string.IsNullOrEmpty(ARC);
                ShowTick3 = ArcExpireDate.Year > 1901;
                ShowTick4 = Birthday.Year > 1901;

                // Vertical offset to scroll to after loading. Later branches overwrite earlier
                // ones, so the last photo found wins. For example, with front and back present and
                // no people photo, front sets 900 and back then sets 1250.
                int isScroll = 0;
                // A stored server-side file name takes priority over local bytes. The preview URI
                // is built by appending that name to a fixed base address.
                if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                {
                    string url2 = "https://storage.example/tempimage/" +
                                              AppData.member.ARCFrontImageUrl;

                    ARCFrontImage = ImageSource.FromUri(new Uri(url2));
                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    isScroll = 900;
                }
                else if (AppData.member.ARCFrontImage != null)
                {
                    // With local bytes only, a stored file path is preferred for the preview;
                    // failing that, the preview is built from the bytes.
                    if (!string.IsNullOrEmpty(AppData.member.AndroidFrontImageUrl))
                    {
                        ARCFrontImage = FileImageSource.FromFile(AppData.member.AndroidFrontImageUrl);
                    }
                    else
                    {
                        // The factory makes a new MemoryStream over the stored bytes each time the
                        // image source asks for one, so the preview can be loaded again.
                        ARCFrontImage = ImageSource.FromStream(() => (new MemoryStream(ARCFrontBytes)));
                    }
                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    isScroll = 900;
                }

                if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                {
                    string url2 = "https://storage.example/tempimage/" +
                                              AppData.member.ARCBackImageUrl;

                    ARCBackImage = ImageSource.FromUri(new Uri(url2));
                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    isScroll = 1250;
                }
                else if (AppData.member.ARCBackImage != null)
                {
                    if (!string.IsNullOrEmpty(AppData.member.AndroidBackImageUrl))
                    {
                        ARCBackImage = FileImageSource.FromFile(AppData.member.AndroidBackImageUrl);
                    }
                    else
                    {
                        ARCBackImage = ImageSource.FromStream(() => (new MemoryStream(ARCBackBytes)));
                    }
                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    isScroll = 1250;
                }

                if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                {
                    string url2 = "https://storage.example/tempimage/" +
                                              AppData.member.ARCAndPeopleImageUrl;

                    ARCAndPeopleImage = ImageSource.FromUri(new Uri(url2));
                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    isScroll = 600;
                }
                else if (AppData.member.ARCAndPeopleImage != null)
                {
                    if (!string.IsNullOrEmpty(AppData.member.AndroidAndPeopleImageUrl))
                    {
                        ARCAndPeopleImage = FileImageSource.FromFile(AppData.member.AndroidAndPeopleImageUrl);
                    }
                    else
                    {
                        ARCAndPeopleImage = ImageSource.FromStream(() => (new MemoryStream(ARCAndPeopleBytes)));
                    }
                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    isScroll = 600;
                }
                
                // Scrolls without animation only when at least one photo was restored and FromScan
                // is 0. Update always resets FromScan to 0.
                if (isScroll > 0 && AppData.member.FromScan == 0)
                {
                    await scrollView.ScrollToAsync(0, isScroll, false);
                }              
            }
        }

        /// <summary>
        /// Copies every form field and all three byte arrays into AppData.member, and sets Status
        /// to 1 and FromScan to 0. It needs AppData.member to be non-null, which Init guarantees on
        /// the first navigation. It runs after photo picking, after camera use, before the popup
        /// and after a successful registration.
        /// </summary>
        void Update()
        {
            AppData.member.ArcNo = ARC;
            AppData.member.Password = Password1;
            AppData.member.Password2 = Password2;
            AppData.member.ArcExpire = ArcExpireDate;
            AppData.member.BirthDay = Birthday;
            AppData.member.Phone = Phone;
            AppData.member.MemberName = Name;
            AppData.member.Status = 1;
            AppData.member.Lang = AppData.Language;
            AppData.member.DeviceToken = AppData.DeviceToken;
            AppData.member.DeviceID = AppData.DeviceID;
            AppData.member.InviteCode = InviteCode;
            AppData.member.country_id = AppData.CountryId;
            AppData.member.ARCBackImage = ARCBackBytes;
            AppData.member.ARCFrontImage = ARCFrontBytes;
            AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
            AppData.member.FromScan = 0;
        }

        /// <summary>
        /// Toggles the first password's visibility flag and swaps its glyph in the same step, so
        /// the two never disagree.
        /// </summary>
        void Show1()
        {
            if (ShowPassword1)
            {
                ShowPassword1 = false;
                PasswordType1 = "\ue964";
            }
            else
            {
                ShowPassword1 = true;
                PasswordType1 = "\ue965";
            }
        }

        /// <summary>
        /// Same toggle as Show1, for the confirmation password field.
        /// </summary>
        void Show2()
        {
            if (ShowPassword2)
            {
                ShowPassword2 = false;
                PasswordType2 = "\ue964";
            }
            else
            {
                ShowPassword2 = true;
                PasswordType2 = "\ue965";
            }
        }

        /// <summary>
        /// Opens a fixed external page with Launcher, which hands the URI to the system's default
        /// handler.
        /// </summary>
        private async void Open1()
        {
            await Launcher.OpenAsync(new Uri("https://links.example/info1"));
        }

        private async void Open2()
        {
            await Launcher.OpenAsync(new Uri("https://links.example/info2"));
        }

        private async void Open3()
        {
            await Launcher.OpenAsync(new Uri("https://links.example/info3"));
        }

        /// <summary>
        /// Maps the strings "1", "2" and "3" to the front, back and people photos. It clears that
        /// preview and switches the flags to the photo-prompt state. The stored bytes are kept, so
        /// Next still counts the earlier photo. Any other value does nothing.
        /// </summary>
        void Tap(string type)
        {
            switch (type)
            {
                case "1":
                    ARCFrontImage = null;
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                    break;
                case "2":
                    ARCBackImage = null;
                    IsARCBackPhoto = true;
                    IsARCBackSimple = false;
                    break;
                case "3":
                    ARCAndPeopleImage = null;
                    IsARCAndPeoplePhoto = true;
                    IsARCAndPeopleSimple = false;
                    break;
            }
        }

        /// <summary>
        /// On iOS major version 12 the login page is pushed with a relative name. Every other case
        /// uses the absolute "/VNDLoginPage", which in Prism replaces the navigation stack.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDLoginPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/VNDLoginPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/VNDLoginPage");
            }
        }

        /// <summary>
        /// Picks an image from the library. iOS goes through the IPicturePicker dependency service;
        /// other platforms use Plugin.Media at quality 90 and medium size. The stream stays null if
        /// the user picks nothing, and each photo type then goes back to the prompt state.
        /// </summary>
        private async void Photo(string type)
        {
            Stream stream = null;
            if (Device.RuntimePlatform == "iOS")
            {
                stream = await Get<IPicturePicker>()
                    .GetImageStreamAsync();
            }
            else
            {
                // If picking is not supported, the method returns early, before Update runs.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }

                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium
                });

                if (file != null)
                {
                    stream = file.GetStream();
                }
            }

            // The type strings "ARCFront", "ARCBack" and "ARCAndPeople" select the photo. Any
            // other string only reaches the final Update.
            if (type == "ARCFront")
            {
                if (stream != null)
                {
                    // Rewinds the picked stream and copies all of it into memory, so the bytes
                    // outlive the picker's stream.
                    MemoryStream m = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(m);

                    if (m != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        ARCFrontBytes = m.ToArray();
                        m.Close();
                        m.Dispose();

                        // Each request gets its own stream over the same saved bytes, so the
                        // preview never shares a position with another reader.
                        ARCFrontImage = new CustomStreamImageSource
                        {
                            Key = "ARCFrontImage",
                            Stream = token =>
                            Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))
                        };
                        // Shows a reminder to check that the picked card photo is clear and
                        // complete.
                        await DisplayAlertAsync("1", "Xin vui lòng xác nhận ảnh thẻ cư trú của bạn vừa chụp rõ nét, nếu  bị mờ hoặc chụp không đầy đủ sẽ ảnh hưởng đến thời gian đăng ký hoặc không thể đăng ký thành viên");
                    }
                }
                else
                {
                    // Nothing was picked: the flags return to the prompt state and the preview
                    // stays as it was.
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }
            else if (type == "ARCBack")
            {
                if (stream != null)
                {
                    MemoryStream m = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(m);

                    if (m != null)
                    {
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackBytes = m.ToArray();
                        m.Close();
                        m.Dispose();

                        ARCBackImage = new CustomStreamImageSource
                        {
                            Key = "ARCBackImage",
                            Stream = token =>
                            Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
                        };
                        await DisplayAlertAsync("1", "Xin vui lòng xác nhận ảnh thẻ cư trú của bạn vừa chụp rõ nét, nếu  bị mờ hoặc chụp không đầy đủ sẽ ảnh hưởng đến thời gian đăng ký hoặc không thể đăng ký thành viên");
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
                if (stream != null)
                {
                    MemoryStream m = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(m);

                    if (m != null)
                    {
                        IsARCAndPeoplePhoto = false;
                        IsARCAndPeopleSimple = true;
                        ARCAndPeopleBytes = m.ToArray();
                        m.Close();
                        m.Dispose();

                        ARCAndPeopleImage = new CustomStreamImageSource
                        {
                            Key = "ARCAndPeopleImage",
                            Stream = token =>
                            Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))
                        };

                        // For the people photo on iOS, Update runs before opening the popup so
                        // that Init on the way back sees the new bytes. The final Update runs
                        // again after the navigation call.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            Update();
                            await NavigationService.NavigateAsync("CustomPopup");
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "Xin vui lòng xác nhận ảnh thẻ cư trú của bạn vừa chụp rõ nét, nếu  bị mờ hoặc chụp không đầy đủ sẽ ảnh hưởng đến thời gian đăng ký hoặc không thể đăng ký thành viên");
                        }
                    }
                }
                else
                {
                    IsARCAndPeoplePhoto = true;
                    IsARCAndPeopleSimple = false;
                }
            }
            // Runs on every path that reaches here, including cancelled picks, keeping
            // AppData.member in step with the form.
            Update();
        }

        /// <summary>
        /// Captures a card photo while a loading dialog is shown; the dialog closes when the using
        /// block ends, including on early return. If no camera is available, the method alerts and
        /// returns before Update.
        /// </summary>
        private async void Camera(string type)
        {
            using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                #region

                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                // On iOS the photo is taken in place through ICameraService, with index 1, 2 or 3
                // for front, back or people. Elsewhere the method navigates to VNDCameraPage
                // instead, and Init re-reads AppData.member when this page is shown again.
                if (Device.RuntimePlatform == "iOS")
                {
                    try
                    {
                        if (type == "ARCFront")
                        {
                            // A null result, for example when capture is cancelled, keeps the
                            // stored bytes for that side.
                            ARCFrontBytes = await Get<ICameraService>()
                                .TakePhoto2Async(1) ?? ARCFrontBytes;
                            // The preview is rebuilt whenever bytes exist, including when a null
                            // result kept the previous bytes.
                            if (ARCFrontBytes != null)
                            {
                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;
                                ARCFrontImage = new CustomStreamImageSource
                                {
                                    Key = "ARCFrontImage",
                                    Stream = token =>
                                        Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))
                                };
                            }
                        }
                        else if (type == "ARCBack")
                        {
                            ARCBackBytes = await Get<ICameraService>()
                                .TakePhoto2Async(2) ?? ARCBackBytes;
                            if (ARCBackBytes != null)
                            {
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true;
                                ARCBackImage = new CustomStreamImageSource
                                {
                                    Key = "ARCBackImage",
                                    Stream = token =>
                                        Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
                                };
                            }
                        }
                        else if (type == "ARCAndPeople")
                        {
                            ARCAndPeopleBytes = await Get<ICameraService>()
                                .TakePhoto2Async(3) ?? ARCAndPeopleBytes;
                            if (ARCAndPeopleBytes != null)
                            {
                                IsARCAndPeoplePhoto = false;
                                IsARCAndPeopleSimple = true;
                                ARCAndPeopleImage = new CustomStreamImageSource
                                {
                                    Key = "ARCAndPeopleImage",
                                    Stream = token =>
                                        Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))
                                };
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception on the iOS path is handled as a camera access problem: the
                        // user is alerted and the app's settings screen is opened.
                        await DisplayAlertAsync("1",
                            "Xin vui lòng ủy quyền cho Qpay Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                        AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    try
                    {
                        // Asks for camera permission only if it is not already granted, then
                        // checks the status again. A second refusal ends with an alert and no
                        // navigation.
                        var permissionStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                        if (permissionStatus != PermissionStatus.Granted)
                        {
                            permissionStatus = await Permissions.RequestAsync<Permissions.Camera>();
                        }

                        if (permissionStatus != PermissionStatus.Granted)
                        {
                            await DisplayAlertAsync("1", "請確認是否有授權");
                        }
                        else if (type == "ARCFront")
                        {
                            // AppData.ARCPhotoType carries the same 1, 2 or 3 index used with
                            // TakePhoto2Async on iOS, telling the camera page which photo to take.
                            AppData.ARCPhotoType = 1;
                            await NavigationService.NavigateAsync("VNDCameraPage");
                        }
                        else if (type == "ARCBack")
                        {
                            AppData.ARCPhotoType = 2;
                            await NavigationService.NavigateAsync("VNDCameraPage");
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.ARCPhotoType = 3;
                            await NavigationService.NavigateAsync("VNDCameraPage");
                        }
                    }
                    catch (Exception e)
                    {
                        await DisplayAlertAsync("1",
                            "Xin vui lòng ủy quyền cho Qpay Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                        AppInfo.ShowSettingsUI();
                    }
                }

                #endregion

                // Runs after both platform paths, still inside the loading dialog. On the
                // navigation path it runs once NavigateAsync has completed.
                Update();
            }
        }

        /// <summary>
        /// Checks fields in this order: name; card number present and exactly 10 characters; phone
        /// present, at least 10 characters and starting with "09"; password present; both passwords
        /// equal. The first failure alerts and returns. For example, "0812345678" passes the length
        /// check but fails the prefix check, and "091234567" fails the length check.
        /// </summary>
        private async void Next()
        {
            if (string.IsNullOrEmpty(Name))
            {
                await DisplayAlertAsync("1", "Xin nhập họ tên của bạn");
                return;
            }

            if (string.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("1", "Xin nhập số thẻ cư trú của bạn");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if (ARC.Length != 10)
            {
                await DisplayAlertAsync("1", "Số thẻ cư trú của bạn nhập không chính xác, vui lòng nhập lại. Lưu ý: Số thẻ cư trú bao gồm 10 ký tự");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if (string.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("1", "Xin nhập số điện thoại của bạn");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            // This length check must run before the Substring call below, since Substring(0, 2)
            // throws on strings shorter than two characters.
            if (Phone.Length < 10)
            {
                await DisplayAlertAsync("1",
                    "Số điện thoại bạn nhập không chính xác. Số điện thoại gồm 10 chữ số. Ví dụ: 0912345678");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if (Phone.Substring(0, 2) != "09")
            {
                await DisplayAlertAsync("1",
                    "Số điện thoại bạn nhập không chính xác. Vui lòng nhập lại số điện thoại di động có 10 chữ số, bắt đầu bằng số 09. Ví dụ: 0912345678");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if (string.IsNullOrEmpty(Password1))
            {
                await DisplayAlertAsync("1", "Xin nhập mật khẩu của bạn");
                return;
            }

            if (Password1 != Password2)
            {
                await DisplayAlertAsync("1", "Mật khẩu xác nhận không khớp, vui lòng nhập lại");
                return;
            }

            // The signature is read before the photo checks. Any exception, including a missing
            // delegate, leaves signData null, and the missing-signature alert below reports it.
            byte[] signData = null;
            try
            {
                signData = await SignatureFromStream();
            }
            catch (Exception e)
            {
                var message = e.Message;
            }

            Data6Service Service = new Data6Service();
            try
            {
                #region

                // A photo counts as present if the record holds a server-side file name or the
                // form holds bytes. This reads AppData.member, which Init created.
                if (string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl) && ARCFrontBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải mặt trước ảnh thẻ cư trú");
                    return;
                }

                if (string.IsNullOrEmpty(AppData.member.ARCBackImageUrl) && ARCBackBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải mặt sau ảnh thẻ cư trú");
                    return;
                }

                if (string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl) && ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải ảnh chụp cùng thẻ cư trú");
                    return;
                }

                if (signData == null)
                {
                    await DisplayAlertAsync("2", "Xin ký tên tiếng Việt");
                    return;
                }

                // The expiry date must be more than 30 whole days from now. TimeSpan.Days
                // truncates, so an expiry 30 days and 23 hours away gives 30 and is rejected, and
                // a past date gives a negative value and is rejected too.
                TimeSpan timeSpan = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);
                if (timeSpan.Days <= 30)
                {
                    await DisplayAlertAsync("2", "77");
                    return;
                }
                #endregion

                // A new Member is built for the request instead of sending AppData.member. It
                // carries the signature, the three byte arrays, the stored server file names and
                // the referrer URL.
                Member member = new Member
                {
                    ArcNo = ARC,
                    Password = Password1,
                    ArcExpire = ArcExpireDate,
                    BirthDay = Birthday,
                    Phone = Phone,
                    MemberName = Name,
                    Status = 1,
                    SignImage = signData,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                    ARCFrontImageUrl = AppData.member.ARCFrontImageUrl,
                    ARCBackImageUrl = AppData.member.ARCBackImageUrl,
                    ARCAndPeopleImageUrl = AppData.member.ARCAndPeopleImageUrl,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    InviteCode = InviteCode,
                    country_id = AppData.CountryId,
                    ReferrerUrl = AppData.ReferrerUrl
                };

                // The loading dialog stays up for the whole service call and the handling of its
                // result.
                using (UserDialogs.Instance.Loading("Register....", null, null, true, null))
                {
                    Result result = await Service
                        .RegisterAsync(member); 
                    if (result != null)
                    {
                        // The code "0000" means success, and data is read as a JObject holding
                        // LoginToken and SendStatus. If data is not a JObject or SendStatus is
                        // missing, the exception goes to the outer catch.
                        if (result.code == "0000")
                        {
                            JObject dataObj = result.data as JObject;

                            AppData.Phone = Phone;
                            AppData.LoginToken = dataObj["LoginToken"]?.ToString();
                            AppData.DeviceStatus = 1;
                            // A negative SendStatus only warns that the phone may not receive
                            // messages. The flow still saves the form and moves to the SMS page.
                            if ((int) dataObj["SendStatus"] < 0)
                            {
                                await DisplayAlertAsync("1",
                                    "Số điện thoại bạn vừa nhập không thể nhận được tin nhắn. Vui lòng nhập lại số điện thoại di động khác với 10 chữ số. Ví dụ: 0912345678");
                            }

                            Update();
                            await NavigationService.NavigateAsync("VNDSMSPage");
                        }
                        else
                        {
                            // Any other code shows the service's own message. A null result shows
                            // a generic system error.
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the checks, the member build, the service call or the result
                // handling are passed to ErrorNotice.Notice_Guest, along with the dialog and
                // navigation services.
                await ErrorNotice.Notice_Guest(DialogService, "2", e.Message, NavigationService);
            }
        }

        /// <summary>
        /// Opens AppData.CustomUrl only on Android; on other platforms it does nothing.
        /// </summary>
        private async void Customer()
        {
            if (Device.RuntimePlatform == "Android")
            {
                await Launcher.OpenAsync(new Uri(AppData.CustomUrl));
            }
        }

        /// <summary>
        /// Set by the view. Init uses it to scroll to restored photos, and Next uses it to scroll
        /// to the top after some field errors.
        /// </summary>
        public ScrollView scrollView { get; set; }
        /// <summary>
        /// Drops the signature delegate on destroy, so this view model stops referencing the view's
        /// callback.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            SignatureFromStream = null;
        }

        public SignaturePad.Forms.SignaturePadView signaturePadView { get; set; }
    }
}
