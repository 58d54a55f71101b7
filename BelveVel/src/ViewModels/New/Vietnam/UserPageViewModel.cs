/*
 * Backs a member profile page where the user reviews loaded member details and supplies three
 * residence-card images (front, back, and card held with the person), then submits them with phone
 * and expiry date. Images come from the gallery in Photo or from a separate camera page opened by
 * Camera. Either way the bytes are kept on the shared AppData.member, which OnNavigatedTo reads
 * back each time the page appears. OnNavigatedTo also reloads member data and sends new front/back
 * pairs to a scan service that fills in expiry and passport. Next validates everything, confirms
 * the phone and posts the update. A small second view model shows AppData.ViewURL in a web page.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Globalization;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class UserPageViewModel : ViewModelBase
    {
        #region field
        private string status;
        private string point;
        private string inviteCode;
        private string name;
        private string password1;
        private string password2;
        private string passport;
        private string phone;
        private string new_phone;
        private Boolean updatePhone;
        private string arc;
        /// <summary>
        /// Field initializers run before the constructor body switches the culture to en-US, so
        /// this first value is formatted with whatever culture the thread had at that moment.
        /// </summary>
        private string arcExpireDate = System.DateTime.Today.ToShortDateString();
        private string oldArcExpireDate = System.DateTime.Today.ToShortDateString();
        /// <summary>
        /// Defaults to twenty years before today's date.
        /// </summary>
        private DateTime birthday = System.DateTime.Today.AddYears(-20);
        /// <summary>
        /// Each image slot has a Simple/Photo flag pair. Photo is false and Simple true while an
        /// image or sample is shown, and Photo is true with Simple false once the slot has been
        /// cleared or a pick was cancelled.
        /// </summary>
        private Boolean isARCFrontSimple = true;
        private Boolean isARCFrontPhoto = true;
        private Boolean isARCBackSimple = true;
        private Boolean isARCBackPhoto = true;
        private Boolean isARCAndPeopleSimple = true;
        private Boolean isARCAndPeoplePhoto = true;
        private Boolean isSignPhoto = true;
        private ImageSource arcFrontImage;
        private ImageSource arcBackImage;
        private ImageSource arcAndPeopleImage;
        private ImageSource signImage;
        private string image1;
        private string image2;

        /// <summary>
        /// Localized texts are looked up once per instance by their numeric keys; a later language
        /// change is not reflected unless these properties are set again.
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
        /// <summary>
        /// Phone as last loaded from the server in OnNavigatedTo.
        /// </summary>
        private string oldphone = "";
        /// <summary>
        /// Gates the server reload in OnNavigatedTo. Photo and Camera clear it so that coming back
        /// from the picker or camera page does not overwrite unsaved edits with server data. Next
        /// sets it back to true once an update request has returned.
        /// </summary>
        private bool LoadData = true;
        /// <summary>
        /// Set only after a successful update, so that any later OnNavigatedTo skips the
        /// residence-card scan.
        /// </summary>
        private bool isSender;
        /// <summary>
        /// The front and back arrays last sent to ScanARC. They are compared by reference (byte[]
        /// != is reference equality), so a newly picked image, which is a new array, triggers a
        /// rescan and the same array does not.
        /// </summary>
        private byte[] scannedFrontBytes;
        private byte[] scannedBackBytes;
        #endregion
        #region Property
        public string Status
        {
            set => SetProperty(ref status, value);
            get => status;
        }

        public string Point
        {
            set => SetProperty(ref point, value);
            get => point;
        }

        public string InviteCode
        {
            set => SetProperty(ref inviteCode, value);
            get => inviteCode;
        }
        public string Name
        {
            set => SetProperty(ref name, value);
            get => name;
        }
        public string Password1
        {
            set => SetProperty(ref password1, value);
            get => password1;
        }
        public string Password2
        {
            set => SetProperty(ref password2, value);
            get => password2;
        }
        public string Passport
        {
            set => SetProperty(ref passport, value);
            get => passport;
        }

        public string Phone
        {
            set => SetProperty(ref phone, value);
            get => phone;
        }
        public string NewPhone
        {
            set => SetProperty(ref new_phone, value);
            get => new_phone;
        }
        public Boolean UpdatePhone
        {
            set => SetProperty(ref updatePhone, value);
            get => updatePhone;
        }
        public string ARC
        {
            set => SetProperty(ref arc, value);
            get => arc;
        }
        public string ArcExpireDate
        {
            set => SetProperty(ref arcExpireDate, value);
            get => arcExpireDate;
        }

        public DateTime Birthday
        {
            set => SetProperty(ref birthday, value);
            get => birthday;
        }
        public Boolean IsARCFrontSimple
        {
            set => SetProperty(ref isARCFrontSimple, value);
            get => isARCFrontSimple;
        }
        public Boolean IsARCFrontPhoto
        {
            set => SetProperty(ref isARCFrontPhoto, value);
            get => isARCFrontPhoto;
        }
        public Boolean IsARCBackSimple
        {
            set => SetProperty(ref isARCBackSimple, value);
            get => isARCBackSimple;
        }
        public Boolean IsARCBackPhoto
        {
            set => SetProperty(ref isARCBackPhoto, value);
            get => isARCBackPhoto;
        }
        public Boolean IsARCAndPeopleSimple
        {
            set => SetProperty(ref isARCAndPeopleSimple, value);
            get => isARCAndPeopleSimple;
        }
        public Boolean IsARCAndPeoplePhoto
        {
            set => SetProperty(ref isARCAndPeoplePhoto, value);
            get => isARCAndPeoplePhoto;
        }
        public Boolean IsSignPhoto
        {
            set => SetProperty(ref isSignPhoto, value);
            get => isSignPhoto;
        }
        /// <summary>
        /// Raw front image bytes, used for display and for upload. Next refuses to submit while
        /// this is null; the back and card-with-person byte properties follow the same rule.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        public ImageSource ARCFrontImage
        {
            set => SetProperty(ref arcFrontImage, value);
            get => arcFrontImage;
        }
        private byte[] ARCBackBytes { get; set; }
        public ImageSource ARCBackImage
        {
            set => SetProperty(ref arcBackImage, value);
            get => arcBackImage;
        }
        private byte[] ARCAndPeopleBytes { get; set; }
        public ImageSource ARCAndPeopleImage
        {
            set => SetProperty(ref arcAndPeopleImage, value);
            get => arcAndPeopleImage;
        }
        public ImageSource SignImage
        {
            set => SetProperty(ref signImage, value);
            get => signImage;
        }
        public Func<Task<byte[]>> SignatureFromStream { set; get; }
        public byte[] Signature { get; set; }
        public string Image1
        {
            set => SetProperty(ref image1, value);
            get => image1;
        }
        public string Image2
        {
            set => SetProperty(ref image2, value);
            get => image2;
        }
        public string Text25
        {
            set => SetProperty(ref text25, value);
            get => text25;
        }
        public string Text26
        {
            set => SetProperty(ref text26, value);
            get => text26;
        }
        public string Text27
        {
            set => SetProperty(ref text27, value);
            get => text27;
        }
        public string Text28
        {
            set => SetProperty(ref text28, value);
            get => text28;
        }
        public string Text29
        {
            set => SetProperty(ref text29, value);
            get => text29;
        }
        public string Text30
        {
            set => SetProperty(ref text30, value);
            get => text30;
        }
        public string Text31
        {
            set => SetProperty(ref text31, value);
            get => text31;
        }
        public string Text32
        {
            set => SetProperty(ref text32, value);
            get => text32;
        }
        public string Text62
        {
            set => SetProperty(ref text62, value);
            get => text62;
        }
        #endregion
        #region Command
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        /// <summary>
        /// PhotoCommand and CameraCommand take the slot name "ARCFront", "ARCBack" or
        /// "ARCAndPeople". TapCommand takes "1", "2" or "3" for the same slots.
        /// </summary>
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { set; get; }
        public DelegateCommand CustomerCommand { get; }
        public DelegateCommand ChangeCommand { set; get; }
        #endregion
        public UserPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
                : base(navigationService, dialogService)
        {
            // Sets the culture for the current thread to en-US, so later date formatting and the
            // first parse attempt in Next use month-first US formats.
            CultureInfo.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            NextCommand = new DelegateCommand(Next);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            BackCommand = new DelegateCommand(OnBack);
            ChangeCommand = new DelegateCommand(ChangeAsync);
            // Starts each slot with a bundled sample image and its Photo flag false, so the
            // samples show until the user supplies real images.
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            ARCAndPeopleImage = ImageSource.FromFile("people_old");
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;
            // Picks the gallery and camera icon names by app language. If the language is none of
            // these three, Image1 and Image2 stay null.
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
        private async void OnBack()
        {
             // Navigates forward to the main page by name instead of popping the stack.
             await NavigationService.NavigateAsync("VNDMainPage");
        }
        private async void ChangeAsync()
        {
            await NavigationService.NavigateAsync("ChangePhonePage");

        }
        /// <summary>
        /// Loads one image from the gallery into the slot named by type, and mirrors it onto
        /// AppData.member so it survives leaving the page.
        /// </summary>
        private async void Photo(string type)
        {
            // Stops the next OnNavigatedTo from reloading server data over what the user is
            // editing.
            LoadData = false;
            Stream fs = null;
            // Makes sure a member object exists to hold the picked bytes.
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }
            // iOS uses a platform IPicturePicker from DependencyService, and other platforms use
            // the Plugin.Media picker. In both cases fs stays null when nothing is picked.
            if (Device.RuntimePlatform == "iOS")
            {
                fs = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions());
                if (file != null)
                {
                    fs = file.GetStream();
                }
            }
            if (type == "ARCFront")
            {
                // First assumes an image will be shown. If no stream came back, the else branch
                // switches the slot to its empty state instead.
                IsARCFrontPhoto = false;
                IsARCFrontSimple = true;
                if (fs != null)
                {
                    MemoryStream ms = new MemoryStream();
                    // Rewinding requires the picked stream to be seekable.
                    fs.Position = 0;
                    fs.CopyTo(ms);
                    if (ms != null)
                    {
                        ARCFrontBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        // Front and back are also stored on the shared member so they survive
                        // navigation and can be sent to the scan.
                        AppData.member.ARCFrontImage = ARCFrontBytes;
                        // The lambda reads ARCFrontBytes when the image loads, not when it is
                        // created, and returns a fresh MemoryStream each time, so the image can be
                        // loaded more than once.
                        ARCFrontImage = new CustomStreamImageSource()
                        {
                            Key = "ARCFrontImage",
                            Stream = token => Task.FromResult(new MemoryStream(ARCFrontBytes) as Stream)
                        };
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
                if (fs != null)
                {
                    MemoryStream ms = new MemoryStream();
                    fs.Position = 0;
                    fs.CopyTo(ms);
                    if (ms != null)
                    {
                        ARCBackBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        // Stored on the shared member, as the front is, so OnNavigatedTo can
                        // restore it and the scan can send it.
                        AppData.member.ARCBackImage = ARCBackBytes;
                        ARCBackImage = new CustomStreamImageSource()
                        {
                            Key = "ARCBackImage",
                            Stream = token => Task.FromResult(new MemoryStream(ARCBackBytes) as Stream)
                        };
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
                if (fs != null)
                {
                    MemoryStream ms = new MemoryStream();
                    fs.Position = 0;
                    fs.CopyTo(ms);
                    if (ms != null)
                    {
                        ARCAndPeopleBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        // Kept on the shared member for restoring only; the scan check in
                        // OnNavigatedTo looks at front and back alone.
                        AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
                        ARCAndPeopleImage = new CustomStreamImageSource()
                        {
                            Key = "ARCAndPeopleImage",
                            Stream = token => Task.FromResult(new MemoryStream(ARCAndPeopleBytes) as Stream)
                        };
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
        /// Does not take the photo itself. It records the return page and the slot (1 front, 2
        /// back, 3 card with person) in AppData, then opens the platform camera page. OnNavigatedTo
        /// later picks up whatever bytes are on AppData.member when this page shows again.
        /// </summary>
        private async void Camera(string type)
        {
            LoadData = false;
            AppData.CameraPreviewFinishPage = "VNDUserPage";
            // The loading dialog stays up through the permission prompts and the navigation, and
            // is dismissed when the using block ends.
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }
                try
                {
                    // Requests the camera permission only if it is not already granted. The second
                    // check then catches a denial of that request.
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }
                    if (status != PermissionStatus.Granted)
                    {
                        await DisplayAlertAsync("1", "請確認是否有授權");
                        return;
                    }
                    if (type == "ARCFront")
                    {
                        AppData.ARCPhotoType = 1;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            await NavigationService.NavigateAsync("VNDCameraIOSPage");
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("VNDCameraPage");
                        }
                        
                        return;
                    }
                    else if (type == "ARCBack")
                    {
                        AppData.ARCPhotoType = 2;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            await NavigationService.NavigateAsync("VNDCameraIOSPage");
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("VNDCameraPage");
                        }
                        
                        return;
                    }
                    else if (type == "ARCAndPeople")
                    {
                        AppData.ARCPhotoType = 3;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            await NavigationService.NavigateAsync("VNDCameraIOSPage");
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("VNDCameraPage");
                        }
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the permission checks or navigation shows a message and
                    // opens the app's settings screen.
                    await DisplayAlertAsync("1", "Xin vui lòng ủy quyền cho Alreren Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                    AppInfo.ShowSettingsUI();
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the displayed image for slot "1", "2" or "3" and switches it to its empty state.
        /// The byte properties and AppData.member are left unchanged, and any other value does
        /// nothing.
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
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                // Restores each slot from the shared member. Tap clears the previous source and
                // flags, and the lines after it put back the loaded state with a new source over
                // the stored bytes.
                if (AppData.member != null)
                {
                    if (AppData.member.ARCFrontImage != null)
                    {
                        ARCFrontBytes = AppData.member.ARCFrontImage;
                        Tap("1");
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        ARCFrontImage = new CustomStreamImageSource()
                        {
                            Key = "ARCFrontImage",
                            Stream = token => Task.FromResult(new MemoryStream(ARCFrontBytes) as Stream)
                        };
                    }
                    if (AppData.member.ARCBackImage != null)
                    {
                        ARCBackBytes = AppData.member.ARCBackImage;
                        Tap("2");
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackImage = new CustomStreamImageSource()
                        {
                            Key = "ARCBackImage",
                            Stream = token => Task.FromResult(new MemoryStream(ARCBackBytes) as Stream)
                        };

                    }
                    if (AppData.member.ARCAndPeopleImage != null)
                    {
                        ARCAndPeopleBytes = AppData.member.ARCAndPeopleImage;
                        Tap("3");
                        IsARCAndPeoplePhoto = false;
                        IsARCAndPeopleSimple = true;
                        ARCAndPeopleImage = new CustomStreamImageSource()
                        {
                            Key = "ARCAndPeopleImage",
                            Stream = token => Task.FromResult(new MemoryStream(ARCAndPeopleBytes) as Stream)
                        };
                    }
                }
                // Reloads member details from the server only when no photo action ran since the
                // last submit.
                if (LoadData)
                {
                    using (UserDialogs.Instance.Loading("Loading...."))
                    {
                        DataService service = new DataService();
                        Result resultData = await service.LoadMemberAsync(AppData.MemberID, AppData.LoginToken);
                        if (resultData != null)
                        {
                            if (resultData.code == "0000")
                            {
                                // Fields are read by key, so a missing key leaves the matching
                                // property null.
                                JObject obj = resultData.data as JObject;
                                if (obj != null)
                                {
                                    ARC = obj["ARC"]?.ToString();
                                    Name = obj["MemberName"]?.ToString();
                                    Passport = obj["Passport"]?.ToString();
                                    Phone = obj["Phone"]?.ToString();
                                    // Status arrives as a code and is shown as text through
                                    // GetStatusString.
                                    Status = GetStatusString(obj["Status"]?.ToString());
                                    Point = obj["Point"]?.ToString();
                                    oldphone = obj["Phone"]?.ToString();
                                    try
                                    {
                                        // The expiry is taken as the server's string and later
                                        // parsed in Next. Any exception here is swallowed, so the
                                        // other loaded fields are kept.
                                        ArcExpireDate = obj["ARC_Exprie"]?.ToString();
                                        oldArcExpireDate = ArcExpireDate;
                                    }
                                    catch { }
                                }
                                
                            }
                            else
                            {
                                await DisplayAlertAsync("Thất bại", resultData.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", "System Error");
                        }
                    }
                }
                if (!isSender)
                {
                    // Scans only when both front and back exist and at least one of them is a
                    // different array from the last scan. For example, picking only a new back
                    // image changes one reference, and both sides are sent again.
                    if (AppData.member != null && AppData.member.ARCBackImage != null && AppData.member.ARCFrontImage != null
                        && (AppData.member.ARCFrontImage != scannedFrontBytes || AppData.member.ARCBackImage != scannedBackBytes))
                    {
                        // The references are captured before the await, so what gets recorded is
                        // exactly what was sent. They are recorded even if the scan reports an
                        // error, so the same pair is not sent again.
                        byte[] frontToScan = AppData.member.ARCFrontImage;
                        byte[] backToScan = AppData.member.ARCBackImage;
                        await ScanARC(AppData.member);
                        scannedFrontBytes = frontToScan;
                        scannedBackBytes = backToScan;
                    }
                }
                
            }
            catch (Exception ex) { await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService); }
        }

        /// <summary>
        /// Maps status codes "1", "2" and "3" to fixed Vietnamese messages. Null, empty or any
        /// other code gives an empty string.
        /// </summary>
        private string GetStatusString(string status)
        {
            if (string.IsNullOrEmpty(status))
            {
                return "";
            }
            switch (status)
            {
                case "1":
                    return "Cập nhật thành công";
                case "2":
                    return "Đang xét duyệt";
                case "3":
                    return "Thẻ cư trú còn hạn trong 30 ngày, nhanh chóng cập nhật thẻ mới";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Validates in order (phone, then front, back and card-with-person images), builds a
        /// Member, asks the user to retype the phone, and only then posts the update.
        /// </summary>
        private async void Next()
        {
            if (string.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("Gagal", "Xin nhập số điện thoại của bạn");
                return;
            }
            DataService service = new DataService();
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
                // The expiry is parsed first with the current culture, which is en-US from the
                // constructor, and then with vi-VN. A day-first string whose day is above 12 fails
                // the month-first parse but is read as day/month by vi-VN. If every attempt fails,
                // the current time is used.
                var culture = new CultureInfo("vi-VN");
                DateTime parsedDateTime;
                if (!DateTime.TryParse(ArcExpireDate.ToString(), out parsedDateTime))
                {
                    if (!DateTime.TryParse(ArcExpireDate.ToString(), culture,
                                DateTimeStyles.None, out parsedDateTime))
                    {
                        var tryto = DateTime.TryParse(ArcExpireDate.ToString(), culture,
                                      DateTimeStyles.None, out parsedDateTime);
                        if (!tryto)
                        {
                            parsedDateTime = DateTime.Now;
                        }
                        
                    }
                }
                Member member = new Member
                {
                    id = AppData.MemberID,
                    ArcNo = ARC,
                    ArcExpire = parsedDateTime,
                    Phone = Phone,
                    Passport = Passport,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                };

                // Asks the user to retype the registered phone as a confirmation step. The last
                // argument is placeholder text padded with leading spaces.
                var result1 = await UserDialogs.Instance.PromptAsync(
                      "Vui lòng nhập số điện thoại đã đăng ký thành viên",
                      "XÁC NHẬN SỐ ĐIỆN THOẠI",
                      "OK",
                      "Bỏ",
                      "                      Số điện thoại");
                if (result1.Ok)
                {
                    if (string.IsNullOrEmpty(result1.Text))
                    {
                        await DisplayAlertAsync("1", "Xin nhập số điện thoại của bạn");
                        return;
                    }
                    // The comparison is exact, with no trimming, so an extra space in the typed
                    // number is rejected as a mismatch.
                    if (result1.Text != Phone)
                    {
                        await DisplayAlertAsync("1", "Số điện thoại bạn nhập: " + result1.Text + " không giống số điện thoại đăng ký thành viên. Vui lòng kiểm tra lại đã nhập chính xác hay chưa. Nếu muốn thay đổi số mới, vui lòng bấm 'Thay số điện thoại mới' ở phía dưới");
                        return;
                    }
                    using (UserDialogs.Instance.Loading("Update...."))
                    {
                        
                        Result resultData = await service.UpdateMemberAsync(member);
                        if (resultData != null)
                        {
                            if (resultData.code == "0000")
                            {
                                // On success, keeps the phone and stores the returned data as the
                                // device token. It marks the page as sent so the scan is skipped,
                                // and clears the shared images so they are not restored on the
                                // next visit.
                                AppData.Phone = Phone;
                                AppData.DeviceToken = resultData.data.ToString();
                                await DisplayAlertAsync("Cảnh cáo", "175");
                                isSender = true;
                                AppData.member.ARCBackImage = null;
                                AppData.member.ARCFrontImage = null;
                                AppData.member.ARCAndPeopleImage = null;
                                await NavigationService.NavigateAsync("VNDMainPage");
                            }
                            else
                            {
                                await DisplayAlertAsync("Cảnh", resultData.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", "System Error");
                        }
                        // Reached for every server reply once the user confirmed, so the next
                        // visit reloads member data. Cancelling the prompt leaves LoadData as it
                        // was.
                        LoadData = true;
                    }
                }

            }
            catch (Exception ex) { await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService); }
        }
        /// <summary>
        /// Sends the member's images to the scan service. On code "0000" with data, it fills the
        /// expiry date and, when present, the passport number. Every other outcome shows an error.
        /// </summary>
        private async Task ScanARC(Member member)
        {
            Data3Service resultfree = new Data3Service();
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Result resultData;
                resultData = await resultfree.ScanARCAsync(member);
                if (resultData != null)
                {
                    if (resultData.code == "0000")
                    {
                        if (resultData.data != null)
                        {
                            ARCScanInfo arcscan = JsonConvert.DeserializeObject<ARCScanInfo>(resultData.data.ToString());
                            if (arcscan != null)
                            {
                                // Formatted with the current culture, so under en-US the string
                                // includes a midnight time part. Next can still parse it back.
                                ArcExpireDate = arcscan.dateOfExpiry.Date.ToString();
                                if (!string.IsNullOrEmpty(arcscan.passportNo))
                                {
                                    Passport = arcscan.passportNo;
                                }
                                // A year of 1901 or earlier is treated as no expiry read, which
                                // covers an unset DateTime (year 1), and today's date is used
                                // instead.
                                if (arcscan.dateOfExpiry.Year <= 1901)
                                {
                                    ArcExpireDate = DateTime.Now.Date.ToString();
                                }
                                await DisplayAlertAsync("1", "193");
                                
                                return;
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("2", "System Error");
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", resultData.message);
                        return;
                    }
                    
                }
                else
                {
                    await DisplayAlertAsync("2", "System Error");
                }
            }
        }
    }
    /// <summary>
    /// Shows the page at AppData.ViewURL. The URL is read once when the view model is constructed,
    /// and Cancel pops back to the previous page.
    /// </summary>
    public class WebPageViewModel : ViewModelBase
    {
        #region Field
        private string title;
        private string url;
        #endregion

        #region Property
        public string Title
        {
            set => SetProperty(ref title, value);
            get => title;
        }
        public string Url
        {
            set => SetProperty(ref url, value);
            get => url;
        }
        #endregion
        #region Command
        public DelegateCommand CancelCommand { get; }
        #endregion
        public WebPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
                : base(navigationService, dialogService)
        {
            Title = "";
            CancelCommand = new DelegateCommand(Canceled);
            Url = AppData.ViewURL;
        }
        private async void Canceled()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
