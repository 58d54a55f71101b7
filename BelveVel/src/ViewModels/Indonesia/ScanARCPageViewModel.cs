/*
 * Collects three images for a registration step (card front, card back and a selfie holding the
 * card) and sends them for scanning. Pictures come from the gallery through Photo, or from a
 * separate camera page that Camera opens after setting AppData.ARCPhotoType; that page's result is
 * read back from AppData.member when OnNavigatedTo runs again. Each slot keeps its bytes in a
 * private array, a stream-backed ImageSource for display and two visibility flags that Tap and the
 * loaders switch. Next requires all three arrays, posts them through Data3Service.ScanARCAsync,
 * fills a Member from the scan with fallbacks, stores it in AppData and opens the next
 * registration page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    /// <summary>
    /// NavigationService and DialogService are used here but not declared in this class, so they
    /// come from ViewModelBase.
    /// </summary>
    public class ScanARCPageViewModel : ViewModelBase
    {

        public ScanARCPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);

            // Placeholder pictures are shown until a real image is loaded into a slot.
            ARCFrontImage = ImageSource.FromFile("front_indo");
            ARCBackImage = ImageSource.FromFile("back_indo");
            ARCAndPeopleImage = ImageSource.FromFile("people_indo");

            // Only the three Photo flags are cleared here; the Simple flags keep their field
            // default of true.
            IsARCAndPeoplePhoto = false;
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;

            // SaveDeviceRegisterInfo is async void and is not awaited, so construction finishes
            // before the service call returns, and AppData.RegisterPage is reset only after that
            // call completes.
            SaveDeviceRegisterInfo();
        }

        /// <summary>
        /// Reads the object stored under "PreMember" and takes only its selfie image. preMemberData
        /// is kept even when null, because Next uses it as the fallback source for the birthday and
        /// the name.
        /// </summary>
        private async void LoadPreMemberData()
        {
            preMemberData = AppData.LoadObject<PreMember>("PreMember");
            if (preMemberData != null)
            {
                
                ARCAndPeopleBytes = preMemberData.PassportAndPeopleImage;
                // Tap clears the image and flips the flags, and the next two lines flip them back.
                // The net result is Photo false, Simple true and a freshly built image source.
                Tap("3");
                IsARCAndPeoplePhoto = false;
                IsARCAndPeopleSimple = true;
                // The lambda wraps the byte array in a new MemoryStream each time the image is
                // requested, so the picture can be loaded more than once without an exhausted
                // stream.
                ARCAndPeopleImage = new CustomStreamImageSource { Key = "ARCAndPeopleImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes)) };
            }
        }
        /// <summary>
        /// Tells the server the device is at register step 0, then records the same step locally.
        /// </summary>
        private async void SaveDeviceRegisterInfo()
        {
            Data3Service data3Service = new Data3Service();
            await data3Service.SaveDeviceRegisterInfo(0);
            AppData.RegisterPage = 0;
        }

        /// <summary>
        /// Runs on first arrival and again when the camera page returns. It rebuilds every slot
        /// whose bytes exist, so pictures taken elsewhere appear here.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The PreMember selfie is applied first, so a selfie on AppData.member replaces it below.
            LoadPreMemberData();
            // If there is no member yet, only the PreMember selfie can be shown; the front and
            // back slots keep their placeholders.
            if (AppData.member != null)
            {
                if (AppData.member.ARCFrontImage != null)
                {
                    ARCFrontBytes = AppData.member.ARCFrontImage;
                    Tap("1");
                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    // This lambda reads AppData.member.ARCFrontImage when the image is requested,
                    // unlike the other two slots, which read their byte property.
                    ARCFrontImage = new CustomStreamImageSource { Key = "ARCFrontImage", Stream = token => Task.FromResult((Stream)new MemoryStream(AppData.member.ARCFrontImage)) };
                }
                if (AppData.member.ARCBackImage != null)
                {
                    ARCBackBytes = AppData.member.ARCBackImage;
                    Tap("2");
                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    ARCBackImage = new CustomStreamImageSource { Key = "ARCBackImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes)) };
                }
                if (AppData.member.ARCAndPeopleImage != null)
                {
                    ARCAndPeopleBytes = AppData.member.ARCAndPeopleImage;
                    Tap("3");
                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    ARCAndPeopleImage = new CustomStreamImageSource { Key = "ARCAndPeopleImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes)) };
                }
            }
        }

        /// <summary>
        /// Starts at (0, -40) from the field initializer and is set to zero only when a front image
        /// is picked from the gallery.
        /// </summary>
        public Thickness FrontMargin
        {
            get { return _frontMargin; }
            set
            {
                SetProperty(ref _frontMargin, value);
            }
        }

        public bool IsARCFrontSimple
        {
            get { return isARCFrontSimple; }
            set
            {
                SetProperty(ref isARCFrontSimple, value);
            }
        }
        public bool IsARCFrontPhoto
        {
            get { return isARCFrontPhoto; }
            set
            {
                SetProperty(ref isARCFrontPhoto, value);
            }
        }
        public bool IsARCBackSimple
        {
            get { return isARCBackSimple; }
            set
            {
                SetProperty(ref isARCBackSimple, value);
            }
        }
        public bool IsARCBackPhoto
        {
            get { return isARCBackPhoto; }
            set
            {
                SetProperty(ref isARCBackPhoto, value);
            }
        }
        public bool IsARCAndPeopleSimple
        {
            get { return isARCAndPeopleSimple; }
            set
            {
                SetProperty(ref isARCAndPeopleSimple, value);
            }
        }
        public bool IsARCAndPeoplePhoto
        {
            get { return isARCAndPeoplePhoto; }
            set
            {
                SetProperty(ref isARCAndPeoplePhoto, value);
            }
        }

        /// <summary>
        /// These arrays are what Next checks and sends. A null array means the slot has no picture
        /// yet.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set
            {
                SetProperty(ref arcFrontImage, value);
            }
        }

        private byte[] ARCBackBytes { get; set; }
        public ImageSource ARCBackImage
        {
            get { return arcBackImage; }
            set
            {
                SetProperty(ref arcBackImage, value);
            }
        }
        private byte[] ARCAndPeopleBytes { get; set; }
        public ImageSource ARCAndPeopleImage
        {
            get { return arcAndPeopleImage; }
            set
            {
                SetProperty(ref arcAndPeopleImage, value);
            }
        }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        /// <summary>
        /// Holds the PreMember object loaded on navigation. It stays null when nothing was saved
        /// under that key.
        /// </summary>
        public PreMember preMemberData { get; set; }

        Thickness _frontMargin = new Thickness(0, -40);

        bool isARCFrontSimple = true;
        bool isARCFrontPhoto = true;
        bool isARCBackSimple = true;
        bool isARCBackPhoto = true;
        bool isARCAndPeopleSimple = true;
        bool isARCAndPeoplePhoto = true;

        ImageSource arcFrontImage;
        ImageSource arcBackImage;
        ImageSource arcAndPeopleImage;
        /// <summary>
        /// Counts scans the server marked as invalid. Next uses it to reject the first two invalid
        /// results and to let the third one through.
        /// </summary>
        public int isValidNumber = 0;

        /// <summary>
        /// Empties the chosen slot: type "1" is the front, "2" the back and "3" the selfie. It
        /// clears the image and sets Photo to true and Simple to false. Any other value changes
        /// nothing.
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
        /// Creates AppData.member when it is missing, so the byte assignments below never run
        /// against null.
        /// </summary>
        async void Photo(string type)
        {
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }
            Stream stream = null;
            // iOS reads the gallery through the platform IPicturePicker service. Other platforms
            // use the media plugin at full size with compression quality 90.
            if (Device.RuntimePlatform == "iOS")
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                // Returns before any slot is touched when the device cannot pick photos.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(
                    new Plugin.Media.Abstractions.PickMediaOptions()
                    {
                        CompressionQuality = 90,
                        PhotoSize = PhotoSize.Full
                    });

                // A cancelled pick leaves the stream null, which sends the matching slot to its
                // empty branch below.
                if (file != null)
                    stream = file.GetStream();
            }
            // Only "ARCFront" and "ARCBack" are handled. For any other type the picked picture is
            // read and then dropped without changing a slot.
            if (type == "ARCFront")
            {
                if (stream != null)
                {
                    var memoryStream = new MemoryStream();
                    // Rewinds the picked stream so the copy starts at its first byte.
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;

                        //get front image 
                        ARCFrontBytes = memoryStream.ToArray();

                        memoryStream.Close();
                        memoryStream.Dispose();

                        // The image is built from the copied bytes, not from the picker stream, so
                        // the display does not depend on the picker's stream staying open.
                        ARCFrontImage = new CustomStreamImageSource { Key = "ARCFrontImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes)) };

                        // Removes the (0, -40) offset once a real front image replaces the
                        // placeholder.
                        FrontMargin = new Thickness(0, 0);

                        // Also stores the bytes on AppData.member, so OnNavigatedTo restores them
                        // after a trip to another page.
                        AppData.member.ARCFrontImage = ARCFrontBytes;
                        await DisplayAlertAsync("1",
                                "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
                    }
                }
                else
                {
                    // When nothing was picked, the slot returns to the same flag state Tap sets
                    // for an empty slot.
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }
            if (type == "ARCBack")
            {
                if (stream != null)
                {
                    var memoryStream = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackBytes = memoryStream.ToArray();
                        memoryStream.Close();
                        memoryStream.Dispose();

                        ARCBackImage = new CustomStreamImageSource { Key = "ARCBackImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes)) };
                        AppData.member.ARCBackImage = ARCBackBytes;
                        await DisplayAlertAsync("1",
                               "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
                    }
                }
                else
                {
                    IsARCBackPhoto = true;
                    IsARCBackSimple = false;
                }
            }
        }

        /// <summary>
        /// Does not take the picture itself. It records which slot is wanted in
        /// AppData.ARCPhotoType (1 front, 2 back, 3 selfie) and opens the platform's camera page,
        /// which shares that value through AppData.
        /// </summary>
        async void Camera(string type)
        {
            // The loading dialog stays up until the using block ends, which is after the
            // navigation call has been awaited.
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                try
                {
                    // Asks the user for camera permission only when it is not already granted. A
                    // refusal leads to the "Camera need permission" alert.
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }
                    if (status == PermissionStatus.Granted)
                    {
                        // Any type other than the three listed opens no page, even when permission
                        // is granted.
                        if (type == "ARCFront")
                        {
                            AppData.ARCPhotoType = 1;
                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("IDRCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("IDRCameraPage");
                            }
                        }
                        else if (type == "ARCBack")
                        {
                            AppData.ARCPhotoType = 2;
                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("IDRCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("IDRCameraPage");
                            }
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.ARCPhotoType = 3;
                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("IDRCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("IDRCameraPage");
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "Camera need permission");
                    }
                }
                catch (Exception exp)
                {
                    // On any exception the user is alerted and sent to the app's system settings
                    // page.
                    await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");
                    AppInfo.ShowSettingsUI();
                }
            }
        }

        /// <summary>
        /// Checks the slots in a fixed order (front, back, selfie) and stops at the first one that
        /// is missing, so the user sees one prompt at a time.
        /// </summary>
        async void Next()
        {
            Data3Service data3Service = new Data3Service();
            try
            {
                if (ARCFrontBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload ARC Depan");
                    return;
                }
                if (ARCBackBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload ARC Belakang");
                    return;
                }
                if (ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload Selfie dengan pegang ARC");
                    return;
                }
                // get member data 

                Member member = new Member()
                {
                    Status = 1,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    country_id = AppData.CountryId,
                    FromScan = 1,
                    ARCAndPeopleImage = ARCAndPeopleBytes
                };
                // The member built above has Status and FromScan set to 1, the device data from
                // AppData and all three images. The loading dialog covers the scan request and the
                // handling of its result.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    Result result = await data3Service.ScanARCAsync(member);
                    if (result != null)
                    {
                        // Only code "0000" counts as success. Any other code shows the server's
                        // own message.
                        if (result.code == "0000")
                        {
                            if (result.data != null)
                            {
                                // result.data is turned back into text and parsed as ARCScanInfo.
                                ARCScanInfo arcScan = JsonConvert.DeserializeObject<ARCScanInfo>(result.data.ToString());
                                if (arcScan != null)
                                {
                                    if (!arcScan.isValid)
                                    {
                                        // Example: isValidNumber 0 becomes 1 and the method
                                        // returns, then 1 becomes 2 and it returns again. At 2 the
                                        // check fails, so a third invalid scan is accepted.
                                        // Nothing shown here resets the counter.
                                        if (isValidNumber < 2)
                                        {
                                            isValidNumber++;
                                            await DisplayAlertAsync("1", "280");
                                            return;
                                        }
                                    }
                                    // The scanned fields overwrite the member. Each one is then
                                    // checked and, where possible, replaced.
                                    member.ArcNo = arcScan.UINo;
                                    member.ArcExpire = arcScan.dateOfExpiry;
                                    member.BirthDay = arcScan.dateOfBirth;
                                    member.MemberName = arcScan.enName;
                                    member.FirstName = arcScan.firstName;
                                    member.MidName = arcScan.midName;
                                    member.LastName = arcScan.lastName;
                                    bool isArcNo = !string.IsNullOrEmpty(member.ArcNo);
                                    // A year of 1901 or earlier counts as missing. For example, a
                                    // default DateTime has year 1, so it fails.
                                    bool isArcExpire = member.ArcExpire.Year > 1901;
                                    bool isBirthDay = member.BirthDay.Year > 1901;
                                    bool isMemberName = !string.IsNullOrEmpty(member.MemberName);
                                    var strError = "";
                                    if (!isArcNo)
                                        strError += Language.GetString("195") + "\n";
                                    if (!isArcExpire)
                                    {
                                        // A missing expiry date is set to today, and the problem
                                        // is still reported.
                                        member.ArcExpire = DateTime.Now.Date;
                                        strError += Language.GetString("196") + "\n";
                                    }

                                    // A missing birthday is taken from preMemberData without a
                                    // message when it exists. Without it, the birthday is set to
                                    // today and the problem is reported.
                                    if (!isBirthDay)
                                    {
                                        if (preMemberData != null)
                                        {
                                            member.BirthDay = preMemberData.BirthDay;
                                        }
                                        else
                                        {
                                            member.BirthDay = DateTime.Now.Date;
                                            strError += Language.GetString("197") + "\n";
                                        }
                                    }

                                    // A missing name is copied from preMemberData when available.
                                    // Otherwise the error is reported and the name stays empty.
                                    if (!isMemberName)
                                    {
                                        if (preMemberData != null)
                                        {
                                            member.MemberName = preMemberData.MemberName;
                                        }
                                        else
                                        {
                                            strError += Language.GetString("198") + "\n";
                                        }
                                    }
                                    // All problems are shown in one alert, one message per line.
                                    // Navigation still goes ahead afterwards.
                                    if (!string.IsNullOrEmpty(strError))
                                    {
                                        await DisplayAlertAsync("1", strError);
                                    }
                                }
                                // Sets RegisterPage to 0 when the user is logged in and to 1
                                // otherwise.
                                if (AppData.HasLogin == 1)
                                {
                                    AppData.RegisterPage = 0;
                                }
                                else
                                {
                                    AppData.RegisterPage = 1;
                                }
                                // The member is saved both in memory and under "AppMember", even
                                // when the scan result could not be parsed.
                                AppData.member = member;

                                AppData.SaveObject("AppMember", AppData.member);

                                await NavigationService.NavigateAsync("IDRRegisterPage2");
                            }
                            else
                            {
                                // A success code with no data is treated as a system error, and
                                // nothing is saved.
                                await DisplayAlertAsync("2", "System Error");
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception in the scan flow, including a JSON parse failure, is passed to
                // ErrorNotice.Notice_Guest with its message.
                await ErrorNotice.Notice_Guest(DialogService, "2", exp.Message, NavigationService);
            }
            
        }
        async void Back()
        {
            // The leading slash makes Prism navigate absolutely, so the page stack is replaced
            // rather than pushed onto.
            await NavigationService.NavigateAsync("/IDRExchangePage");
        }
    }
}
