/*
 * Lets the user supply front and back photos of an ARC card, picked from the gallery or taken with
 * the camera, then sends both to the server for scanning and moves on to the preview page. When
 * Photo or Camera gets an image, it stores that side's bytes in ARCFrontBytes or ARCBackBytes,
 * wraps them in an image source for display and flips that side's pair of visibility flags. Tap
 * clears a side's image and flips its flags the other way. Next runs only when both byte arrays
 * are set. It builds a Member from them and from AppData, fills it from the scan result, keeps it
 * in AppData.member, saves it under "AppMember" and then navigates.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using BelveVel.Models;
using BelveVel.Service;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Acr.UserDialogs;

using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class ScanPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each side has a Simple/Photo flag pair. After the constructor, every method that sets
        /// them gives the two opposite values: Simple on and Photo off once a picture is shown, and
        /// the reverse after Tap or an empty gallery pick.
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

        /// <summary>
        /// Raw front image bytes, null until a photo is picked or taken; Next checks this before
        /// registering. The image source lambdas read this property each time they are asked for a
        /// stream, so they hand out the current bytes rather than those held when the source was
        /// created.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }

        private ImageSource arcFrontImage;

        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set { SetProperty(ref arcFrontImage, value); }
        }

        /// <summary>
        /// Back-side counterpart of ARCFrontBytes, with the same null rule and the same use by
        /// Next.
        /// </summary>
        private byte[] ARCBackBytes { get; set; }

        private ImageSource arcBackImage;

        public ImageSource ARCBackImage
        {
            get { return arcBackImage; }
            set { SetProperty(ref arcBackImage, value); }
        }

        public DelegateCommand NextCommand { get; }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand<string> PhotoCommand { get; }

        public DelegateCommand<string> CameraCommand { get; }

        public DelegateCommand<string> TapCommand { get; set; }

        public ScanPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Registrasi";

            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            // Both sides start with images loaded from the named files and with Photo off, so the
            // first state is Simple on with Photo off.
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
        }

        /// <summary>
        /// The parameter is a side code: "1" for the front and "2" for the back; any other value
        /// changes nothing. The side's image is cleared and its flags become Photo on, Simple off,
        /// the same state a cancelled gallery pick produces.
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
        }

        private async void Back()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                // Only iOS major version 12 navigates with the relative name, which pushes the
                // login page onto the current stack. Every other iOS version and every other
                // platform takes the absolute route.
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPLoginPage");
                }
                else
                {
                    //後面斜線表清空
                    await NavigationService.NavigateAsync("/PHPLoginPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/PHPLoginPage");
            }
        }

        /// <summary>
        /// Takes a side name, "ARCFront" or "ARCBack"; any other name reads a stream and then drops
        /// it. On iOS the stream comes from the IPicturePicker dependency service. Elsewhere it
        /// comes from the media plugin's gallery picker.
        /// </summary>
        private async void Photo(string type)
        {
            Stream imageStream = null;

            if (Device.RuntimePlatform == "iOS")
            {
                imageStream = await Xamarin.Forms.DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                //選擇圖片錯誤
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }

                // Quality 90 at medium size; a cancelled pick returns null, leaving imageStream
                // null and leading to the else branches below.
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { CompressionQuality = 90, PhotoSize = PhotoSize.Medium });

                if (file != null)
                {

                    imageStream = file.GetStream();
                }
            }

            if (type == "ARCFront")
            {
                if (imageStream != null)
                {
                    // Rewinding to 0 makes the copy start at the first byte even if the stream was
                    // read before. Setting Position needs a seekable stream; on one that cannot
                    // seek it throws.
                    MemoryStream stream = new MemoryStream();
                    imageStream.Position = 0;
                    imageStream.CopyTo(stream);

                    if (stream != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        // ToArray copies the bytes out before the MemoryStream is disposed, so
                        // disposing it does not affect the stored image.
                        ARCFrontBytes = stream.ToArray();

                        stream.Close();
                        stream.Dispose();

                        // Each load of this source gets a fresh MemoryStream over ARCFrontBytes,
                        // so the image can be decoded again after the copy stream above is closed.
                        ARCFrontImage = new CustomStreamImageSource()
                        {
                            Key = "ARCFrontImage",
                            Stream = token => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))
                        };


                        await DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
                    }
                }
                else
                {
                    // No stream, for example after a cancelled pick, puts the side back into the
                    // Photo on, Simple off state.
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }
            else if (type == "ARCBack")
            {
                if (imageStream != null)
                {
                    MemoryStream stream = new MemoryStream();
                    imageStream.Position = 0;
                    imageStream.CopyTo(stream);

                    if (stream != null)
                    {
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackBytes = stream.ToArray();

                        stream.Close();
                        stream.Dispose();

                        ARCBackImage = new CustomStreamImageSource()
                        {
                            Key = "ARCBackImage",
                            Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
                        };

                        await DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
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
        /// Uses the same side names as Photo. The loading indicator stays up for the whole method,
        /// including alerts and the early return, and goes away when the using block ends.
        /// </summary>
        private async void Camera(string type)
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                //不存在或具有訪問權限的攝影機
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                // iOS takes the photo through the ICameraService dependency service, passing 1 for
                // the front and 2 for the back. Any exception it throws is recorded in num and
                // handled after the try block.
                if (Device.RuntimePlatform == "iOS")
                {
                    int num = 0;
                    try
                    {
                        if (type=="ARCFront")
                        {
                            // A null result, such as from a cancelled capture, falls back to the
                            // bytes already held, so an earlier photo is kept and still shown.
                            ARCFrontBytes = await Xamarin.Forms.DependencyService.Get<ICameraService>().TakePhoto2Async(1) ?? ARCFrontBytes;

                            if (ARCFrontBytes != null)
                            {
                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;

                                ARCFrontImage = new CustomStreamImageSource()
                                {
                                    Key = "ARCFrontImage",
                                    Stream = token => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))
                                };
                            }
                        }
                        else if (type == "ARCBack")
                        {
                            ARCBackBytes = await Xamarin.Forms.DependencyService.Get<ICameraService>().TakePhoto2Async(2) ?? ARCBackBytes;

                            if (ARCBackBytes != null)
                            {
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true; 

                                ARCBackImage = new CustomStreamImageSource()
                                {
                                    Key = "ARCBackImage",
                                    Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
                                };
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, not only a permission failure, leads to the same alert
                        // and the settings screen.
                        num = 1;
                    }

                    if (num == 1)
                    {
                        await DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");

                        // Opens this app's page in the system settings, where camera access can be
                        // granted.
                        AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    int num = 0;

                    // Camera permission is checked first and requested only when it is not already
                    // granted. If it is still not granted, the side keeps its current bytes and an
                    // alert is shown instead.
                    try
                    {
                        //後端照相機使用的權限狀態
                        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                        if (status != PermissionStatus.Granted)
                        {
                            //請求照相機權限
                            status = await Permissions.RequestAsync<Permissions.Camera>();
                        }

                        if (status == PermissionStatus.Granted)
                        {
                            if (type == "ARCFront")
                            {
                                // Same null fallback as on iOS: a null result keeps the earlier
                                // bytes. 1 and 2 again select the front and back.
                                ARCFrontBytes = await Xamarin.Forms.DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(1) ?? ARCFrontBytes;
                               
                                if (ARCFrontBytes != null)
                                {
                                    IsARCFrontPhoto = false;
                                    IsARCFrontSimple = true;

                                    ARCFrontImage = new CustomStreamImageSource()
                                    {
                                        Key = "ARCFrontImage",
                                        Stream = token => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))
                                    };
                                }
                            }
                            else if (type == "ARCBack")
                            {
                                ARCBackBytes = await Xamarin.Forms.DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(2) ?? ARCBackBytes;

                                if (ARCBackBytes != null)
                                {
                                    IsARCBackPhoto = false;
                                    IsARCBackSimple = true;

                                    ARCBackImage = new CustomStreamImageSource()
                                    {
                                        Key = "ARCBackImage",
                                        Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
                                    };
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "請確認是否有授權");
                        }
                    }
                    catch (Exception ex)
                    {
                        num = 1;
                    }

                    if (num == 1)
                    {
                        await DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");

                        AppInfo.ShowSettingsUI();
                    }
                }
            }
        }

        /// <summary>
        /// Both sides must have bytes. The front is checked first, so a user missing both sees only
        /// the front message.
        /// </summary>
        private async void Next()
        {
            Data3Service service = new Data3Service();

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

                // Status and FromScan are fixed at 1; the language, device token, device ID and
                // country come from AppData.
                Member member = new Member
                {
                    Status = 1,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    country_id = AppData.CountryId,
                    FromScan = 1
                };

                using (UserDialogs.Instance.Loading("Register...."))
                {
                    Result result = await service.ScanARCAsync(member);

                    if (result != null)
                    {
                        // Only code "0000" counts as success; any other code shows the server's
                        // message and stays on this page.
                        if (result.code == "0000")
                        {
                            if (result.data != null)
                            {
                                // data is turned back into JSON text with ToString and parsed into
                                // ARCScanInfo.
                                ARCScanInfo info = JsonConvert.DeserializeObject<ARCScanInfo>(result.data.ToString());

                                if (info != null)
                                {
                                    member.ArcNo = info.UINo;
                                    member.ArcExpire = info.dateOfExpiry;
                                    member.BirthDay = info.dateOfBirth;
                                    member.MemberName = info.enName;
                                    member.FirstName = info.firstName;
                                    member.MidName = info.midName;
                                    member.LastName = info.lastName;

                                    bool isARCNo = !String.IsNullOrEmpty(member.ArcNo);
                                    // A year of 1901 or earlier counts as a missing date. A
                                    // default DateTime, whose year is 1, fails the check; a year
                                    // of 1902 passes.
                                    bool isArcExpreg = member.ArcExpire.Year > 1901;
                                    bool isBirthDay = member.BirthDay.Year > 1901;
                                    bool isMemberName = !String.IsNullOrEmpty(member.MemberName);

                                    // Each missing field adds its localized line ending in a
                                    // newline, and all lines appear in one alert. For example, a
                                    // missing number and birthday give two lines.
                                    string warrMessage = "";

                                    if (!isARCNo)
                                        warrMessage += Language.GetString("195") + "\n";

                                    if (!isArcExpreg)
                                        warrMessage += Language.GetString("196") + "\n";

                                    if (!isBirthDay)
                                        warrMessage += Language.GetString("197") + "\n";

                                    if (!isMemberName)
                                        warrMessage += Language.GetString("198") + "\n";

                                    if (!String.IsNullOrEmpty(warrMessage))
                                    {
                                        await DisplayAlertAsync("1", warrMessage);
                                    }
                                }

                                // The member is stored and saved even when fields were reported
                                // missing or info was null, so the preview page can load it from
                                // AppData or from "AppMember".
                                AppData.RegisterPage = 1;
                                AppData.member = member;
                                AppData.SaveObject("AppMember", AppData.member);

                                await NavigationService.NavigateAsync("PHPScanPreviewPage");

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
            catch (Exception err)
            {
                // Any exception, including from the service call or JSON parsing, goes to the
                // guest error notice with its message.
                await ErrorNotice.Notice_Guest(DialogService, "2", err.Message, NavigationService);
            }
        }
    }
}
