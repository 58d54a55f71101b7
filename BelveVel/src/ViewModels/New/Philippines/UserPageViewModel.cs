/*
 * Drives a member profile screen that loads the member's details from the server and collects the
 * ARCFront, ARCBack and ARCAndPeople images from the gallery or a camera page. It scans the two
 * card sides for an expiry date and passport number, then submits everything as a member update.
 * Image bytes live in private properties and are mirrored into AppData.member, which outlives
 * trips to other pages, so OnNavigatedTo restores them on every return. LoadData stops the server
 * reload from overwriting edits after a photo action, the scanned byte fields prevent rescanning
 * the same images, and isSender stops scanning once Next has submitted.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using Acr.UserDialogs;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelveVel.ViewModels.New.Philippines
{
    public class UserPageViewModel : ViewModelBase
    {

        private string status;
        public string Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        private string point;
        public string Point
        {
            get => point;
            set => SetProperty(ref point, value);
        }

        private string inviteCode;
        public string InviteCode
        {
            get => inviteCode;
            set => SetProperty(ref inviteCode, value);
        }

        private string name;
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        private string password1;
        public string Password1
        {
            get => password1;
            set => SetProperty(ref password1, value);
        }

        private string password2;
        public string Password2
        {
            get => password2;
            set => SetProperty(ref password2, value);
        }

        private string passport;
        public string Passport
        {
            get => passport;
            set => SetProperty(ref passport, value);
        }

        private string phone;
        public string Phone
        {
            get => phone;
            set => SetProperty(ref phone, value);
        }

        private string arc;
        public string ARC
        {
            get => arc;
            set => SetProperty(ref arc, value);
        }

        /// <summary>
        /// Defaults to today; replaced by the server value in OnNavigatedTo and by the scan result
        /// in ScanARC, and sent as ArcExpire by Next.
        /// </summary>
        private DateTime arcExpireDate = DateTime.Today;
        public DateTime ArcExpireDate
        {
            get => arcExpireDate;
            set => SetProperty(ref arcExpireDate, value);
        }

        private DateTime oldArcExpireDate = DateTime.Today;

        /// <summary>
        /// Starts at the date twenty years before today.
        /// </summary>
        private DateTime birthday = DateTime.Today.AddYears(-20);
        public DateTime Birthday
        {
            get => birthday;
            set => SetProperty(ref birthday, value);
        }


        /// <summary>
        /// Each image has a Simple/Photo flag pair that the code keeps opposite: Simple true and
        /// Photo false while an image is shown, the reverse once it is cleared or a pick is
        /// cancelled. Both start true here; the constructor then sets the Photo flags false.
        /// </summary>
        private bool isARCFrontSimple = true;

        public bool IsARCFrontSimple
        {
            get => isARCFrontSimple;
            set => SetProperty(ref isARCFrontSimple, value);
        }
        private bool isARCFrontPhoto = true;

        public bool IsARCFrontPhoto
        {
            get => isARCFrontPhoto;
            set => SetProperty(ref isARCFrontPhoto, value);
        }
        private bool isARCBackSimple = true;

        public bool IsARCBackSimple
        {
            get => isARCBackSimple;
            set => SetProperty(ref isARCBackSimple, value);
        }
        private bool isARCBackPhoto = true;

        public bool IsARCBackPhoto
        {
            get => isARCBackPhoto;
            set => SetProperty(ref isARCBackPhoto, value);
        }
        private bool isARCAndPeopleSimple = true;

        public bool IsARCAndPeopleSimple
        {
            get => isARCAndPeopleSimple;
            set => SetProperty(ref isARCAndPeopleSimple, value);
        }
        private bool isARCAndPeoplePhoto = true;

        public bool IsARCAndPeoplePhoto
        {
            get => isARCAndPeoplePhoto;
            set => SetProperty(ref isARCAndPeoplePhoto, value);
        }

        private bool isSignPhoto = true;

        public bool IsSignPhoto
        {
            get => isSignPhoto;
            set => SetProperty(ref isSignPhoto, value);
        }

        /// <summary>
        /// Raw bytes of the picked or restored image; Next refuses to submit while any of the three
        /// is null, and the matching image source reads this property each time it loads.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        private ImageSource arcFrontImage;
        public ImageSource ARCFrontImage
        {
            get => arcFrontImage;
            set => SetProperty(ref arcFrontImage, value);
        }
        private byte[] ARCBackBytes { get; set; }
        private ImageSource arcBackImage;
        public ImageSource ARCBackImage
        {
            get => arcBackImage;
            set => SetProperty(ref arcBackImage, value);
        }
        private byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;
        public ImageSource ARCAndPeopleImage
        {
            get => arcAndPeopleImage;
            set => SetProperty(ref arcAndPeopleImage, value);
        }


        private ImageSource signImage;
        public ImageSource SignImage
        {
            get => signImage;
            set => SetProperty(ref signImage, value);
        }
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        private string image1;
        public string Image1
        {
            get => image1;
            set => SetProperty(ref image1, value);
        }
        private string image2;
        public string Image2
        {
            get => image2;
            set => SetProperty(ref image2, value);
        }


        /// <summary>
        /// Each text is looked up by key once when the view model is created and only changes if
        /// its setter is called.
        /// </summary>
        private string text25 = Language.GetString("25");
        public string Text25
        {
            get => text25;
            set => SetProperty(ref text25, value);
        }
        private string text26 = Language.GetString("26");
        public string Text26
        {
            get => text26;
            set => SetProperty(ref text26, value);
        }
        private string text27 = Language.GetString("27");
        public string Text27
        {
            get => text27;
            set => SetProperty(ref text27, value);
        }

        private string text28 = Language.GetString("28");
        public string Text28
        {
            get => text28;
            set => SetProperty(ref text28, value);
        }
        private string text29 = Language.GetString("29");
        public string Text29
        {
            get => text29;
            set => SetProperty(ref text29, value);
        }
        private string text30 = Language.GetString("30");
        public string Text30
        {
            get => text30;
            set => SetProperty(ref text30, value);
        }

        private string text31 = Language.GetString("31");
        public string Text31
        {
            get => text31;
            set => SetProperty(ref text31, value);
        }
        private string text32 = Language.GetString("32");
        public string Text32
        {
            get => text32;
            set => SetProperty(ref text32, value);
        }


        private string text62 = Language.GetString("62");
        public string Text62
        {
            get => text62;
            set => SetProperty(ref text62, value);
        }
        public DelegateCommand NextCommand { get; }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand<string> PhotoCommand { get; }

        public DelegateCommand<string> CameraCommand { get; }

        public DelegateCommand<string> TapCommand { get; set; }
        public DelegateCommand CustomerCommand { get; }
        /// <summary>
        /// True means the next OnNavigatedTo reloads member details from the server. Photo and
        /// Camera set it false so returning keeps the user's edits; Next sets it back to true after
        /// any server reply.
        /// </summary>
        private bool LoadData = true;
        public UserPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Back";
            NextCommand = new DelegateCommand(Next);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            BackCommand = new DelegateCommand(OnBack);
            TapCommand = new DelegateCommand<string>(Tap);
            // Placeholder images are loaded and the Photo flags cleared, so every slot starts in
            // the image-shown state.
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            ARCAndPeopleImage = ImageSource.FromFile("people_old");
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;
            // Chooses the gallery and camera image names by language; for any other language
            // Image1 and Image2 stay null.
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                Image1 = "gallery1";
                Image2 = "photo1";
            }
            else if (AppData.Language == (int)Models.Language.Types.VND)
            {
                Image1 = "gallery2";
                Image2 = "photo2";
            }
            else if (AppData.Language == (int)Models.Language.Types.PHP)
            {
                Image1 = "gallery3";
                Image2 = "photo3";
            }
        }


        async void OnBack()
        {
            await NavigationService.NavigateAsync("PHPMainPage");
        }
        
        private async void ChangeAsync()
        {
            await NavigationService.NavigateAsync("ChangePhonePage");
        }

        /// <summary>
        /// Picks an image from the gallery, copies it into a byte array, stores it both in the
        /// matching property and in AppData.member, and shows it through a stream image source.
        /// type must be "ARCFront", "ARCBack" or "ARCAndPeople"; any other value does nothing after
        /// the pick.
        /// </summary>
        private async void Photo(string type)
        {
            LoadData = false;
            Stream stream = null;
            // Created here because the bytes are written into AppData.member below and
            // OnNavigatedTo reads them from there.
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }
            // iOS uses the picker resolved through DependencyService, other platforms CrossMedia;
            // a null stream from either branch is handled below as a cancelled pick.
            if (Device.RuntimePlatform == Device.iOS)
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                var mediaFile = await CrossMedia.Current.PickPhotoAsync();
                if (mediaFile != null)
                {
                    stream = mediaFile.GetStream();
                }
            }
            switch (type)
            {
                case "ARCFront":
                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    if (stream != null)
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        // Rewinds the picked stream before copying, which requires a seekable
                        // stream.
                        stream.Position = 0;
                        stream.CopyTo(memoryStream);
                        if (memoryStream != null)
                        {
                            ARCFrontBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
                            AppData.member.ARCFrontImage = ARCFrontBytes;
                            // The lambda reads ARCFrontBytes when the image loads, not when the
                            // source is created, and wraps it in a new MemoryStream each time, so
                            // every load starts at position 0.
                            ARCFrontImage = new CustomStreamImageSource
                            {
                                Key = "ARCFrontImage",
                                Stream =
                                    (token) =>
                                        Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes))
                            };
                        }
                    }
                    else
                    {
                        // A null stream flips the flags to the cleared state but keeps any earlier
                        // bytes and image source.
                        IsARCFrontPhoto = true;
                        IsARCFrontSimple = false;
                    }

                    break;
                case "ARCBack":
                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    if (stream != null)
                    {
                        MemoryStream memoryStream = new MemoryStream();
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
                                Stream =
                                    (token) =>
                                        Task.FromResult<Stream>(new MemoryStream(ARCBackBytes))
                            };
                        }
                    }
                    else
                    {
                        IsARCBackPhoto = true;
                        IsARCBackSimple = false;
                    }

                    break;
                case "ARCAndPeople":
                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    if (stream != null)
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        stream.Position = 0;
                        stream.CopyTo(memoryStream);
                        if (memoryStream != null)
                        {
                            ARCAndPeopleBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
                            AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
                            ARCAndPeopleImage = new CustomStreamImageSource
                            {
                                Key = "ARCAndPeopleImage",
                                Stream =
                                    (token) =>
                                        Task.FromResult<Stream>(new MemoryStream(ARCAndPeopleBytes))
                            };
                        }
                    }
                    else
                    {
                        IsARCAndPeoplePhoto = true;
                        IsARCAndPeopleSimple = false;
                    }

                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Checks camera availability and permission, then records which image is wanted in
        /// AppData.ARCPhotoType (1 ARCFront, 2 ARCBack, 3 ARCAndPeople). It stores PHPUserPage in
        /// AppData.CameraPreviewFinishPage and opens the iOS or general camera page. OnNavigatedTo
        /// picks up whatever images AppData.member holds when this page is shown again.
        /// </summary>
        private async void Camera(string type)
        {
            LoadData = false;
            AppData.CameraPreviewFinishPage = "PHPUserPage";
            // The indicator stays up through the permission prompts and the navigation and closes
            // when the block ends, including on the early return.
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }
                try
                {
                    // Permission is requested only when it is not already granted, and the result
                    // is checked again, so a denial shows an alert instead of navigating.
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }
                    if (status == PermissionStatus.Granted)
                    {
                        switch (type)
                        {
                            case "ARCFront":
                                AppData.ARCPhotoType = 1;
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    await NavigationService.NavigateAsync("PHPCameraIOSPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("PHPCameraPage");
                                }
                                break;
                            case "ARCBack":
                                AppData.ARCPhotoType = 2;
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    await NavigationService.NavigateAsync("PHPCameraIOSPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("PHPCameraPage");
                                }
                                break;
                            case "ARCAndPeople":
                                AppData.ARCPhotoType = 3;
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    await NavigationService.NavigateAsync("PHPCameraIOSPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("PHPCameraPage");
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else 
                    {
                        await DisplayAlertAsync("1", "請確認是否有授權");
                    }
                }
                catch (Exception)
                {
                    await DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");
                    AppInfo.ShowSettingsUI();
                }
            }
        }
        /// <summary>
        /// Clears the image for "1" (ARCFront), "2" (ARCBack) or "3" (ARCAndPeople) and flips its
        /// flags to the cleared state; the bytes in the property and in AppData.member stay as they
        /// are, so Next can still submit them.
        /// </summary>
        private void Tap(string type)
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
        /// Becomes true after a successful submit and blocks further scans for the life of this
        /// view model.
        /// </summary>
        private bool isSender = false;
        /// <summary>
        /// The arrays last sent to ScanARC; byte[] comparison is by reference, so only a newly
        /// assigned array triggers another scan, even if its contents are equal.
        /// </summary>
        private byte[] scannedFrontBytes;
        private byte[] scannedBackBytes;

        /// <summary>
        /// Runs on every arrival: restores images from AppData.member, reloads member details when
        /// LoadData is set, then scans the card sides if needed. Any exception, including one
        /// thrown by ScanARC, ends in the error notice below.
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
                        ARCFrontBytes = AppData.member.ARCFrontImage;
                        // Tap first clears the image and its flags, then the next lines restore
                        // the flags and assign a fresh source over the restored bytes.
                        Tap("1");
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        ARCFrontImage = new CustomStreamImageSource
                        {
                            Key = "ARCFrontImage",
                            Stream =
                                (token) =>
                                    Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes))
                        };
                    }
                    if (AppData.member.ARCBackImage != null)
                    {
                        ARCBackBytes = AppData.member.ARCBackImage;
                        Tap("2");
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackImage = new CustomStreamImageSource
                        {
                            Key = "ARCBackImage",
                            Stream =
                                (token) =>
                                    Task.FromResult<Stream>(new MemoryStream(ARCBackBytes))
                        };
                    }
                    if (AppData.member.ARCAndPeopleImage != null)
                    {
                        ARCAndPeopleBytes = AppData.member.ARCAndPeopleImage;
                        Tap("3");
                        IsARCAndPeoplePhoto = false;
                        IsARCAndPeopleSimple = true;
                        ARCAndPeopleImage = new CustomStreamImageSource
                        {
                            Key = "ARCAndPeopleImage",
                            Stream =
                                (token) =>
                                    Task.FromResult<Stream>(new MemoryStream(ARCAndPeopleBytes))
                        };
                    }
                }
                // Skipped after Photo or Camera, so fields edited before picking an image are not
                // replaced by server values.
                if (LoadData)
                {
                    using (UserDialogs.Instance.Loading("Loading...."))
                    {
                        Data6Service dataService = new Data6Service();
                        Result res = await dataService.LoadMemberAsync();
                        if (res != null)
                        {
                            if (res.code == "0000")
                            {
                                if (res.data is JObject data)
                                {
                                    // Fields change only when data is a JObject; a missing key
                                    // yields null through the null-conditional calls.
                                    ARC = data["ARC"]?.ToString();
                                    Name = data["MemberName"]?.ToString();
                                    Phone = data["Phone"]?.ToString();
                                    Passport = data["Passport"]?.ToString();
                                    Status = GetStatusString(data["Status"]?.ToString());
                                    Point = data["Point"]?.ToString();
                                    // If the date cannot be converted or gives no value, the empty
                                    // catch leaves ArcExpireDate unchanged, which is today on a
                                    // first load.
                                    try
                                    {
                                        ArcExpireDate = ConvertHelper.ConvertDateTime(data["ARC_Exprie"]?.ToString()).Value;
                                    }
                                    catch
                                    { }
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("Warning", res.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Warning", "System Error");
                        }
                    }
                }
                // Scans only when both card sides are present, the form has not been submitted
                // yet and a side has changed since the last scan.
                if (!isSender && AppData.member != null && AppData.member.ARCBackImage != null && AppData.member.ARCFrontImage != null
                    && (AppData.member.ARCFrontImage != scannedFrontBytes || AppData.member.ARCBackImage != scannedBackBytes))
                {
                    // Captured before the await so the recorded arrays are exactly the ones
                    // scanned; if ScanARC throws, they are not recorded and the next arrival
                    // retries the scan.
                    byte[] frontToScan = AppData.member.ARCFrontImage;
                    byte[] backToScan = AppData.member.ARCBackImage;
                    await ScanARC(AppData.member);
                    scannedFrontBytes = frontToScan;
                    scannedBackBytes = backToScan;
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Maps "1", "2" and "3" to display text; null, empty or any other value gives an empty
        /// string.
        /// </summary>
        private string GetStatusString(string status)
        {
            if (string.IsNullOrEmpty(status)) return "";
            if (status == "1") {
                return "Normal";
            }
            else if (status == "2")
            {
                return "Activated";
            }
            else if (status == "3")
            {
                return "ARC倒數30天，請盡快更新";
            }
            return "";
        }

        /// <summary>
        /// Requires all three images, builds the Member from the current fields, then asks the user
        /// to retype the phone number and submits only on an exact match with Phone. For example,
        /// "09123456789" retyped as "0912 345 6789" is rejected without contacting the server.
        /// </summary>
        private async void Next()
        {
            DataService dataService = new DataService();
            try
            {
                if (ARCFrontBytes == null)
                {
                    await DisplayAlertAsync("2", "254");
                    return;
                }
                if (ARCBackBytes == null)
                {
                    await DisplayAlertAsync("2", "255");
                    return;
                }
                if (ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "256");
                    return;
                }
                // Built before the prompt, so it holds the field values as they were when the
                // command ran.
                Member member = new Member
                {
                    id = AppData.MemberID,
                    ArcNo = ARC,
                    ArcExpire = ArcExpireDate,
                    Phone = Phone,
                    Passport = passport,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                };
                var result = await UserDialogs.Instance.PromptAsync("Please Input Phone number", "Input Phone number", "OK", "Cancel", "Phone number");
                // Cancelling the prompt returns without a message and leaves LoadData unchanged.
                if (result.Ok)
                {
                    if (string.IsNullOrEmpty(result.Text))
                    {
                        await DisplayAlertAsync("Error", "Please Input Phone Number");
                        return;
                    }
                    if (result.Text != Phone)
                    {
                        await DisplayAlertAsync("Error", "The phone number you just entered: " + Phone + " is not the same one for the first registration.Please confirm whether the phone number is correct, or press below button“change new phone number” to replace it.");
                        return;
                    }
                    using (UserDialogs.Instance.Loading("Update...."))
                    {
                        Result res = await dataService.UpdateMemberAsync(member);
                        if (res != null)
                        {
                            if (res.code == "0000")
                            {
                                // On success the returned data becomes AppData.DeviceToken,
                                // isSender blocks further scans, and the cached images in
                                // AppData.member are cleared so a later visit starts without them.
                                AppData.Phone = Phone;
                                AppData.DeviceToken = res.data.ToString();
                                await DisplayAlertAsync("Warning", "175");
                                isSender = true;
                                AppData.member.ARCBackImage = null;
                                AppData.member.ARCFrontImage = null;
                                AppData.member.ARCAndPeopleImage = null;
                                await NavigationService.NavigateAsync("PHPMainPage");
                            }
                            else
                            {
                                await DisplayAlertAsync("Warning", res.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Warning", "System Error");
                        }
                        // Reached after any server reply, success or not, so the next arrival
                        // reloads member details.
                        LoadData = true;
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Failed", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Sends the member with both card images to the scan service and applies the result: the
        /// expiry date whenever a scan result is returned, the passport number only when non-empty.
        /// It has no try block, so failures surface in the catch of OnNavigatedTo.
        /// </summary>
        private async Task ScanARC(Member member)
        {
            Data3Service dataService = new Data3Service();
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Result res = await dataService.ScanARCAsync(member);
                if (res != null)
                {
                    if (res.code == "0000")
                    {
                        if (res.data != null)
                        {
                            ARCScanInfo scanInfo = JsonConvert.DeserializeObject<ARCScanInfo>(res.data.ToString());
                            if (scanInfo != null)
                            {
                                // Assigned from the scan first; the year check below may replace
                                // it.
                                ArcExpireDate = scanInfo.dateOfExpiry.Date;
                                if (!string.IsNullOrEmpty(scanInfo.passportNo))
                                {
                                    Passport = scanInfo.passportNo;
                                }
                                // A year of 1901 or earlier is treated as no date; for example, a
                                // default DateTime (year 1) becomes today's date instead.
                                if (scanInfo.dateOfExpiry.Year <= 1901)
                                {
                                    ArcExpireDate = DateTime.Now.Date;
                                }
                                await DisplayAlertAsync("1", "193");
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("2", "System Error");
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", res.message);
                    }
                }
                else
                {
                    await DisplayAlertAsync("2", "System Error");
                }
            }
        }
    }
}
