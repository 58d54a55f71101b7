/*
 * Handles the first registration step: three ARC photos (front, back, and a selfie holding the
 * card) are sent for scanning, and the recognised details start a new member record. Gallery
 * photos come through Photo, which keeps the bytes here and in AppData.member. Camera checks
 * permission, records the wanted photo in AppData.ARCPhotoType and opens a camera page. Each slot
 * has a Simple and a Photo flag, set opposite to each other whenever its image changes.
 * OnNavigatedTo reloads photos already on AppData.member, and Next sends all three to
 * ScanARCAsync, saving the member on success.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Media;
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

namespace BelveVel.ViewModels.Philippines
{
    /// <summary>
    /// 扫描ARC
    /// </summary>
    public class ScanARCPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The front image starts with a vertical margin of -40 on top and bottom.
        /// </summary>
        private Thickness _frontMargin = new Thickness(0, -40);
        private ImageSource arcFrontImage;
        private ImageSource arcBackImage;
        private ImageSource arcAndPeopleImage;
        private bool isARCFrontSimple = true;
        private bool isARCFrontPhoto = true;
        private bool isARCBackSimple = true;
        private bool isARCBackPhoto = true;
        private bool isARCAndPeopleSimple = true;
        private bool isARCAndPeoplePhoto = true;
        /// <summary>
        /// Counts invalid scan results for the lifetime of this view model. Next turns a result
        /// away while the count is below 2, so the third invalid result is accepted.
        /// </summary>
        public int isValidNumber = 0;

        /// <summary>
        /// 設置圖片上下偏移量
        /// </summary>
        public Thickness FrontMargin
        {
            get => _frontMargin;
            set => SetProperty(ref _frontMargin, value);
        }

        /// <summary>
        /// 设置ARC正面的显示状态1
        /// </summary>
        public bool IsARCFrontSimple
        {
            get => isARCFrontSimple;
            set => SetProperty(ref isARCFrontSimple, value);
        }

        /// <summary>
        /// 设置ARC正面的显示状态2
        /// </summary>
        public bool IsARCFrontPhoto
        {
            get => isARCFrontPhoto;
            set => SetProperty(ref isARCFrontPhoto, value);
        }

        /// <summary>
        /// 设置ARC反面的显示状态1
        /// </summary>
        public bool IsARCBackSimple
        {
            get => isARCBackSimple;
            set => SetProperty(ref isARCBackSimple, value);
        }

        /// <summary>
        /// 设置ARC反面的显示状态2
        /// </summary>
        public bool IsARCBackPhoto
        {
            get => isARCBackPhoto;
            set => SetProperty(ref isARCBackPhoto, value);
        }

        /// <summary>
        /// 设置本人持有ARC正面照的显示状态1
        /// </summary>
        public bool IsARCAndPeopleSimple
        {
            get => isARCAndPeopleSimple;
            set => SetProperty(ref isARCAndPeopleSimple, value);
        }

        /// <summary>
        /// 设置本人持有ARC正面照的显示状态2
        /// </summary>
        public bool IsARCAndPeoplePhoto
        {
            get => isARCAndPeoplePhoto;
            set => SetProperty(ref isARCAndPeoplePhoto, value);
        }


        /// <summary>
        /// ARC正面照
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }

        /// <summary>
        /// ARC正面照
        /// </summary>
        public ImageSource ARCFrontImage
        {
            get => arcFrontImage;
            set => SetProperty(ref arcFrontImage, value);
        }


        /// <summary>
        /// ARC反面照
        /// </summary>
        private byte[] ARCBackBytes { get; set; }

        /// <summary>
        /// ARC反面照
        /// </summary>
        public ImageSource ARCBackImage
        {
            get => arcBackImage;
            set => SetProperty(ref arcBackImage, value);
        }


        /// <summary>
        /// 本人持有ARC正面照
        /// </summary>
        private byte[] ARCAndPeopleBytes { get; set; }

        /// <summary>
        /// 本人持有ARC正面照
        /// </summary>
        public ImageSource ARCAndPeopleImage
        {
            get => arcAndPeopleImage;
            set => SetProperty(ref arcAndPeopleImage, value);
        }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }

        public DelegateCommand<string> TapCommand { get; set; }

        public ScanARCPageViewModel(
            INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            // Placeholder images are loaded by file name, and all three Photo flags are cleared,
            // so each slot starts in its Simple state.
            ARCFrontImage = ImageSource.FromFile("front_ph");
            ARCBackImage = ImageSource.FromFile("back_ph");
            ARCAndPeopleImage = ImageSource.FromFile("people_ph");
            IsARCAndPeoplePhoto = false;
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;

            // The constructor does not wait for this call. RegisterPage is reset to 0 only after
            // Data3Service.SaveDeviceRegisterInfo(0) completes.
            SaveDeviceRegisterInfo();
        }

        private async void SaveDeviceRegisterInfo()
        {
            Data3Service data3 = new Data3Service();
            await data3.SaveDeviceRegisterInfo(0);
            AppData.RegisterPage = 0;
        }

        /// <summary>
        /// Runs on every arrival, so a photo stored in AppData.member while away from this page
        /// shows up when the user returns. Copying the bytes into the local fields is what lets
        /// Next send them.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (AppData.member != null)
            {
                if (AppData.member.ARCFrontImage != null)
                {
                    ARCFrontBytes = AppData.member.ARCFrontImage;
                    Tap("1");
                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    // The Stream delegate creates a new MemoryStream over the bytes on each call,
                    // so every load of the image reads from position zero.
                    ARCFrontImage = new CustomStreamImageSource
                    {
                        Key = "ARCFrontImage",
                        Stream = token => Task.FromResult((Stream)new MemoryStream(AppData.member.ARCFrontImage))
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
                        Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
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
                        Stream = token => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))
                    };
                }
            }
        }


        /// <summary>
        /// Takes "1", "2" or "3" for front, back and selfie; it removes that slot's image and
        /// switches the slot to its Photo state. Any other value changes nothing.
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
        /// A member is created first because the chosen photo's bytes are written straight into
        /// AppData.member.
        /// </summary>
        async void Photo(string type)
        {
            if (AppData.member == null)
            {
                AppData.member = new Member();
            }

            Stream stream = null;
            // On iOS the picker comes from the IPicturePicker dependency service; elsewhere
            // Plugin.Media picks a full-size photo at quality 90. If no file comes back, stream
            // stays null.
            if (Device.RuntimePlatform == "iOS")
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
                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Full
                });
                if (file != null)
                {
                    stream = file.GetStream();
                }
            }

            // The picked stream is rewound to position 0 and copied into memory. Those bytes then
            // back the displayed image, the local field and AppData.member.
            if (type == "ARCFront")
            {
                if (stream != null)
                {

                    var ms = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    if (ms != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        ARCFrontBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        ARCFrontImage = new CustomStreamImageSource
                        {
                            Key = "ARCFrontImage",
                            Stream = token => Task.FromResult(((Stream)new MemoryStream(ARCFrontBytes)))
                        };
                        // Removes the -40 starting offset once a real front photo fills the slot.
                        FrontMargin = new Thickness(0, 0);
                        AppData.member.ARCFrontImage = ARCFrontBytes;
                    }
                    // The clarity reminder appears after every successful pick, with the image
                    // already in place.
                    await DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
                }
                else
                {
                    // With no stream the slot returns to its Photo state; bytes from an earlier
                    // pick stay in ARCFrontBytes.
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }

            if (type == "ARCBack")
            {
                if (stream != null)
                {
                    var ms = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    if (ms != null)
                    {
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        ARCBackImage = new CustomStreamImageSource
                        {
                            Key = "ARCBackImage",
                            Stream = token => Task.FromResult(((Stream)new MemoryStream(ARCBackBytes)))
                        };

                        AppData.member.ARCBackImage = ARCBackBytes;
                    }
                    await DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
                }
                else
                {
                    // As with the front, a missing stream resets only the flags and keeps any
                    // earlier ARCBackBytes.
                    IsARCBackPhoto = true;
                    IsARCBackSimple = false;
                }
            }
        }

        /// <summary>
        /// The loading dialog stays up for the whole method, including the permission prompt and
        /// navigation, and closes when the using block ends.
        /// </summary>
        async void Camera(string type)
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                try
                {
                    // Permission is requested only when it is not already granted, and only a
                    // Granted result continues.
                    var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (cameraStatus == PermissionStatus.Granted)
                    {
                        // "ARCFront", "ARCBack" and "ARCAndPeople" set ARCPhotoType to 1, 2 and 3.
                        // iOS opens PHPCameraIOSPage and other platforms PHPCameraPage. An unknown
                        // type does nothing.
                        if (type == "ARCFront")
                        {
                            AppData.ARCPhotoType = 1;

                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("PHPCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("PHPCameraPage");
                            }
                        }
                        else if (type == "ARCBack")
                        {
                            AppData.ARCPhotoType = 2;

                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("PHPCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("PHPCameraPage");
                            }
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.ARCPhotoType = 3;

                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("PHPCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("PHPCameraPage");
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "請確認是否有授權");
                    }


                }
                catch (Exception)
                {
                    // Any exception from the permission calls or navigation shows the access
                    // message, then opens the system settings page for the app.
                    await DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");
                    AppInfo.ShowSettingsUI();
                }

            }
        }

        /// <summary>
        /// Photos are checked front, back, then selfie, stopping at the first missing one. The
        /// request member is built fresh, not from AppData.member, carrying Status 1, FromScan 1,
        /// device details and the three images.
        /// </summary>
        async void Next()
        {
            Data3Service dataService = new Data3Service();

            try
            {
                if (ARCFrontBytes == null)
                {
                    await DisplayAlertAsync("2", "Please upload the front photo of ARC ");
                    return;
                }

                if (ARCBackBytes == null)
                {
                    await DisplayAlertAsync("2", "Please upload the back photo of ARC");
                    return;
                }

                if (ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "Please upload the selfie photo with ARC");
                    return;
                }

                Member member = new Member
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

                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    // A reply is used only if it is non-null, has code "0000" and carries data.
                    // The data is turned back into text with ToString and deserialized as
                    // ARCScanInfo.
                    var result = await dataService.ScanARCAsync(member);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            if (result.data != null)
                            {
                                var arcScanInfo = JsonConvert.DeserializeObject<ARCScanInfo>(result.data.ToString());
                                if (arcScanInfo != null)
                                {
                                    // Trace with the counter at 0: the first invalid scan raises
                                    // it to 1 and returns, the second raises it to 2 and returns,
                                    // and the third goes on with the scanned values.
                                    if (!arcScanInfo.isValid && isValidNumber < 2)
                                    {
                                        isValidNumber++;
                                        await DisplayAlertAsync("1", "280");
                                        return;
                                    }

                                    member.ArcNo = arcScanInfo.UINo;
                                    member.ArcExpire = arcScanInfo.dateOfExpiry;
                                    member.BirthDay = arcScanInfo.dateOfBirth;
                                    member.MemberName = arcScanInfo.enName;
                                    member.FirstName = arcScanInfo.firstName;
                                    member.MidName = arcScanInfo.midName;
                                    member.LastName = arcScanInfo.lastName;

                                    bool hasArcNo = !string.IsNullOrEmpty(member.ArcNo);
                                    // A date counts as missing when its year is 1901 or earlier,
                                    // which covers DateTime's default year 1; missing dates are
                                    // replaced with today.
                                    bool hasExp = member.ArcExpire.Year > 1901;
                                    bool hasBirth = member.BirthDay.Year > 1901;
                                    bool hasName = (!string.IsNullOrEmpty(member.MemberName));
                                    // One message line is added per missing item, and all of them
                                    // are shown together in a single alert that does not stop the
                                    // flow.
                                    string msg = "";

                                    if (!hasArcNo)
                                    {
                                        msg += Language.GetString("195") + "\n";
                                    }

                                    if (!hasExp)
                                    {
                                        member.ArcExpire = DateTime.Now.Date;
                                        msg += Language.GetString("196") + "\n";
                                    }

                                    if (!hasBirth)
                                    {
                                        member.BirthDay = DateTime.Now.Date;
                                        msg += Language.GetString("197") + "\n";
                                    }

                                    if (!hasName)
                                    {
                                        msg += Language.GetString("198") + "\n";
                                    }

                                    if (!string.IsNullOrEmpty(msg))
                                    {
                                        await DisplayAlertAsync("1", msg);
                                    }

                                }

                                // Reached even when ARCScanInfo deserializes to null; the saved
                                // member then has no ARC number, dates or names from the scan.
                                // RegisterPage becomes 0 for a logged-in user and 1 otherwise.
                                if (AppData.HasLogin == 1)
                                {
                                    AppData.RegisterPage = 0;
                                }
                                else
                                {
                                    AppData.RegisterPage = 1;
                                }

                                // The new member replaces AppData.member entirely and is saved
                                // under "AppMember". RegisterPageViewModel.Init reads that key
                                // back when AppData.member is null.
                                AppData.member = member;
                                AppData.SaveObject<Member>("AppMember", AppData.member);
                                await NavigationService.NavigateAsync("PHPRegisterPage2");
                            }
                            else
                            {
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
            catch (Exception ex)
            {
                // Errors from the alerts, the service call, deserialization or navigation are all
                // reported through ErrorNotice.Notice_Guest.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }

        async void Back()
        {
            // The leading slash makes Prism navigate by absolute URI, which replaces the
            // navigation stack with PHPExchangePage.
            await this.NavigationService.NavigateAsync("/PHPExchangePage");
        }
    }
}
