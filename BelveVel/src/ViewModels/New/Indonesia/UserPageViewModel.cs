/*
 * Backs a page where a signed-in member reviews profile details, supplies three ARC images (front,
 * back and ARCAndPeople), and submits them. On navigation it restores images kept in the shared
 * AppData.member, reloads the member record from the server when allowed, and sends the front and
 * back images to a scan service that fills in the expiry date and passport number. Images come
 * either from a gallery picker (Photo) or from a separate camera page (Camera). Both of those
 * clear LoadData, so the next OnNavigatedTo keeps the on-screen fields instead of reloading them.
 * Next validates the images and phone, asks the user to retype the phone, and posts the update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class UserPageViewModel : ViewModelBase
    {
        private string status;
        private string point;
        private string inviteCode;
        private string name;
        private string password1;
        private string password2;
        private string passport;
        private string phone;
        private string arc;
        private ImageSource arcFrontImage;
        private ImageSource arcBackImage;
        private ImageSource arcAndPeopleImage;
        private ImageSource signImage;
        private string image1;
        private string image2;
        /// <summary>
        /// Set true only after a successful update in Next; while true, OnNavigatedTo skips the
        /// scan step for the rest of this instance's life.
        /// </summary>
        private bool isSender;
        /// <summary>
        /// Array references of the front and back images last sent to ScanARC. They are compared by
        /// reference, not by content, to decide whether a new scan is needed.
        /// </summary>
        private byte[] scannedFrontBytes;
        private byte[] scannedBackBytes;

        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                base.SetProperty<string>(ref this.status, value, "Status");
            }
        }
        public string Point
        {
            get
            {
                return this.point;
            }
            set
            {
                base.SetProperty<string>(ref this.point, value, "Point");
            }
        }
        public string InviteCode
        {
            get
            {
                return this.inviteCode;
            }
            set
            {
                base.SetProperty<string>(ref this.inviteCode, value, "InviteCode");
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                base.SetProperty<string>(ref this.name, value, "Name");
            }
        }
        public string Password1
        {
            get
            {
                return this.password1;
            }
            set
            {
                base.SetProperty<string>(ref this.password1, value, "Password1");
            }
        }

        public string Password2
        {
            get
            {
                return this.password2;
            }
            set
            {
                base.SetProperty<string>(ref this.password2, value, "Password2");
            }
        }

        public string Passport
        {
            get
            {
                return this.passport;
            }
            set
            {
                base.SetProperty<string>(ref this.passport, value, "Passport");
            }
        }

        public string Phone
        {
            get
            {
                return this.phone;
            }
            set
            {
                base.SetProperty<string>(ref this.phone, value, "Phone");
            }
        }
        public string ARC
        {
            get
            {
                return this.arc;
            }
            set
            {
                base.SetProperty<string>(ref this.arc, value, "ARC");
            }
        }

        public DateTime ArcExpireDate
        {
            get
            {
                return this.arcExpireDate;
            }
            set
            {
                base.SetProperty<DateTime>(ref this.arcExpireDate, value, "ArcExpireDate");
            }
        }

        public DateTime Birthday
        {
            get
            {
                return this.birthday;
            }
            set
            {
                base.SetProperty<DateTime>(ref this.birthday, value, "Birthday");
            }
        }

        /// <summary>
        /// Each image slot has a Simple/Photo flag pair that the code always sets opposite to each
        /// other. Photo is true and Simple false when Tap clears the slot or a gallery pick returns
        /// nothing, and the reverse when an image is loaded or restored.
        /// </summary>
        public bool IsARCFrontSimple
        {
            get
            {
                return this.isARCFrontSimple;
            }
            set
            {
                base.SetProperty<bool>(ref this.isARCFrontSimple, value, "IsARCFrontSimple");
            }
        }
        public bool IsARCFrontPhoto
        {
            get
            {
                return this.isARCFrontPhoto;
            }
            set
            {
                base.SetProperty<bool>(ref this.isARCFrontPhoto, value, "IsARCFrontPhoto");
            }
        }
        public bool IsARCBackSimple
        {
            get
            {
                return this.isARCBackSimple;
            }
            set
            {
                base.SetProperty<bool>(ref this.isARCBackSimple, value, "IsARCBackSimple");
            }
        }

        public bool IsARCBackPhoto
        {
            get
            {
                return this.isARCBackPhoto;
            }
            set
            {
                base.SetProperty<bool>(ref this.isARCBackPhoto, value, "IsARCBackPhoto");
            }
        }
        public bool IsARCAndPeopleSimple
        {
            get
            {
                return this.isARCAndPeopleSimple;
            }
            set
            {
                base.SetProperty<bool>(ref this.isARCAndPeopleSimple, value, "IsARCAndPeopleSimple");
            }
        }

        public bool IsARCAndPeoplePhoto
        {
            get
            {
                return this.isARCAndPeoplePhoto;
            }
            set
            {
                base.SetProperty<bool>(ref this.isARCAndPeoplePhoto, value, "IsARCAndPeoplePhoto");
            }
        }
        public bool IsSignPhoto
        {
            get
            {
                return this.isSignPhoto;
            }
            set
            {
                base.SetProperty<bool>(ref this.isSignPhoto, value, "IsSignPhoto");
            }
        }
        /// <summary>
        /// Raw bytes of the chosen front image. Next refuses to submit while this is null, and the
        /// image source built from it reads this property each time the view asks for a stream.
        /// </summary>
        private byte[] ARCFrontBytes { set; get; }
        public ImageSource ARCFrontImage
        {
            get
            {
                return this.arcFrontImage;
            }
            set
            {
                base.SetProperty<ImageSource>(ref this.arcFrontImage, value, "ARCFrontImage");
            }
        }

        /// <summary>
        /// Back-image bytes, kept and checked the same way as the front bytes.
        /// </summary>
        private byte[] ARCBackBytes { set; get; }
        public ImageSource ARCBackImage
        {
            get
            {
                return this.arcBackImage;
            }
            set
            {
                base.SetProperty<ImageSource>(ref this.arcBackImage, value, "ARCBackImage");
            }
        }

        /// <summary>
        /// ARCAndPeople bytes, kept and checked the same way as the front bytes; Next requires them
        /// too, while the scan does not.
        /// </summary>
        private byte[] ARCAndPeopleBytes { set; get; }
        public ImageSource ARCAndPeopleImage
        {
            get
            {
                return this.arcAndPeopleImage;
            }
            set
            {
                base.SetProperty<ImageSource>(ref this.arcAndPeopleImage, value, "ARCAndPeopleImage");
            }
        }
       public ImageSource SignImage
        {
            get
            {
                return this.signImage;
            }
            set
            {
                base.SetProperty<ImageSource>(ref this.signImage, value, "SignImage");
            }
        }
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        public string Image1
        {
            get
            {
                return this.image1;
            }
            set
            {
                base.SetProperty<string>(ref this.image1, value, "Image1");
            }
        }
        public string Image2
        {
            get
            {
                return this.image2;
            }
            set
            {
                base.SetProperty<string>(ref this.image2, value, "Image2");
            }
        }

        public string Text25
        {
            get
            {
                return this.text25;
            }
            set
            {
                base.SetProperty<string>(ref this.text25, value, "Text25");
            }
        }

        public string Text26
        {
            get
            {
                return this.text26;
            }
            set
            {
                base.SetProperty<string>(ref this.text26, value, "Text26");
            }
        }

        public string Text27
        {
            get
            {
                return this.text27;
            }
            set
            {
                base.SetProperty<string>(ref this.text27, value, "Text27");
            }
        }

        public string Text28
        {
            get
            {
                return this.text28;
            }
            set
            {
                base.SetProperty<string>(ref this.text28, value, "Text28");
            }
        }

        public string Text29
        {
            get
            {
                return this.text29;
            }
            set
            {
                base.SetProperty<string>(ref this.text29, value, "Text29");
            }
        }

        public string Text30
        {
            get
            {
                return this.text30;
            }
            set
            {
                base.SetProperty<string>(ref this.text30, value, "Text30");
            }
        }

        public string Text31
        {
            get
            {
                return this.text31;
            }
            set
            {
                base.SetProperty<string>(ref this.text31, value, "Text31");
            }
        }

        public string Text32
        {
            get
            {
                return this.text32;
            }
            set
            {
                base.SetProperty<string>(ref this.text32, value, "Text32");
            }
        }        

       public string Text62
        {
            get
            {
                return this.text62;
            }
            set
            {
                base.SetProperty<string>(ref this.text62, value, "Text62");
            }
        }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        /// <summary>
        /// PhotoCommand and CameraCommand take a slot name ("ARCFront", "ARCBack" or
        /// "ARCAndPeople"), while TapCommand takes "1", "2" or "3" for the same slots in that
        /// order.
        /// </summary>
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }
        public DelegateCommand CustomerCommand { get; }

        /// <summary>
        /// Starts at today and is replaced by the server value or a scan result; oldArcExpireDate
        /// records only the server-loaded value.
        /// </summary>
        private DateTime arcExpireDate = DateTime.Today;
        DateTime oldArcExpireDate = DateTime.Today;
        /// <summary>
        /// The default birthday is twenty years before the day the instance is created.
        /// </summary>
        private DateTime birthday = DateTime.Today.AddYears(-20);
        /// <summary>
        /// All Simple and Photo flags start true; the constructor then turns the three image Photo
        /// flags off, leaving the sign flag as it is.
        /// </summary>
        private bool isARCFrontSimple = true;
        private bool isARCFrontPhoto = true;
        private bool isARCBackSimple = true;
        private bool isARCBackPhoto = true;
        private bool isARCAndPeopleSimple = true;
        private bool isARCAndPeoplePhoto = true;
        private bool isSignPhoto = true;
        /// <summary>
        /// Localized labels are fetched once, when the instance is built, so changing the language
        /// afterwards does not refresh them on this view model.
        /// </summary>
        private string text25 = Language.GetString("25");
        private string text26 = Language.GetString("26");
        private string text27 = Language.GetString("27");
        private string text28 = Language.GetString("28");
        private string text29 = Language.GetString("29");
        private string text30 = Language.GetString("30");
        private string text31 = Language.GetString("31");
        private string text32 = Language.GetString("32");
        private string text62 = Language.GetString("62");

        public UserPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Kembali";
            NextCommand = new DelegateCommand(Next);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            BackCommand = new DelegateCommand(OnBack);
            // Each slot starts by showing a bundled placeholder image, with Photo off and Simple
            // on.
            this.ARCFrontImage = ImageSource.FromFile("front_old");
            this.ARCBackImage = ImageSource.FromFile("back_old");
            this.ARCAndPeopleImage = ImageSource.FromFile("people_old");
            this.IsARCFrontPhoto = false;
            this.IsARCBackPhoto = false;
            this.IsARCAndPeoplePhoto = false;           

            // The gallery and camera icon names depend on the app language; any other language
            // value leaves Image1 and Image2 null.
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                this.Image1 = "gallery1";
                this.Image2 = "photo1";
            }
            else if (AppData.Language == (int)Models.Language.Types.VND)
            {
                this.Image1 = "gallery2";
                this.Image2 = "photo2";
            }
            else if (AppData.Language == (int)Models.Language.Types.PHP)
            {
                this.Image1 = "gallery3";
                this.Image2 = "photo3";
            }
        }
        /// <summary>
        /// Navigates to the main page by name rather than going back in the stack.
        /// </summary>
        async void OnBack()
        {
            await NavigationService.NavigateAsync("IDRMainPage");
        }

        /// <summary>
        /// When true, the next OnNavigatedTo reloads the member record from the server. Photo and
        /// Camera clear it so that a later OnNavigatedTo keeps what is on screen, and Next sets it
        /// again after a confirmed submission attempt.
        /// </summary>
        bool LoadData = true;
        /// <summary>
        /// Picks a gallery image for the slot named by type. Any other type value still opens the
        /// picker but changes nothing. Picked bytes go both to this instance and to AppData.member,
        /// so they survive leaving and re-entering the page.
        /// </summary>
        async void Photo(string type)
        {
            LoadData = false;
            Stream stream = null;
            // Creates the shared member holder on first use, so the byte copies below have
            // somewhere to go.
            if (AppData.member == null)
                AppData.member = new Member();
            // iOS uses a platform picker obtained through DependencyService, while other platforms
            // use the media plugin. A cancelled plugin pick returns null and leaves stream null.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var service = DependencyService.Get<IPicturePicker>();
                stream = await service.GetImageStreamAsync();
            }

            else
            {
                var localfile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                });

                if (localfile != null)
                {
                    stream = localfile.GetStream();
                }
            }

            // A null stream switches the slot to its cleared flag state without changing the image
            // currently shown.
            if (type == "ARCFront")
            {
                IsARCFrontPhoto = false;
                IsARCFrontSimple = true;
                if (stream != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        // Rewinds before copying; setting Position requires a seekable stream.
                        stream.Position = 0;
                        stream.CopyTo(memoryStream);
                        if (memoryStream != null)
                        {
                            // ToArray yields a new array on every pick, so OnNavigatedTo's
                            // reference comparison treats each pick as a change even if the photo
                            // is identical.
                            ARCFrontBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
                            // Stored in AppData.member so that OnNavigatedTo can restore the slot
                            // and decide whether to rescan.
                            AppData.member.ARCFrontImage = ARCFrontBytes;
                            // The stream callback opens a fresh MemoryStream over the bytes on
                            // every request, so the image can be decoded more than once.
                            ARCFrontImage = new CustomStreamImageSource
                            {
                                Key = "ARCFrontImage",
                                Stream = (token) => { return Task.FromResult((Stream)new MemoryStream(ARCFrontBytes)); }
                            };

                        }
                    }
                }
                else
                {
                    this.IsARCFrontPhoto = true;
                    this.IsARCFrontSimple = false;
                }
            }
            else if (type == "ARCBack")
            {
                // Same steps as the front slot, applied to the back image.
                this.IsARCBackPhoto = false;
                this.IsARCBackSimple = true;
                if (stream != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        stream.Position = 0;
                        stream.CopyTo(memoryStream);
                        if (memoryStream != null)
                        {
                            ARCBackBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
                            AppData.member.ARCBackImage = ARCBackBytes;
                            ARCBackImage = new CustomStreamImageSource
                            {
                                Key = "ARCBackImage",
                                Stream = (token) => { return Task.FromResult((Stream)new MemoryStream(ARCBackBytes)); }
                            };

                        }
                    }
                }
                else
                {
                    this.IsARCBackPhoto = true;
                    this.IsARCBackSimple = false;
                }
            }
            else if (type == "ARCAndPeople")
            {
                // Same steps as the front slot, applied to the ARCAndPeople image.
                this.IsARCAndPeoplePhoto = false;
                this.IsARCAndPeopleSimple = true;
                if (stream != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        stream.Position = 0;
                        stream.CopyTo(memoryStream);
                        if (memoryStream != null)
                        {
                            ARCAndPeopleBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
                            // Shared copy that OnNavigatedTo restores from after navigating away
                            // and back.
                            AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
                            ARCAndPeopleImage = new CustomStreamImageSource
                            {
                                Key = "ARCAndPeopleImage",
                                Stream = (token) => { return Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes)); }
                            };

                        }
                    }
                }
                else
                {
                    this.IsARCAndPeoplePhoto = true;
                    this.IsARCAndPeopleSimple = false;
                }
            }

        }

        /// <summary>
        /// Instead of capturing here, it stores in AppData the page name "IDRUserPage" and a slot
        /// number (1 front, 2 back, 3 ARCAndPeople), then navigates to a camera page. Navigation
        /// happens only once camera permission is granted.
        /// </summary>
        async void Camera(string type)
        {
            LoadData = false;
            AppData.CameraPreviewFinishPage = "IDRUserPage";

            // Devices without a camera get an alert and return before the loading indicator is
            // shown.
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await base.DisplayAlertAsync("1", "Camera Not Supported");
                return;
            }

            // The loading indicator is disposed when the block ends, including on the early
            // returns.
            using (var disposable = UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await base.DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }
                try
                {
                    // Check status
                    PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                    // If we don't have permission, then request permission.
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    // If we have permission, then capture a photo.
                    if (status == PermissionStatus.Granted)
                    {
                        if (type == "ARCFront")
                        {
                            AppData.ARCPhotoType = 1;
                            // iOS and other platforms use different camera page names; the slot
                            // number is set before either navigation.
                            if (Device.RuntimePlatform == Device.iOS)
                                await NavigationService.NavigateAsync("IDRCameraIOSPage");
                            else
                                await NavigationService.NavigateAsync("IDRCameraPage");
                        }
                        else if (type == "ARCBack")
                        {
                            AppData.ARCPhotoType = 2;
                            if (Device.RuntimePlatform == Device.iOS)
                                await NavigationService.NavigateAsync("IDRCameraIOSPage");
                            else
                                await NavigationService.NavigateAsync("IDRCameraPage");
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.ARCPhotoType = 3;
                            if (Device.RuntimePlatform == Device.iOS)
                                await NavigationService.NavigateAsync("IDRCameraIOSPage");
                            else
                                await NavigationService.NavigateAsync("IDRCameraPage");
                        }
                    }
                    // A permission that is not granted ends with an alert and no navigation. With
                    // permission granted and an unknown type, nothing is navigated to and no alert
                    // is shown.
                    if (status != PermissionStatus.Granted)
                    {
                        await DisplayAlertAsync("1", "請確認是否有授權");
                    }
                }
                catch (Exception exp)
                {
                    // Any exception from the permission calls or the navigation ends here, not
                    // only a permission denial.
                    await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");

                    // 打開App 設定
                    AppInfo.ShowSettingsUI();
                }
            }
        }

        /// <summary>
        /// Clears the displayed image for slot "1", "2" or "3" and flips its flags to the cleared
        /// state. The byte fields and AppData.member copies are left as they are, so Next still
        /// sees an image and OnNavigatedTo restores it on the next visit.
        /// </summary>
        void Tap(string type)
        {
            if (type == "1")
            {
                this.ARCFrontImage = null;
                this.IsARCFrontPhoto = true;
                this.IsARCFrontSimple = false;

            }

            if (type == "2")
            {
                this.ARCBackImage = null;
                this.IsARCBackPhoto = true;
                this.IsARCBackSimple = false;
            }

            if (type == "3")
            {
                this.ARCAndPeopleImage = null;
                this.IsARCAndPeoplePhoto = true;
                this.IsARCAndPeopleSimple = false;
            }
        }

        /// <summary>
        /// Runs three steps in order: restore any images kept in AppData.member, reload the member
        /// record when LoadData is true, then rescan the ARC images if needed. Any exception stops
        /// the remaining steps and is reported through ErrorNotice.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                if (AppData.member != null)
                {
                    if (AppData.member.ARCFrontImage != null)
                    {
                        // Tap nulls the image and sets the cleared flags; the next lines set the
                        // flags back and assign a new source over the restored bytes, so the slot
                        // ends in the loaded state.
                        this.ARCFrontBytes = AppData.member.ARCFrontImage;
                        this.Tap("1");
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        this.ARCFrontImage = new CustomStreamImageSource
                        {
                            Key = "ARCFrontImage",
                            Stream = (token) => { return Task.FromResult((Stream)new MemoryStream(ARCFrontBytes)); }
                        };
                    }

                    if (AppData.member.ARCBackImage != null)
                    {
                        // Same restore sequence for the back slot.
                        this.ARCBackBytes = AppData.member.ARCBackImage;
                        this.Tap("2");
                        this.IsARCBackPhoto = false;
                        this.IsARCBackSimple = true;
                        this.ARCBackImage = new CustomStreamImageSource
                        {
                            Key = "ARCBackImage",
                            Stream = (token) => { return Task.FromResult((Stream)new MemoryStream(ARCBackBytes)); }
                        };
                    }

                    if (AppData.member.ARCAndPeopleImage != null)
                    {
                        // Same restore sequence for the ARCAndPeople slot.
                        this.ARCAndPeopleBytes = AppData.member.ARCAndPeopleImage;
                        this.Tap("3");
                        this.IsARCAndPeoplePhoto = false;
                        this.IsARCAndPeopleSimple = true;
                        this.ARCAndPeopleImage = new CustomStreamImageSource
                        {
                            Key = "ARCAndPeopleImage",
                            Stream = (token) => { return Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes)); }
                        };
                    }
                }

                // Skipped after Photo or Camera so that on-screen values are not overwritten; when
                // it runs, a loading indicator covers the whole request.
                if (LoadData)
                {
                    using (UserDialogs.Instance.Loading("Loading...."))
                    {
                        DataService service = new DataService();
                        // A null result or a code other than "0000" shows a failure alert and
                        // leaves the fields as they were.
                        Result r = await service.LoadMemberAsync(AppData.MemberID, AppData.LoginToken);
                        if (r != null)
                        {
                            if (r.code == "0000")
                            {
                                // Only a JObject payload is read, and any other data shape is
                                // ignored. Missing keys become null through ?. rather than
                                // throwing.
                                if (r.data is JObject jObject)
                                {
                                    ARC = jObject["ARC"]?.ToString();
                                    Name = jObject["MemberName"]?.ToString();
                                    Phone = jObject["Phone"]?.ToString();
                                    Passport = jObject["Passport"]?.ToString();
                                    Status = this.GetStatusString(jObject["Status"]?.ToString());
                                    Point = jObject["Point"]?.ToString();
                                    try
                                    {
                                        // A value ConvertHelper cannot turn into a date, or any
                                        // exception from it, leaves ArcExpireDate unchanged.
                                        // Otherwise the same value is also kept in
                                        // oldArcExpireDate.
                                        if (ConvertHelper.ConvertDateTime(jObject["ARC_Exprie"]?.ToString()) != null)
                                        {
                                            ArcExpireDate = ConvertHelper.ConvertDateTime(jObject["ARC_Exprie"]?.ToString()).Value;
                                            oldArcExpireDate = ArcExpireDate;
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("Gagal", r.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Gagal", "System Error");
                        }
                    }
                }

                // Once an update has succeeded in this view model instance, no further scans run.
                // Otherwise a scan runs only when both front and back images are present and one
                // of them has changed since the last scan; the hand-held photo is not required
                // for scanning.
                if (!isSender)
                {
                    if (AppData.member != null && AppData.member.ARCBackImage != null && AppData.member.ARCFrontImage != null
                        && (AppData.member.ARCFrontImage != scannedFrontBytes || AppData.member.ARCBackImage != scannedBackBytes))
                    {
                        // Array references are captured before the await, so the recorded values
                        // match what was sent even if AppData.member changes during the scan.
                        // ScanARC returns normally on a failed result code, so those images are
                        // not rescanned; only an exception skips the recording.
                        byte[] frontToScan = AppData.member.ARCFrontImage;
                        byte[] backToScan = AppData.member.ARCBackImage;
                        await ScanARC(AppData.member);
                        scannedFrontBytes = frontToScan;
                        scannedBackBytes = backToScan;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the error through the shared notice helper, which also receives the
                // navigation service.
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                return;
            }
        }

        /// <summary>
        /// Maps the server status code to display text: "1" gives "Normal", while "2" and "3" give
        /// fixed Indonesian messages. Null, empty or any other code gives an empty string.
        /// </summary>
        string GetStatusString(string status)
        {

            if (string.IsNullOrEmpty(status))
                return "";

            if (status == "1")
                return "Normal";

            if (status == "2")
                return "Sedang di cek";

            if (status == "3")
                return "ARC menghitung mundur hingga 30 hari, harap perbarui sesegera mungkin";

            return "";
        }


        /// <summary>
        /// Front, back and ARCAndPeople bytes must all be present, checked in that order; the first
        /// missing one alerts and stops. Phone must then be at least 10 characters, e.g.
        /// "0812345678" passes while a 9-digit number is rejected. Finally the user must retype the
        /// phone exactly before the update is sent.
        /// </summary>
        async void Next()
        {
            DataService service = new DataService();
            try
            {
                if (ARCFrontBytes == null)
                {
                    await base.DisplayAlertAsync("2", "254");
                    return;
                }

                if (ARCBackBytes == null)
                {
                    await base.DisplayAlertAsync("2", "255");
                    return;
                }

                if (ARCAndPeopleBytes == null)
                {
                    await base.DisplayAlertAsync("2", "256");
                    return;
                }

                if (String.IsNullOrEmpty(Phone))
                {
                    await base.DisplayAlertAsync("Peringatan", "Silahkan masukkan nomor telepon");
                    return;
                }
                else
                {
                    if (Phone.Length < 10)
                    {
                        await base.DisplayAlertAsync("Peringatan", "Silahkan masukkan nomor telepon");
                        return;
                    }

                }

                // Built before the prompt from the bytes held by this instance, not from the
                // AppData.member copies. Name and Birthday are not sent.
                Member member = new Member
                {
                    id = AppData.MemberID,
                    ArcNo = ARC,
                    ArcExpire = ArcExpireDate,
                    Phone = Phone,
                    Passport = Passport,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                };

                // Cancel returns without sending and without resetting LoadData.
                PromptResult result = await UserDialogs.Instance.PromptAsync("Masukkan No HP  (harus sama dengan saat daftar)", "Konfirmasi No HP", "OK", "Batal", "Isi No HP anda");

                if (result.Ok)
                {
                    if (string.IsNullOrEmpty(result.Text))
                    {
                        await this.DisplayAlertAsync("No HP tidak sesuai", "Silahkan masukkan ulang No HP anda lagi");
                        return;
                    }

                    // Exact, case-sensitive comparison with no trimming, so a trailing space
                    // counts as a mismatch.
                    if (result.Text != Phone)
                    {
                        await this.DisplayAlertAsync("Peringatan", "Nomor telepon yang baru saja Anda masukkan : " + result.Text + " tidak sama dengan saat pendaftaran.Mohon cek ulang apakah No HP yang diisi sudah benar, atau pilih tombol(ubah No HP baru) di bawah untuk ganti No HP baru");
                        return;
                    }


                    using (UserDialogs.Instance.Loading("Update...."))
                    {
                        // Success is code "0000", and its data is turned into the new device token
                        // by ToString.
                        Result r1 = await service.UpdateMemberAsync(member);
                        if (r1 != null)
                        {
                            if (r1.code == "0000")
                            {
                                AppData.Phone = Phone;
                                AppData.DeviceToken = r1.data.ToString();
                                await this.DisplayAlertAsync("Peringatan", "175");
                                // isSender stops further scans for this instance. Clearing the
                                // shared images keeps OnNavigatedTo from restoring or rescanning
                                // them on a later visit.
                                isSender = true;
                                AppData.member.ARCBackImage = null;
                                AppData.member.ARCFrontImage = null;
                                AppData.member.ARCAndPeopleImage = null;
                                await NavigationService.NavigateAsync("IDRMainPage");
                            }
                            else
                            {
                                await this.DisplayAlertAsync("Peringatan", r1.message);
                            }
                        }
                        else
                        {
                            await this.DisplayAlertAsync("Gagal", "System Error");
                        }
                    }

                    // Reached after any server reply, successful or not, so the next OnNavigatedTo
                    // reloads the member record; the earlier returns for an empty or mismatched
                    // phone skip it.
                    LoadData = true;
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Gagal", ex.Message, NavigationService);
                return;
            }
        }

        /// <summary>
        /// Sends the member's images to the scan service. On code "0000" with data, it copies the
        /// expiry date (date part only) and any non-empty passport number into the form; otherwise
        /// it shows an alert. The loading indicator covers both the request and the result alert.
        /// </summary>
        async Task ScanARC(Member member)
        {
            Data3Service service = new Data3Service();
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Result r = await service.ScanARCAsync(member);
                if (r != null)
                {
                    if (r.code == "0000")
                    {
                        if (r.data != null)
                        {
                            // A payload that deserializes to null skips the update and shows no
                            // alert.
                            ARCScanInfo arcScanInfo = JsonConvert.DeserializeObject<ARCScanInfo>(r.data.ToString());
                            if (arcScanInfo != null)
                            {
                                this.ArcExpireDate = arcScanInfo.dateOfExpiry.Date;
                                if (!String.IsNullOrEmpty(arcScanInfo.passportNo))
                                {
                                    this.Passport = arcScanInfo.passportNo;
                                }

                                // Expiry years of 1901 or earlier are treated as no date and
                                // replaced with today, e.g. a default DateTime of year 1 becomes
                                // today's date.
                                if (!(arcScanInfo.dateOfExpiry.Year > 1901))
                                {
                                    this.ArcExpireDate = DateTime.Now.Date;
                                }
                                await this.DisplayAlertAsync("1", "193");
                            }
                        }
                        else
                        {
                            await this.DisplayAlertAsync("2", "System Error");
                        }
                    }
                    else
                    {
                        await this.DisplayAlertAsync(Language.GetString("2"), r.message);
                    }
                }
                else
                {
                    await this.DisplayAlertAsync("2", "System Error");
                }
            }
        }
    }
}
