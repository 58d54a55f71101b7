/*
 * Drives the Indonesian passport capture step. The user supplies a passport front image and a
 * selfie holding the passport, from the gallery or through the camera pages. Each image is kept
 * three ways: a byte array that is uploaded, an ImageSource for display, and a pair of
 * Simple/Photo flags for the view. Gallery picks are mirrored into AppData.member, and
 * OnNavigatedTo reloads whatever AppData.member holds whenever the page is shown. Next sends both
 * images to PreRegisterService.ScanPassportAsync, fills a PreMember from the returned passport
 * data, stores it in AppData.PreMember and moves to IDRPreRegisterPage.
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
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    public class ScanPassportPageViewModel : ViewModelBase
    {
        #region 屬性
        /// <summary>
        /// Starts at a negative vertical margin and becomes zero once a front image is picked from
        /// the gallery.
        /// </summary>
        Thickness _frontMargin = new Thickness(0, -40);
        public Thickness FrontMargin { get { return _frontMargin; } set { SetProperty(ref _frontMargin, value); } }

        /// <summary>
        /// The Simple flags are true whenever the matching ImageSource holds an image (sample or
        /// real), and false after Tap clears it; the Photo flags are the reverse.
        /// </summary>
        bool isPassportFrontSimple = true;
        public bool IsPassportFrontSimple { get { return isPassportFrontSimple; } set { SetProperty(ref isPassportFrontSimple, value); } }

        bool isPassportFrontPhoto = false;
        public bool IsPassportFrontPhoto { get { return isPassportFrontPhoto; } set { SetProperty(ref isPassportFrontPhoto, value); } }

        bool isPassportAndPeopleSimple = true;
        public bool IsPassportAndPeopleSimple { get { return isPassportAndPeopleSimple; } set { SetProperty(ref isPassportAndPeopleSimple, value); } }

        /// <summary>
        /// Starts true but is set to false in the constructor.
        /// </summary>
        bool isPassportAndPeoplePhoto = true;
        public bool IsPassportAndPeoplePhoto { get { return isPassportAndPeoplePhoto; } set { SetProperty(ref isPassportAndPeoplePhoto, value); } }


        /// <summary>
        /// Raw bytes uploaded by Next; null means no front image yet, and Next refuses to continue.
        /// </summary>
        private byte[] PassportFrontBytes { get; set; }

        ImageSource passportFrontImage;
        public ImageSource PassportFrontImage
        {
            get { return passportFrontImage; }
            set { SetProperty(ref passportFrontImage, value); }
        }

        /// <summary>
        /// Raw bytes of the selfie with passport; Next refuses to continue while it is null.
        /// </summary>
        private byte[] PassportAndPeopleBytes { get; set; }

        ImageSource passportAndPeopleImage;
        public ImageSource PassportAndPeopleImage
        {
            get { return passportAndPeopleImage; }
            set { SetProperty(ref passportAndPeopleImage, value); }
        }


        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }
        #endregion


        public ScanPassportPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {

            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);

            // Sample images are shown until real ones are loaded or picked.
            PassportFrontImage = ImageSource.FromFile("passport_sample_front_indo");
            PassportAndPeopleImage = ImageSource.FromFile("people_indo");

            this.IsPassportAndPeoplePhoto = false;
            this.IsPassportFrontPhoto = false;

        }

        private async void SaveDeviceRegisterInfo()
        {
            Data3Service service = new Data3Service();

            await service.SaveDeviceRegisterInfo(0);

        }

        /// <summary>
        /// Each time the page is shown, any images already in AppData.member replace the current
        /// ones. This is how results from the camera pages or an earlier visit come back.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (AppData.member != null)
            {
                if (AppData.member.PassportFrontImage != null)
                {
                    this.PassportFrontBytes = AppData.member.PassportFrontImage;
                    // Tap is called first, and its image and flag changes are overwritten by the
                    // lines that follow. The end state is the stored image shown with Simple true.
                    Tap("1");
                    IsPassportFrontPhoto = false;
                    IsPassportFrontSimple = true;
                    // The stream factory builds a new MemoryStream on each call, so the image can
                    // be loaded more than once. It reads AppData.member at load time, not the
                    // bytes captured here.
                    this.PassportFrontImage = new CustomStreamImageSource
                    {
                        Key = "PassportFrontImage",
                        Stream = (token) => Task.FromResult((Stream)new MemoryStream(AppData.member.PassportFrontImage))
                    };
                }
                if (AppData.member.PassportAndPeopleImage != null)
                {
                    this.PassportAndPeopleBytes = AppData.member.PassportAndPeopleImage;
                    // "3" is the Tap key for the selfie image; "1" is for the front.
                    Tap("3");
                    IsPassportAndPeoplePhoto = false;
                    IsPassportAndPeopleSimple = true;
                    // This factory reads PassportAndPeopleBytes, so later changes to that property
                    // affect what is loaded.
                    PassportAndPeopleImage = new CustomStreamImageSource
                    {
                        Key = "PassportAndPeopleImage",
                        Stream = (token) => Task.FromResult((Stream)new MemoryStream(PassportAndPeopleBytes))
                    };
                }
            }
        }


        /// <summary>
        /// Clears the displayed image and switches the flags to the Photo state. "1" is for the
        /// front, "3" for the selfie, and any other value does nothing. The byte arrays are left
        /// untouched.
        /// </summary>
        private void Tap(string type)
        {
            if (type == "1")
            {
                PassportFrontImage = null;
                this.IsPassportFrontPhoto = true;
                this.IsPassportFrontSimple = false;

            }
            if (type == "3")
            {
                PassportAndPeopleImage = null;
                this.IsPassportAndPeoplePhoto = true;
                this.IsPassportAndPeopleSimple = false;
            }
        }

        /// <summary>
        /// Picks an image from the gallery; only the "PassportFront" type is stored.
        /// </summary>
        private async void Photo(string type)
        {
            // Ensures a member exists so the picked bytes can be mirrored into it below.
            if (AppData.member == null)
                AppData.member = new Member();

            System.IO.Stream stream = null;

            // iOS uses the platform IPicturePicker; other platforms use the Media plugin, which
            // can report that picking is unsupported.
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
                    CompressionQuality=90,
                    PhotoSize=Plugin.Media.Abstractions.PhotoSize.Medium,
                });

                // A cancelled pick returns no file, leaving stream null.
                if (file != null)
                { stream = file.GetStream(); }
            }

            if (type == "PassportFront")
            {
                if (stream != null)
                {
                    MemoryStream ms = new MemoryStream();
                    // Rewinding requires a seekable stream.
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    if (ms != null)
                    {
                        IsPassportFrontPhoto = false;
                        IsPassportFrontSimple = true;
                        // The bytes are copied out before the MemoryStream is disposed, so the
                        // image factory below depends only on the array.
                        PassportFrontBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        PassportFrontImage = new CustomStreamImageSource()
                        {
                            Key = "PassportFrontImage",
                            Stream = (token) => Task.FromResult((Stream)new MemoryStream(PassportFrontBytes))
                        };
                        FrontMargin = new Thickness(0, 0);

                        // Mirrored so OnNavigatedTo can restore the image when the page is shown
                        // again.
                        AppData.member.PassportFrontImage = PassportFrontBytes;
                    }
                }
                else
                {
                    // Nothing was picked: only the flags switch to the Photo state, and
                    // PassportFrontBytes keeps any earlier image.
                    this.IsPassportFrontPhoto = true;
                    this.IsPassportFrontSimple = false;
                }
            }
        }

        /// <summary>
        /// Opens a camera page for the chosen image type after checking availability and camera
        /// permission. The camera page is told to return here through
        /// AppData.CameraPreviewFinishPage.
        /// </summary>
        private async void Camera(string type)
        {
            // Set before the availability check, so it is in place even when the method returns
            // early.
            AppData.CameraPreviewFinishPage = "IDRScanPassportPage";
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }
                try
                {
                    //請求權限
                    PermissionStatus cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    // Permission is requested only when it is not already granted.
                    if (cameraStatus != PermissionStatus.Granted)
                    { cameraStatus = await Permissions.RequestAsync<Permissions.Camera>(); }

                    if (cameraStatus == PermissionStatus.Granted)
                    {
                        // 身分證登錄此証件類型：
                        // 4：為證件照（正面）
                        // 5：為證件照和自己的合照
                        if (type == "PassportFront")
                        {
                            AppData.ARCPhotoType = 4;
                            // iOS and other platforms use different camera pages; both read
                            // AppData.ARCPhotoType.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("IDRCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("IDRCameraPage");
                            }

                        }
                        else if (type == "PassportAndPeople")
                        {
                            AppData.ARCPhotoType = 5;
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
                catch (Exception e)
                {
                    // Any exception during the permission or navigation steps shows this message
                    // and then opens the app's settings screen.
                    await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");

                    AppInfo.ShowSettingsUI();
                }
            }
        }

        /// <summary>
        /// Sends both images for passport scanning and moves to the pre-registration page with the
        /// resulting PreMember.
        /// </summary>
        private async void Next()
        {
            PreRegisterService service = new PreRegisterService();
            
            try
            {
                // The front image is checked before the selfie, so only the first missing one is
                // reported.
                if (this.PassportFrontBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload Passport Depan");
                    return;
                }
                if (this.PassportAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload Selfie dengan pegang Passport");
                    return;
                }                

                // Holds only the images and session values for now; the name, passport and date
                // fields are filled from the scan result below.
                PreMember preMember = new PreMember()
                {
                    Lang = AppData.Language,
                    DeviceID = AppData.DeviceID,
                    PassportFrontImage = this.PassportFrontBytes,
                    country_id = AppData.CountryId,
                    PassportAndPeopleImage = this.PassportAndPeopleBytes,
                };

                

                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    Result result = await service.ScanPassportAsync(preMember);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // 成功
                            if (result.data != null)
                            {
                                // result.data is turned into JSON text with ToString and read back
                                // as ScanPassportInfo.
                                var scanPassport = JsonConvert.DeserializeObject<ScanPassportInfo>(result.data.ToString());

                                if (scanPassport != null)
                                {

                                    // With no birth date in the scan, today's date is used.
                                    if (scanPassport.dateOfBirth.HasValue)
                                    {
                                        preMember.BirthDay = scanPassport.dateOfBirth.Value;
                                    }
                                    else
                                    {
                                        preMember.BirthDay = DateTime.Now.Date;
                                    }
                                    
                                    preMember.MemberName = scanPassport.fullName;
                                    preMember.FirstName = scanPassport.firstName;
                                    preMember.MidName = scanPassport.midName;
                                    preMember.LastName = scanPassport.lastName;
                                    preMember.Passport = scanPassport.passportNo;
                                    // Example: scanning today sets ToTWDate to the same day one
                                    // year later.
                                    preMember.ToTWDate = DateTime.Now.Date.AddYears(1);

                                    
                                }
                                // Stored even when deserialization produced no object; in that
                                // case none of the scanned fields are set.
                                AppData.PreMember = preMember;

                                await NavigationService.NavigateAsync("IDRPreRegisterPage");
                            }
                            else
                            {
                                // With no data, both dates are set to today; unlike the branch
                                // above, ToTWDate gets no extra year.
                                preMember.BirthDay = DateTime.Now.Date;
                                preMember.ToTWDate = DateTime.Now.Date;

                                AppData.PreMember = preMember;

                                await NavigationService.NavigateAsync("IDRPreRegisterPage");
                            }

                        }
                        else
                        {
                            // 失敗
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

                // Exceptions are shown as their message in an alert; they are not passed to
                // ErrorNotice.
                await DialogService.DisplayAlertAsync(Language.GetString("2"), ex.Message, "Ok");
            }
        }

        private async void Back()
        {            
            // The leading "/" makes Prism reset the navigation stack, so IDRExchangePrePage
            // becomes the root.
            await NavigationService.NavigateAsync("/IDRExchangePrePage");
           
        }


    }

    
}
