/*
 * Collects three identity images (card front, card back and a portrait with the card) and submits
 * them for scanning. Images arrive in two ways. Photo picks one from the gallery and stores it
 * directly. Camera records which image is wanted in AppData.ARCPhotoType and navigates to a camera
 * page, after which OnNavigatedTo copies whatever bytes sit on AppData.member into the private
 * byte fields and previews. Next requires all three byte fields and sends them with device and
 * locale data to ScanARCAsync. It then copies the recognised fields into a new Member, warns about
 * fields that could not be read, saves the member to AppData and moves to VNDRegisterPage2.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System.IO;
using RestSharp;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.Vietnam
{
    public class ScanARCPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Thickness(0, -40) means zero left and right and -40 top and bottom; it becomes zero only
        /// after a front image is picked through Photo.
        /// </summary>
        private Thickness _frontMargin = new Thickness(0, -40);
        public Thickness FrontMargin
        {
            get { return _frontMargin; }
            set { SetProperty(ref _frontMargin, value); }
        }

        /// <summary>
        /// Each image has a Simple flag and a Photo flag; after the constructor Simple is true and
        /// Photo is false, and every later change sets the pair to opposite values.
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
        /// The private byte arrays are the data Next uploads; the ImageSource properties are only
        /// previews built from them.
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

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        /// <summary>
        /// Counts scan results reported as invalid on this instance; after two such refusals the
        /// next invalid result is accepted.
        /// </summary>
        public int isValidNumber;

        public ScanARCPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);

            // Placeholder images named front, back and people stay in place until real bytes are
            // loaded.
            ARCFrontImage = ImageSource.FromFile("front");
            ARCBackImage = ImageSource.FromFile("back");
            ARCAndPeopleImage = ImageSource.FromFile("people");

            IsARCAndPeoplePhoto = false;
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;

            // Started without awaiting from the constructor; AppData.RegisterPage is set to 0 only
            // after the service call completes.
            SaveDeviceRegisterInfo();

        }

        private async void SaveDeviceRegisterInfo()
        {
            Data3Service _dataService = new Data3Service();
            await _dataService.SaveDeviceRegisterInfo(0);

            AppData.RegisterPage = 0;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs on every arrival, including the return from the camera page, so any images
            // already held on AppData.member are reloaded each time.
            if (AppData.member != null)
            {
                if (AppData.member.ARCFrontImage != null)
                {
                    ARCFrontBytes = AppData.member.ARCFrontImage;
                    // Tap clears the preview and flips the flags, and the next lines flip them
                    // straight back and assign the captured image, leaving Simple true, Photo
                    // false and the new preview.
                    Tap("1");

                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;

                    // This stream factory reads AppData.member.ARCFrontImage when the image loads,
                    // while the back and portrait factories read the copied byte fields; each call
                    // wraps the array in a fresh MemoryStream, so the source can be loaded
                    // repeatedly.
                    ARCFrontImage = new CustomStreamImageSource
                    {
                        Key = "ARCFrontImage",
                        Stream = (token) => Task.FromResult((Stream)new MemoryStream(AppData.member.ARCFrontImage))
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
                        Stream = (token) => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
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
                        Stream = (token) => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))
                    };
                }
            }
        }

        /// <summary>
        /// Type codes here are "1", "2" and "3", unlike the "ARCFront", "ARCBack" and
        /// "ARCAndPeople" strings used by Photo and Camera; any other value changes nothing.
        /// </summary>
        private void Tap(String type)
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

        private async void Photo(string type)
        {
            Stream stream = null;

            // The member is created up front because a successful pick writes the image bytes onto
            // it.
            if (AppData.member == null)
            {
                AppData.member = new Models.Member();
            }

            // iOS uses the IPicturePicker dependency service and other platforms use the Media
            // plugin; a null file from the plugin leaves stream null.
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

                // Quality 90 and Medium size ask the plugin to re-encode and reduce the picked
                // photo before it is returned.
                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium,
                });

                if (file != null)
                {
                    stream = file.GetStream();
                }
            }

            // Only ARCFront and ARCBack are handled; for any other type, including ARCAndPeople,
            // the picked stream is not used.
            if (type == "ARCFront")
            {
                if (stream != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // Rewinding needs a seekable stream and makes the copy start at the first
                    // byte.
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;

                        // The bytes are copied out before the MemoryStream is disposed, and the
                        // preview factory reads this array rather than the disposed stream.
                        ARCFrontBytes = memoryStream.ToArray();

                        memoryStream.Close();
                        memoryStream.Dispose();

                        ARCFrontImage = new CustomStreamImageSource
                        {
                            Key = "ARCFrontImage",
                            Stream = (token) => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))
                        };

                        // Only the front slot resets its margin.
                        FrontMargin = new Thickness(0, 0);

                        // Writing to AppData.member keeps the image available when OnNavigatedTo
                        // reloads from it later.
                        AppData.member.ARCFrontImage = ARCFrontBytes;

                        await DisplayAlertAsync("1", "Xin vui lòng xác nhận ảnh thẻ cư trú của bạn vừa chụp rõ nét, nếu  bị mờ hoặc chụp không đầy đủ sẽ ảnh hưởng đến thời gian đăng ký hoặc không thể đăng ký thành viên");
                    }


                }
                else
                {
                    // With no stream the slot returns to Photo true and Simple false, and its
                    // image property is left as it was.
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
                            Stream = (token) => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))
                        };

                        AppData.member.ARCBackImage = ARCBackBytes;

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

        private async void Camera(string type)
        {
            // The loading dialog covers the availability check, the permission prompt and the
            // navigation call, and it closes when the block ends.
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                try
                {
                    // Permission is requested only when it is not already granted; a refusal after
                    // the request shows an alert and does nothing else.
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        if (type == "ARCFront")
                        {
                            // 1 is the front, 2 the back and 3 the portrait; these are the same
                            // codes CameraIOSPageViewModel uses to choose which member image a
                            // capture fills.
                            AppData.ARCPhotoType = 1;

                            // Device.RuntimePlatform decides between the iOS camera page and the
                            // general one; the three branches differ only in the type code.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                await NavigationService.NavigateAsync("VNDCameraIOSPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("VNDCameraPage");
                            }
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
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "請確認是否有授權");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the permission or navigation steps shows a camera-access
                    // message and opens the app's settings screen.
                    await DisplayAlertAsync("1", "Xin vui lòng ủy quyền cho Alreren Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");

                    AppInfo.ShowSettingsUI();
                }
            }
        }

        private async void Next()
        {
            Data3Service _dataService = new Data3Service();

            try
            {
                // Checks run in the order front, back, portrait, so only the first missing image
                // is reported.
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

                if (ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "Xin chụp ảnh chân dung của bạn");
                    return;
                }

                // A new Member carries the three images together with device, language and country
                // data; Status 1 and FromScan 1 are sent as fixed values.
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
                    Result result = await _dataService.ScanARCAsync(member);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            if (result.data != null)
                            {
                                // result.data is turned back into JSON text through ToString and
                                // deserialized into ARCScanInfo.
                                ARCScanInfo myDeserializedClass = JsonConvert.DeserializeObject<ARCScanInfo>(result.data.ToString());
                                if (myDeserializedClass != null)
                                {
                                    // Worked example: the first invalid result raises
                                    // isValidNumber from 0 to 1 and stops, and the second raises
                                    // it to 2 and stops. The third passes because 2 < 2 is false,
                                    // so registration continues with whatever fields were read.
                                    if(!myDeserializedClass.isValid && isValidNumber<2)
                                    {
                                        isValidNumber++;
                                        await DisplayAlertAsync("1", "280");
                                        return;
                                    }

                                    member.ArcNo = myDeserializedClass.UINo;
                                    member.ArcExpire = myDeserializedClass.dateOfExpiry;
                                    member.BirthDay = myDeserializedClass.dateOfBirth;
                                    member.MemberName = myDeserializedClass.enName;
                                    member.FirstName = myDeserializedClass.firstName;
                                    member.MidName = myDeserializedClass.midName;
                                    member.LastName = myDeserializedClass.lastName;

                                    bool isArcNo = !String.IsNullOrEmpty(member.ArcNo);

                                    // A year of 1901 or earlier, including DateTime's default year
                                    // 1, counts as unread; for example 0001-01-01 fails this check
                                    // and is replaced with today's date below.
                                    bool isCardExpiry = member.ArcExpire.Year > 1901;
                                    bool isBirthDay = member.BirthDay.Year > 1901;
                                    bool isName = !String.IsNullOrEmpty(member.MemberName);

                                    // A message for each unread field is collected into one string
                                    // and shown in a single alert, and the flow continues to the
                                    // next page regardless.
                                    string strMsg = "";


                                    if (!isArcNo)
                                    {
                                        strMsg += Language.GetString("195") + "\n";
                                    }

                                    if (!isCardExpiry)
                                    {
                                        member.ArcExpire = DateTime.Now.Date;

                                        strMsg += Language.GetString("196") + "\n";
                                    }

                                    if (!isBirthDay)
                                    {
                                        member.BirthDay = DateTime.Now.Date;

                                        strMsg += Language.GetString("197")+ "\n";
                                    }

                                    if (!isName)
                                    {
                                        strMsg += Language.GetString("198") + "\n";
                                    }

                                    if (!String.IsNullOrEmpty(strMsg))
                                    {
                                        await DisplayAlertAsync("1", strMsg);
                                    }
                                }

                                // Also reached when deserialization returned null, in which case
                                // the member is saved without any scanned fields. RegisterPage is
                                // 0 for a logged-in user (HasLogin == 1) and 1 otherwise.
                                if (AppData.HasLogin == 1)
                                {
                                    AppData.RegisterPage = 0;
                                }
                                else
                                {
                                    AppData.RegisterPage = 1;
                                }

                                // The new member replaces AppData.member, dropping any other
                                // fields the previous object held, and is persisted under the key
                                // AppMember.
                                AppData.member = member;
                                AppData.SaveObject("AppMember", AppData.member);

                                await NavigationService.NavigateAsync("VNDRegisterPage2");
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
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }

        private async void Back()
        {
            // The leading slash makes Prism navigate absolutely, replacing the navigation stack
            // with VNDExchangePage instead of going back.
            await NavigationService.NavigateAsync("/VNDExchangePage");
        }
    }
}
