/*
 * Takes pictures of both sides of an ARC card from the gallery or the camera, keeps each side as a
 * byte array, and sends both to Data3Service.ScanARCAsync so the card can be read. Photo and
 * Camera fill ARCFrontBytes or ARCBackBytes and replace the matching ImageSource, while Tap only
 * clears a shown image and flips that side's pair of visibility flags. Next needs both arrays set
 * and copies the scan result into a Member. It keeps that member in AppData, saves it under the
 * "AppMember" key and moves to VNDScanPreviewPage, where ScanPreviewPageViewModel reads the same
 * member back.
 */
using BelveVel.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Net.Http;
using Plugin.Media;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using System.IO;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class ScanPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each side has two flags that the code always sets as an opposite pair. Simple is true
        /// with Photo false once a picture is held, and the reverse holds after Tap or a cancelled
        /// gallery pick. Simple starts true here, and the constructor sets Photo to false.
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
        /// Raw front image bytes, null until Photo or Camera succeeds. Next refuses to continue
        /// while this is null, and ARCFrontImage reads this property each time its image is loaded.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }

        private ImageSource arcFrontImage;
        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set { SetProperty(ref arcFrontImage, value); }
        }

        /// <summary>
        /// Back-side counterpart of ARCFrontBytes, with the same null rule in Next.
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
        /// <summary>
        /// PhotoCommand and CameraCommand take "ARCFront" or "ARCBack" as their parameter, while
        /// TapCommand instead takes "1" for the front and "2" for the back.
        /// </summary>
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        public ScanPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = "Registrasi";
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);

            // Placeholder images shown until a picture is stored; Tap clears them and a successful
            // pick replaces them.
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");

            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
        }

        /// <summary>
        /// Clears the shown image of one side and switches its flags to the Photo state. The stored
        /// bytes are left untouched, so Next still accepts a picture taken earlier. Any parameter
        /// other than "1" or "2" does nothing.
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

        /// <summary>
        /// Returns to VNDLoginPage. On iOS major version 12 the page is navigated to relatively,
        /// which pushes it onto the stack. Everywhere else the leading slash makes Prism navigate
        /// absolutely, replacing the navigation stack.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDLoginPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/VNDLoginPage");
                }
            }
            else { await NavigationService.NavigateAsync("/VNDLoginPage"); }
        }

        /// <summary>
        /// Picks a gallery image for the side named by type. Both platform paths end with a stream
        /// or null, and the side is chosen only after the pick, so an unknown type still opens the
        /// picker but stores nothing.
        /// </summary>
        private async void Photo(string type)
        {
            Stream stream = null;
            if (Device.RuntimePlatform == Device.iOS)//iOS
            {
                // iOS goes through the platform IPicturePicker service, which is resolved from
                // DependencyService on every call.
                var streamImg = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
                stream = streamImg;
            }
            else
            {

                //Android
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }
                // Android uses the media plugin with quality 90 and medium size; a cancelled pick
                // returns null and leaves stream null.
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                });

                if (file != null)
                {
                    stream = file.GetStream();
                }
            }



            if (type == "ARCFront")
            {
                if (stream != null)
                {
                    var memoryStream = new MemoryStream();
                    // Rewinding needs a seekable stream, and it makes the copy start from the
                    // first byte even if the stream was already read.
                    stream.Position = 0L;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        // The bytes are kept so that both the displayed image and the later upload
                        // no longer depend on the picker stream.
                        ARCFrontBytes = memoryStream.ToArray();
                        memoryStream.Close();
                        memoryStream.Dispose();
                        // The Stream delegate builds a new MemoryStream over ARCFrontBytes on
                        // every call, so the image can be loaded any number of times. It reads the
                        // property at call time, so it shows whatever bytes are stored then.
                        ARCFrontImage = new CustomStreamImageSource
                        {
                            Key = "ARCFrontImage",
                            Stream = (token) =>
                            {
                                return Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes));
                            }
                        };
                        // A confirmation alert follows the stored front image; Camera shows no
                        // such alert after a capture.
                        await DisplayAlertAsync("1", "Xin vui lòng xác nhận ảnh thẻ cư trú của bạn vừa chụp rõ nét, nếu  bị mờ hoặc chụp không đầy đủ sẽ ảnh hưởng đến thời gian đăng ký hoặc không thể đăng ký thành viên");
                    }
                }
                else
                {
                    // A cancelled pick puts the side back into the Photo state, as Tap does, and
                    // the earlier bytes stay stored.
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }
            else if (type == "ARCBack")
            {
                // Same steps as the front branch, but writing ARCBackBytes and ARCBackImage
                // instead.
                if (stream != null)
                {
                    var memoryStream = new MemoryStream();
                    stream.Position = 0L;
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
                            Stream = (token) =>
                            {
                                return Task.FromResult<Stream>(new MemoryStream(ARCBackBytes));
                            }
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
        }

        /// <summary>
        /// Takes a camera photo for the side named by type. The loading dialog stays up for the
        /// whole method, including any alert, and closes when the using block ends. If no camera is
        /// available, the method stops after an alert.
        /// </summary>
        private async void Camera(string type)//拍照
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                if (Device.RuntimePlatform == Device.iOS)//iOS
                {
                    try
                    {
                        if (type == "ARCFront")//拍照
                        {
                            // The argument 1 or 2 passed to the platform service follows the side,
                            // front or back. A null result leaves the side as it was, without the
                            // flag reset that Photo does on cancel.
                            var frontBytes = await DependencyService.Get<ICameraService>().TakePhoto2Async(1);
                            if (frontBytes != null)
                            {
                                ARCFrontBytes = frontBytes;

                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;
                                ARCFrontImage = new CustomStreamImageSource
                                {
                                    Key = "ARCFrontImage",
                                    Stream = (token) =>
                                    {
                                        return Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes));
                                    }
                                };
                            }
                        }
                        else if (type == "ARCBack")//拍照
                        {
                            var backBytes = await DependencyService.Get<ICameraService>().TakePhoto2Async(2);
                            if (backBytes != null)
                            {
                                ARCBackBytes = backBytes;
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true;
                                ARCBackImage = new CustomStreamImageSource
                                {
                                    Key = "ARCBackImage",
                                    Stream = (token) =>
                                    {
                                        return Task.FromResult<Stream>(new MemoryStream(ARCBackBytes));
                                    }
                                };
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception in the iOS capture leads to this alert, after which the
                        // app's settings page is opened.
                        await DisplayAlertAsync("1", "Xin vui lòng ủy quyền cho Alreren Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                        AppInfo.ShowSettingsUI();
                    }
                }
                else//Android
                {
                    try
                    {
                        // Android checks the camera permission first and asks the user only when
                        // it is not already granted. If permission is still not granted after
                        // asking, the method shows the alert below and takes no picture.
                        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                        if (status != PermissionStatus.Granted)
                        {
                            status = await Permissions.RequestAsync<Permissions.Camera>();
                        }

                        if (status == PermissionStatus.Granted)
                        {
                            if (type == "ARCFront")
                            {
                                // Despite its name, this call returns a byte array, which is
                                // stored as is, without the copy step used in Photo.
                                var frontBytes = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(1);
                                if (frontBytes != null)
                                {
                                    ARCFrontBytes = frontBytes;
                                    IsARCFrontPhoto = false;
                                    IsARCFrontSimple = true;
                                    ARCFrontImage = new CustomStreamImageSource
                                    {
                                        Key = "ARCFrontImage",
                                        Stream = (token) =>
                                        {
                                            return Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes));
                                        }
                                    };
                                }
                            }
                            else if (type == "ARCBack")
                            {
                                var backBytes = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(2);
                                if (backBytes != null)
                                {
                                    ARCBackBytes = backBytes;
                                    IsARCBackPhoto = false;
                                    IsARCBackSimple = true;
                                    ARCBackImage = new CustomStreamImageSource
                                    {
                                        Key = "ARCBackImage",
                                        Stream = (token) =>
                                        {
                                            return Task.FromResult<Stream>(new MemoryStream(ARCBackBytes));
                                        }
                                    };
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "請確認是否有授權");
                        }
                    }
                    catch (Exception e)
                    {
                        // As on iOS, any exception leads to the alert and then to the settings
                        // page.
                        await DisplayAlertAsync("1", "Xin vui lòng ủy quyền cho Alreren Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                        AppInfo.ShowSettingsUI();
                    }
                }
            }
        }

        /// <summary>
        /// Uploads both images for scanning and hands the result to the preview page. Both byte
        /// arrays must be set and are checked front first, so a missing front is reported even when
        /// the back is missing too.
        /// </summary>
        private async void Next()
        {
            Data3Service service = new Data3Service();
            try
            {
                if (ARCFrontBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải mặt trước ảnh thẻ cư trú");
                    return;
                }
                if (ARCBackBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin tải mặt sau ảnh thẻ cư trú");
                    return;
                }
                // Status and FromScan are fixed at 1. Device and language values come from
                // AppData, and the two images go in as the raw bytes.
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
                // The loading dialog covers the request and any alert or navigation that follows,
                // and it closes when the using block ends.
                using (UserDialogs.Instance.Loading("Register...."))
                {
                    Result result = await service.ScanARCAsync(member);
                    if (result != null)
                    {
                        // "0000" is the only success code; any other code shows the server's
                        // message and stays on the page.
                        if (result.code == "0000")
                        {
                            if (result.data != null)
                            {
                                // result.data is read as text with ToString and parsed as
                                // ARCScanInfo. Its fields fill the member's card number, expiry,
                                // birthday and names.
                                ARCScanInfo scanInfo = JsonConvert.DeserializeObject<ARCScanInfo>(result.data.ToString());
                                if (scanInfo != null)
                                {
                                    member.ArcNo = scanInfo.UINo;
                                    member.ArcExpire = scanInfo.dateOfExpiry;
                                    member.BirthDay = scanInfo.dateOfBirth;
                                    member.MemberName = scanInfo.enName;
                                    member.FirstName = scanInfo.firstName;
                                    member.MidName = scanInfo.midName;
                                    member.LastName = scanInfo.lastName;

                                    // A field counts as missing when the number or name is null or
                                    // empty, or when a date's year is 1901 or earlier. For
                                    // example, an expiry left at DateTime's default year 1 fails
                                    // the > 1901 test and adds message 196.
                                    bool memberARCNo = string.IsNullOrEmpty(member.ArcNo);
                                    bool memberArcExpire = member.ArcExpire.Year > 1901;
                                    bool memberBirthDay = member.BirthDay.Year > 1901;
                                    bool memberName = string.IsNullOrEmpty(member.MemberName);
                                    // Each missing field adds its localized message plus a
                                    // newline, so two missing fields give two lines in one alert.
                                    // The alert only warns and does not stop the navigation below.
                                    string alertTxt = "";
                                    if (memberARCNo)
                                    {
                                        alertTxt += Language.GetString("195") + "\n";
                                    }
                                    if (!memberArcExpire)
                                    {
                                        alertTxt += Language.GetString("196") + "\n";
                                    }
                                    if (!memberBirthDay)
                                    {
                                        alertTxt += Language.GetString("197") + "\n";
                                    }
                                    if (memberName)
                                    {
                                        alertTxt += Language.GetString("198") + "\n";
                                    }
                                    if (!string.IsNullOrEmpty(alertTxt))
                                    {
                                        await DisplayAlertAsync("1", alertTxt);
                                    }
                                }
                                // Reached whether or not scanInfo was parsed.
                                // ScanPreviewPageViewModel.Init later reads this member, from
                                // AppData or from the "AppMember" copy.
                                AppData.RegisterPage = 1;
                                AppData.member = member;
                                AppData.SaveObject<Member>("AppMember", AppData.member);
                                await NavigationService.NavigateAsync("VNDScanPreviewPage");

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
            catch (Exception e)
            {
                // Any exception, including a failed request or a JSON parse error, is reported
                // through ErrorNotice.Notice_Guest with the exception message.
                await ErrorNotice.Notice_Guest(DialogService, "2", e.Message, NavigationService);
            }
        }
    }
}
