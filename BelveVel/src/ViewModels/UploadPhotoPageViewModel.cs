/*
 * Collects up to three ID-card pictures and a signature, then uploads them as a Member. On
 * navigation, Load fills the pictures from AppData.member and asks Data6Service which of the four
 * items the server wants, storing the answers in IsNeedUpdate1 to IsNeedUpdate4 and the card
 * number in ARC. Photo picks a picture from the gallery, and Camera routes to a country-specific
 * camera page. Each stored picture is kept twice: as a byte array for upload and as an ImageSource
 * for display. Next checks that every required item is present, sends everything with
 * UploadPhotoAsync, and on success moves to the language's exchange page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BelveVel.Models;
using Acr.UserDialogs;
using System.IO;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using SignaturePad.Forms;
using Prism.Services;
using Newtonsoft.Json.Linq;
using BelveVel.Service;

using Plugin.Media;
using Plugin.Media.Abstractions;

namespace BelveVel.ViewModels
{
    public class UploadPhotoPageViewModel : ViewModelBase
    {
        #region
        /// <summary>
        /// Page labels are looked up by key through Language.GetString once, when the view model is
        /// built, so a later language change does not refresh them unless the setters are called.
        /// </summary>
        private string text177 = Language.GetString("177");
        public string Text177
        {
            get { return text177; }
            set { SetProperty(ref text177, value); }
        }
        private string text178 = Language.GetString("178");
        public string Text178
        {
            get { return text178; }
            set { SetProperty(ref text178, value); }
        }
        private string text179 = Language.GetString("179");
        public string Text179
        {
            get { return text179; }
            set { SetProperty(ref text179, value); }
        }
        private string text180 = Language.GetString("180");
        public string Text180
        {
            get { return text180; }
            set { SetProperty(ref text180, value); }
        }
        private string text181 = Language.GetString("181");
        public string Text181
        {
            get { return text181; }
            set { SetProperty(ref text181, value); }
        }
        private string text182 = Language.GetString("182");
        public string Text182
        {
            get { return text182; }
            set { SetProperty(ref text182, value); }
        }
        private string text183 = Language.GetString("183");
        public string Text183
        {
            get { return text183; }
            set { SetProperty(ref text183, value); }
        }
        private string text184 = Language.GetString("184");
        public string Text184
        {
            get { return text184; }
            set { SetProperty(ref text184, value); }
        }
        #endregion
        /// <summary>
        /// These flags control which of the four items Next insists on: front, back, picture with
        /// card, and signature. They start true, so every item is required until Load gets a
        /// success reply. Load then sets each one to whether the server sent 1.
        /// </summary>
        private bool isNeedUpdate1 = true;
        public bool IsNeedUpdate1
        {
            get { return isNeedUpdate1; }
            set { SetProperty(ref isNeedUpdate1, value); }
        }
        private bool isNeedUpdate2 = true;
        public bool IsNeedUpdate2
        {
            get { return isNeedUpdate2; }
            set { SetProperty(ref isNeedUpdate2, value); }
        }
        private bool isNeedUpdate3 = true;
        public bool IsNeedUpdate3
        {
            get { return isNeedUpdate3; }
            set { SetProperty(ref isNeedUpdate3, value); }
        }
        private bool isNeedUpdate4 = true;
        public bool IsNeedUpdate4
        {
            get { return isNeedUpdate4; }
            set { SetProperty(ref isNeedUpdate4, value); }
        }
        /// <summary>
        /// Every assignment in this class sets an IsXPhoto flag and its IsXSimple partner to
        /// opposite values. Tap and a pick that returns no stream set Photo true and Simple false.
        /// A stored picture sets Photo false and Simple true.
        /// </summary>
        private bool isARCFrontSimple = true;
        public bool IsARCFrontSimple
        {
            get { return isARCFrontSimple; }
            set { SetProperty(ref isARCFrontSimple, value); }
        }
        private bool isARCFrontPhoto = true;
        public bool IsARCFrontPhoto
        {
            get { return isARCFrontPhoto; }
            set { SetProperty(ref isARCFrontPhoto, value); }
        }
        private bool isARCBackSimple = true;
        public bool IsARCBackSimple
        {
            get { return isARCBackSimple; }
            set { SetProperty(ref isARCBackSimple, value); }
        }
        private bool isARCBackPhoto = true;
        public bool IsARCBackPhoto
        {
            get { return isARCBackPhoto; }
            set { SetProperty(ref isARCBackPhoto, value); }
        }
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
        /// <summary>
        /// IsSignPhoto is never changed in this class and stays true.
        /// </summary>
        private bool isSignPhoto = true;
        public bool IsSignPhoto
        {
            get { return isSignPhoto; }
            set { SetProperty(ref isSignPhoto, value); }
        }

        /// <summary>
        /// Raw bytes of the front picture. Next uploads these and tests them for null when
        /// IsNeedUpdate1 is true. ARCFrontImage is rebuilt from these bytes, never the other way
        /// round.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        private ImageSource arcFrontImage;
        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set { SetProperty(ref arcFrontImage, value); }
        }

        private byte[] ARCBackBytes { get; set; }
        private ImageSource arcBackImage;
        public ImageSource ARCBackImage
        {
            get { return arcBackImage; }
            set { SetProperty(ref arcBackImage, value); }
        }

        private byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;
        public ImageSource ARCAndPeopleImage
        {
            get { return arcAndPeopleImage; }
            set { SetProperty(ref arcAndPeopleImage, value); }
        }

        /// <summary>
        /// Set from outside this class to return the signature as bytes. Next awaits it once per
        /// run and treats a throw, including calling it while unset, as no signature.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public SignaturePadView signaturePadView { get; set; }

        static private byte[] SARCFrontBytes { get; set; }
        static private byte[] SARCBackBytes { get; set; }
        static private byte[] SARCAndPeopleBytes { get; set; }
        static private string SARCFrontUrl { get; set; }
        static private string SARCBackUrl { get; set; }
        static private string SARCAndPeopleUrl { get; set; }

        /// <summary>
        /// Card number from the "arc" field of the load reply. It is null until Load succeeds and
        /// is sent as Member.ArcNo.
        /// </summary>
        private string ARC { get; set; }

        public UploadPhotoPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // Bundled placeholder images are shown until Load or a pick replaces them.
            Title = "Upload Photo";
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            ARCAndPeopleImage = ImageSource.FromFile("people_old");
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;

            // As a command parameter, Tap takes "1", "2" or "3", while Photo and Camera take
            // "ARCFront", "ARCBack" or "ARCAndPeople". Any other parameter changes no picture.
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            NextCommand = new DelegateCommand(Next);

            // Sample images are chosen per language. A language other than IDR, VND or PHP leaves
            // Image1 and Image2 null.
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                Image1 = "a004p.png";
                Image2 = "a004c.png";
            }
            else if (AppData.Language == (int)Models.Language.Types.VND)
            {
                Image1 = "a004p2.png";
                Image2 = "a004c2.png";
            }
            else if (AppData.Language == (int)Models.Language.Types.PHP) {
                Image1 = "a004p3.png";
                Image2 = "a004c3.png";
            }
        }

        /// <summary>
        /// This is async void because it overrides a void hook. The loading dialog stays up until
        /// Load finishes, since the using block ends after the await. An exception that escapes
        /// Load is passed to ErrorNotice.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                try
                {
                    await Load();
                }
                catch (Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                }
            }
        }

        
        private async Task Load()
        {
            
            try
            {
                if (AppData.member != null)
                {
                    // For each stored picture, Tap first clears the slot and the next lines set
                    // the stored state back. The net result is the stored bytes shown with Photo
                    // false and Simple true.
                    if (AppData.member.ARCFrontImage != null)
                    {
                        ARCFrontBytes = AppData.member.ARCFrontImage;
                        Tap("1");
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        // Each call to Stream makes a new MemoryStream over the bytes, so the
                        // image can be loaded again without reusing a read or disposed stream.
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

                // Only result.code "0000" counts as success, both here and in Next, and only then
                // is data read as a JObject.
                Data6Service data4Service = new Data6Service();
                Result result = await data4Service.LoadUpdatePhotoAsync();

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        JObject jObject = result.data as JObject;
                        // Each flag arrives as an integer, and only 1 means required. For example,
                        // is_need_update3 = 0 makes IsNeedUpdate3 false, so Next accepts a missing
                        // picture with card.
                        int updatePhoto1 = (int)jObject["is_need_update1"];
                        int updatePhoto2 = (int)jObject["is_need_update2"];
                        int updatePhoto3 = (int)jObject["is_need_update3"];
                        int updatePhoto4 = (int)jObject["is_need_update4"];

                        ARC = jObject["arc"]?.ToString();
                        
                        IsNeedUpdate1 = updatePhoto1 == 1;
                        IsNeedUpdate2 = updatePhoto2 == 1;
                        IsNeedUpdate3 = updatePhoto3 == 1;
                        IsNeedUpdate4 = updatePhoto4 == 1;

                        // The title and message are keys that ViewModelBase.DisplayAlertAsync
                        // passes through Language.GetString. The server message below goes through
                        // the same lookup.
                        await DisplayAlertAsync("1", "185", "Ok");
                    }
                    else
                    {
                        await DisplayAlertAsync("Error", result.message);
                    }
                }
                else
                {
                    await DisplayAlertAsync("Error", "System Error");
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Clears one picture slot by number ("1" front, "2" back, "3" with card) and sets its
        /// flags to Photo true and Simple false. The byte array is kept, so Next still counts the
        /// earlier picture as present.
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
        /// On iOS the stream comes from the IPicturePicker dependency service. Elsewhere the Media
        /// plugin picks a photo at compression quality 90 and medium size. A null stream, such as a
        /// cancelled pick, puts the slot into the Photo true, Simple false state.
        /// </summary>
        private async void Photo(string type)
        {
            Stream stream = null;

            if (Device.RuntimePlatform == "iOS")
            {
                IPicturePicker picturePicker = DependencyService.Get<IPicturePicker>(DependencyFetchTarget.GlobalInstance);
                stream = await picturePicker.GetImageStreamAsync();
            }
            else
            {

                // This support check runs only on the non-iOS path; the iOS picker is called
                // without it.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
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

            // Each branch copies the whole picked stream into memory so the bytes outlive the
            // picker's stream. Position is reset to 0 first, so the copy starts at the beginning
            // even if the stream was already read.
            if (type == "ARCFront")
            {
                if (stream != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        ARCFrontBytes = memoryStream.ToArray();
                        
                        // The bytes are already in ARCFrontBytes, so closing memoryStream does not
                        // affect the image source, which opens its own stream over the array.
                        memoryStream.Close();
                        memoryStream.Dispose();
                        ARCFrontImage = new CustomStreamImageSource
                        {
                            Key = "ARCFrontImage",
                            Stream = token => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))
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
                if (stream != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackBytes = memoryStream.ToArray();
                       
                        memoryStream.Close();
                        memoryStream.Dispose();
                        ARCBackImage = new CustomStreamImageSource
                        {
                            Key = "ARCBackImage",
                            Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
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
                if (stream != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCAndPeoplePhoto = false;
                        IsARCAndPeopleSimple = true;
                        ARCAndPeopleBytes = memoryStream.ToArray();
                        
                        memoryStream.Close();
                        memoryStream.Dispose();
                        ARCAndPeopleImage = new CustomStreamImageSource
                        {
                            Key = "ARCAndPeopleImage",
                            Stream = token => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))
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
        /// Checks camera availability and permission, then records the wanted picture in
        /// AppData.ARCPhotoType (1 front, 2 back, 3 with card) and this page's name in
        /// AppData.CameraPreviewFinishPage. It then navigates to a page named from the language
        /// prefix and the platform: VND on Android gives "VNDCameraPage", and IDR on iOS gives
        /// "IDRCameraIOSPage". Any language other than VND or IDR uses the PHP prefix.
        /// </summary>
        private async void Camera(string type)
        {
            AppData.CameraPreviewFinishPage = "UploadPhotoPage";
            var countryPageHead = "PHP";
            if (AppData.Language == (int)Models.Language.Types.VND)
            {
                countryPageHead = "VND";
            }
            else if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                countryPageHead = "IDR";
            }

            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await DisplayAlertAsync("1", "Camera Not Supported");
                return;
            }



            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }
                try
                {
                    // Permission is requested only when it is not already granted. A refusal after
                    // the request shows the alert in the else branch.
                    var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();

                    if (status != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                    }
                    if (status == Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        if (type == "ARCFront")
                        {
                            AppData.ARCPhotoType = 1;
                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync(countryPageHead + "CameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync(countryPageHead + "CameraPage");
                            }
                        }
                        else if (type == "ARCBack")
                        {
                            AppData.ARCPhotoType = 2;

                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync(countryPageHead + "CameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync(countryPageHead + "CameraPage");
                            }
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.ARCPhotoType = 3;
                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync(countryPageHead + "CameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync(countryPageHead + "CameraPage");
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
                    // Any exception thrown inside the try shows a message in the current language
                    // and then opens the app's settings screen.
                    if (AppData.Language == (int)Models.Language.Types.IDR)
                    {
                        await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");
                    }
                    else if (AppData.Language == (int)Models.Language.Types.VND)
                    {
                        await DisplayAlertAsync("1", "Xin vui lòng ủy quyền cho Alreren Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");
                    }
                    Xamarin.Essentials.AppInfo.ShowSettingsUI();
                }
            }
        }

        /// <summary>
        /// Reads the signature, checks that each required item is present, builds a Member from the
        /// stored bytes and AppData, and uploads it. A success code leads to navigation; any other
        /// reply shows its message.
        /// </summary>
        private async void Next()
        {

            byte[] signData = null;
            try
            {
                // The signature is fetched before validation. If the delegate is unset or throws,
                // signData stays null and counts as missing when IsNeedUpdate4 is true.
                signData = await SignatureFromStream.Invoke();

            }
            catch (Exception)
            {
            }

            Data6Service data4Service = new Data6Service();

            try
            {
                // The checks run in slot order and return at the first missing item, so each alert
                // names one item. A slot whose flag is false may be sent as null.
                if (IsNeedUpdate1 == true && ARCFrontBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải mặt trước ảnh thẻ cư trú");
                    return;
                }
                if (IsNeedUpdate2 == true && ARCBackBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải mặt sau ảnh thẻ cư trú");
                    return;
                }
                if (IsNeedUpdate3 == true && ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải ảnh chụp cùng thẻ cư trú");
                    return;
                }
                if (IsNeedUpdate4 == true && signData == null)
                {
                    await DisplayAlertAsync("2", "Xin ký tên tiếng Việt");
                    return;
                }


                // Pictures prefilled from AppData.member and never changed are sent as they were
                // stored.
                Member member = new Member()
                {
                    ArcNo = ARC,
                    SignImage = signData,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    country_id = AppData.CountryId
                };




                using (UserDialogs.Instance.Loading("Register...."))
                {
                    Result result = await data4Service.UploadPhotoAsync(member);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // The delegate is dropped after a successful upload, so a second Next
                            // on this instance finds no signature.
                            SignatureFromStream = null;

                            await DisplayAlertAsync(Models.Language.GetString("1"), "186", "Ok");
                            // Paths starting with "/" replace the navigation stack with the
                            // language's exchange page. For any other language, no navigation
                            // happens.
                            if (AppData.Language == (int)Models.Language.Types.IDR)
                            {
                                 await NavigationService.NavigateAsync("/NavigationPage/IDRExchangePage");
                            }
                            else if (AppData.Language == (int)Models.Language.Types.VND)
                            {
                                await NavigationService.NavigateAsync("/NavigationPage/VNDExchangePage");
                            }
                            else if (AppData.Language == (int)Models.Language.Types.PHP)
                            {
                                await NavigationService.NavigateAsync("/NavigationPage/PHPExchangePage");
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
                await ErrorNotice.Notice(DialogService, "2", ex.Message, NavigationService);
            }
        }



        #region Command

        private string image1;
        public string Image1
        {
            get { return image1; }
            set { SetProperty(ref image1, value); }
        }
        private string image2;
        public string Image2
        {
            get { return image2; }
            set { SetProperty(ref image2, value); }
        }

        public DelegateCommand Open1Command { get; set; }
        public DelegateCommand Open2Command { get; set; }
        public DelegateCommand Open3Command { get; set; }

        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        public DelegateCommand NextCommand { get; }


        /// <summary>
        /// Drops the signature delegate when Prism destroys the view model, so this object no
        /// longer refers to it.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            SignatureFromStream = null;
        }
        #endregion
    }
}
