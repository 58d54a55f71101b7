/*
 * Runs a registration form: it holds the applicant's name parts, ARC number and expiry, phone,
 * passwords, birthday, invite code and three ARC photos. Next validates them and sends a Member to
 * Data6Service.RegisterAsync. Form state is mirrored in the shared AppData.member. Init copies it
 * back into the properties each time the page is navigated to, and Update writes the properties
 * out after each camera capture, before the iOS gallery selfie popup and after a successful
 * registration, so the form survives navigation. Each photo slot can be backed by a server-side
 * name shown from a remote URL, by a local file path or by raw bytes, and each capture resets the
 * sources it replaces. The view must supply scrollView and SignatureFromStream before Init or Next
 * use them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Azure.Core;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace BelveVel.ViewModels.New.Philippines
{
    public class RegisterPageViewModel : ViewModelBase
    {
        #region Property
        /// <summary>
        /// Full display name. Next overwrites it with the trimmed first, middle and last names
        /// joined by single spaces before building the Member.
        /// </summary>
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string firstName;
        public string FirstName
        {
            get { return firstName; }
            set { SetProperty(ref firstName, value); }
        }

        private string midName;
        public string MidName
        {
            get { return midName; }
            set { SetProperty(ref midName, value); }
        }

        private string lastName;
        public string LastName
        {
            get { return lastName; }
            set { SetProperty(ref lastName, value); }
        }

        /// <summary>
        /// Password1 and Password2 are only checked in Next for being non-empty and equal. Both are
        /// also stored in AppData.member, so they come back after navigation.
        /// </summary>
        private string password1;
        public string Password1
        {
            get { return password1; }
            set { SetProperty(ref password1, value); }
        }

        private string password2;
        public string Password2
        {
            get { return password2; }
            set { SetProperty(ref password2, value); }
        }

        /// <summary>
        /// Next accepts only a value of exactly 10 characters that starts with "09", for example
        /// 0912345678. No other check is made on the characters.
        /// </summary>
        private string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        /// <summary>
        /// Next rejects this unless it is exactly 10 characters long.
        /// </summary>
        private string arc;
        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
        }

        /// <summary>
        /// Starts at today. Next rejects that value because it requires the expiry to be more than
        /// 30 whole days away, so the user must change it.
        /// </summary>
        private DateTime arcExpireDate = DateTime.Today;
        public DateTime ArcExpireDate
        {
            get { return arcExpireDate; }
            set { SetProperty(ref arcExpireDate, value); }
        }

        /// <summary>
        /// Defaults to the same calendar day twenty years ago.
        /// </summary>
        private DateTime birthday = DateTime.Today.AddYears(-20);
        public DateTime Birthday
        {
            get { return birthday; }
            set { SetProperty(ref birthday, value); }
        }

        private string address;
        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        private string inviteCode;
        public string InviteCode
        {
            get { return inviteCode; }
            set { SetProperty(ref inviteCode, value); }
        }

        /// <summary>
        /// Set once in the constructor to yyyy/MM/dd and only exposed for binding.
        /// </summary>
        private string dateFormat;
        public string DateFormat
        {
            get { return dateFormat; }
            set { SetProperty(ref dateFormat, value); }
        }

        //ARC正面s
        private bool isARCFrontSimple = true;
        /// <summary>
        /// Each photo slot has a Simple/Photo flag pair. Every place in this class that changes a
        /// pair sets the two to opposite values: Simple true and Photo false once an image is
        /// shown, and the reverse after Tap clears the slot or a pick is cancelled.
        /// </summary>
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

        //ARC背面s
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

        //ARC+人像s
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

        //簽名
        private bool isSignPhoto = true;
        public bool IsSignPhoto
        {
            get { return isSignPhoto; }
            set { SetProperty(ref isSignPhoto, value); }
        }

        //ARC正面
        private byte[] ARCFrontBytes { get; set; }
        /// <summary>
        /// ARCFrontBytes, declared just above, holds the picked or captured bytes that are sent in
        /// the Member. This ImageSource is only what the form displays, and it may instead point at
        /// a remote URL, a local file or the placeholder.
        /// </summary>
        private ImageSource arcFrontImage;
        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set { SetProperty(ref arcFrontImage, value); }
        }

        //ARC背面
        private byte[] ARCBackBytes { get; set; }
        /// <summary>
        /// Same split as the front slot: ARCBackBytes carries the data to send, and this property
        /// holds the preview.
        /// </summary>
        private ImageSource arcBackImage;
        public ImageSource ARCBackImage
        {
            get { return arcBackImage; }
            set { SetProperty(ref arcBackImage, value); }
        }

        //ARC+人像
        private byte[] ARCAndPeopleBytes { get; set; }
        /// <summary>
        /// Same split for the selfie-with-ARC slot: ARCAndPeopleBytes is sent, and this is
        /// displayed.
        /// </summary>
        private ImageSource arcAndPeopleImage;
        public ImageSource ARCAndPeopleImage
        {
            get { return arcAndPeopleImage; }
            set { SetProperty(ref arcAndPeopleImage, value); }
        }

        //簽名
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        /// <summary>
        /// SignatureFromStream, declared just above, is set from outside and invoked by Next to get
        /// the signature bytes. If it is null or throws, Next treats the signature as missing.
        /// Destroy sets it back to null.
        /// </summary>
        public byte[] Signature { get; set; }

        #endregion

        #region Command
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        /// <summary>
        /// Photo and Camera take the slot name ARCFront, ARCBack or ARCAndPeople. Any other value
        /// leaves all three slots unchanged.
        /// </summary>
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        /// <summary>
        /// Tap takes "1", "2" or "3" for the front, back and selfie slots.
        /// </summary>
        public DelegateCommand<string> TapCommand { get; set; }
        #endregion

        #region ScrollView
        /// <summary>
        /// Assigned by the view. Init and Next call ScrollToAsync on it, so it must be set before
        /// the page is navigated to.
        /// </summary>
        public ScrollView scrollView { get; set; }
        #endregion

        #region SignaturePad
        public SignaturePadView signaturePadView { get; set; }
        #endregion

        /// <summary>
        /// Wires the commands and puts bundled placeholder images into all three slots.
        /// </summary>
        public RegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService) :
            base(navigationService, dialogService)
        {
            Title = "Registrasi";
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);

            //預設圖片
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            ARCAndPeopleImage = ImageSource.FromFile("people_old");

            // The Simple flags keep their field default of true. Each pair therefore starts as
            // Simple true and Photo false, the same state as a slot that shows an image.
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;
            DateFormat = "yyyy/MM/dd";

            TapCommand = new DelegateCommand<string>(Tap);
        }

        /// <summary>
        /// Runs Init on every navigation to this page, including returns from other pages. That is
        /// how the form reloads its values from AppData.member.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await Init();
        }


        /// <summary>
        /// Copies every form field and the three byte arrays into AppData.member, which must
        /// already exist (Init creates it). The server-side image names are not touched here,
        /// because Photo and Camera write those straight into AppData.member. Status is always set
        /// to 1.
        /// </summary>
        private void Update()
        {
            AppData.member.ArcNo = ARC;
            AppData.member.Password = Password1;
            AppData.member.Password2 = Password2;
            AppData.member.ArcExpire = ArcExpireDate;
            AppData.member.BirthDay = Birthday;
            AppData.member.Phone = Phone;
            AppData.member.MemberName = Name;
            AppData.member.FirstName = FirstName;
            AppData.member.MidName = MidName;
            AppData.member.LastName =LastName;
            AppData.member.Status = 1;
            AppData.member.Lang = AppData.Language;
            AppData.member.DeviceToken = AppData.DeviceToken;
            AppData.member.DeviceID = AppData.DeviceID;
            AppData.member.InviteCode = InviteCode;
            AppData.member.country_id = AppData.CountryId;

            AppData.member.ARCBackImage = ARCBackBytes;
            AppData.member.ARCFrontImage = ARCFrontBytes;
            AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
        }

        /// <summary>
        /// On first entry, creates AppData.member. Otherwise, restores every field from it, chooses
        /// a preview for each photo slot, and scrolls down to the last slot that has an image.
        /// </summary>
        private async Task Init()
        {
            if (AppData.member == null)
            {
                // Seeded from the properties, which still hold their initial values at this point,
                // so Update has an object to write into later.
                AppData.member = new Member
                {
                    ArcNo = ARC,
                    Password = Password1,
                    ArcExpire = ArcExpireDate,
                    BirthDay = Birthday,
                    Phone = Phone,
                    MemberName = Name,
                    Status = 1,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    InviteCode = InviteCode,
                    country_id = AppData.CountryId
                };
            }

            else
            {
                ARC = AppData.member.ArcNo;
                FirstName = AppData.member.FirstName;
                MidName = AppData.member.MidName;
                LastName = AppData.member.LastName;
                Password1 = AppData.member.Password;
                Password2 = AppData.member.Password2;
                ArcExpireDate = AppData.member.ArcExpire;
                Birthday = AppData.member.BirthDay;
                Phone = AppData.member.Phone;
                Name = AppData.member.MemberName;
                InviteCode = AppData.member.InviteCode;

                ARCFrontBytes = AppData.member.ARCFrontImage;
                ARCBackBytes = AppData.member.ARCBackImage;
                ARCAndPeopleBytes = AppData.member.ARCAndPeopleImage;
                // _switch ends up as the scroll offset of the last slot that has an image, because
                // each later block overwrites it. With only the front image it is 900, with front
                // and selfie it is 1600, and with none it stays 0 and no scroll happens.
                int _switch = 0;

                #region 設定照片
                //ARC正面
                if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                {
                    // A server-side name takes precedence over local bytes. It is appended to a
                    // fixed storage prefix to build the preview URL.
                    string url = "https://storage.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                    ARCFrontImage = ImageSource.FromUri(new Uri(url));
                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    _switch = 900;
                }
                else if (AppData.member.ARCFrontImage != null)
                {
                    // When bytes are present, a stored local file path is preferred for the
                    // preview. Otherwise a fresh MemoryStream over the bytes is opened each time
                    // the ImageSource asks for one.
                    if (!string.IsNullOrEmpty(AppData.member.AndroidFrontImageUrl))
                    {
                        ARCFrontImage = ImageSource.FromFile(AppData.member.AndroidFrontImageUrl);
                    }
                    else
                    {
                        ARCFrontImage = ImageSource.FromStream(() =>
                        {
                            return new System.IO.MemoryStream(ARCFrontBytes);
                        });

                    }

                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    _switch = 900;
                }


                //ARC背面
                if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                {
                    string url = "https://storage.example/tempimage/" + AppData.member.ARCBackImageUrl;
                    ARCBackImage = ImageSource.FromUri(new Uri(url));
                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    _switch = 1250;
                }
                else if (AppData.member.ARCBackImage != null)
                {
                    if (!string.IsNullOrEmpty(AppData.member.AndroidBackImageUrl))
                    {
                        ARCBackImage = ImageSource.FromFile(AppData.member.AndroidBackImageUrl);
                    }
                    else
                    {
                        ARCBackImage = ImageSource.FromStream(() =>
                        {
                            return new System.IO.MemoryStream(ARCBackBytes);
                        });
                    }
                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    _switch = 1250;
                }


                //ARC人像
                if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                {
                    string url = "https://storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                    ARCAndPeopleImage = ImageSource.FromUri(new Uri(url));
                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    _switch = 1600;
                }
                else if (AppData.member.ARCAndPeopleImage != null)
                {
                    if (!string.IsNullOrEmpty(AppData.member.AndroidAndPeopleImageUrl))
                    {
                        ARCAndPeopleImage = ImageSource.FromFile(AppData.member.AndroidAndPeopleImageUrl);
                    }
                    else
                    {
                        ARCAndPeopleImage = ImageSource.FromStream(() =>
                        {
                            return new System.IO.MemoryStream(ARCAndPeopleBytes);
                        });
                    }
                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    _switch = 1600;
                }

                #endregion

                if (_switch > 0)
                {
                    // animated is false, so the restored form jumps straight to the slot.
                    // scrollView must be assigned by now, or this call throws a
                    // NullReferenceException.
                    await scrollView.ScrollToAsync(0, _switch, false);
                }
            }
        }

        /// <summary>
        /// Clears the preview of slot 1, 2 or 3 and sets its flags to Photo true, Simple false. The
        /// bytes and server-side names are left as they were, so Next still finds the earlier image
        /// present.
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
        /// Returns to PHPLoginPage. The leading slash makes Prism navigate absolutely and reset the
        /// navigation stack; iOS devices whose major version is 12 get a relative navigation
        /// instead.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPLoginPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/PHPLoginPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/PHPLoginPage");
            }
        }

        /// <summary>
        /// Picks an image from the gallery, through the IPicturePicker dependency service on iOS or
        /// the Media plugin elsewhere (quality 90, medium size). It copies the image into bytes for
        /// the named slot and clears that slot's server-side name. A cancelled pick leaves stream
        /// null, which puts the slot back into its Photo-true, Simple-false state.
        /// </summary>
        private async void Photo(string type)
        {
            Stream stream = null;
            if (Device.RuntimePlatform == "iOS")
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                // Returns before touching any slot when the platform reports that gallery picking
                // is unsupported.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }

                var item = await CrossMedia.Current.PickPhotoAsync(
                    new PickMediaOptions
                    {
                        CompressionQuality = 90,
                        PhotoSize = PhotoSize.Medium
                    });
                if (item != null)
                {
                    stream = item.GetStream();
                }
            }

            // The slot name selects one of three blocks that differ only in the fields they write.
            if (type == "ARCFront")
            {
                if (stream != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // Rewinds the source before copying, which needs the returned stream to
                    // support seeking.
                    stream.Position = 0;
                    stream.CopyTo(memoryStream);

                    if (memoryStream != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        ARCFrontBytes = memoryStream.ToArray();
                        // Clearing the server-side name stops Init from showing an older camera
                        // upload instead of these bytes the next time the page loads.
                        AppData.member.ARCFrontImageUrl = null;
                        memoryStream.Close();
                        memoryStream.Dispose();
                        // The factory opens a new MemoryStream over ARCFrontBytes on each request,
                        // so the preview can reload after the copy stream above is disposed. It
                        // reads the property when called, so a later replacement of the bytes
                        // changes what it shows.
                        ARCFrontImage = new CustomStreamImageSource() { Key = "ARCFrontImage", Stream = new Func<System.Threading.CancellationToken, Task<Stream>>((System.Threading.CancellationToken token) => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))) };
                        await DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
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
                        AppData.member.ARCBackImageUrl = null;
                        memoryStream.Close();
                        memoryStream.Dispose();
                        ARCBackImage = new CustomStreamImageSource() { Key = "ARCBackImage", Stream = new Func<System.Threading.CancellationToken, Task<Stream>>((System.Threading.CancellationToken token) => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))) };
                        await DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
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
                        AppData.member.ARCAndPeopleImageUrl = null;
                        memoryStream.Close();
                        memoryStream.Dispose();
                        ARCAndPeopleImage = new CustomStreamImageSource() { Key = "ARCAndPeopleImage", Stream = new Func<System.Threading.CancellationToken, Task<Stream>>((System.Threading.CancellationToken token) => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))) };
                        // For the selfie slot on iOS, the form is saved with Update before
                        // CustomPopup opens, so Init can restore it when this page is shown again.
                        // Other platforms just show the clarity reminder.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            Update();
                            await NavigationService.NavigateAsync("CustomPopup");
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "Please make sure your picture is clear. If it is blurred, registration will not be completed.");
                        }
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
        /// Captures a photo for the named slot under a loading indicator, which the using block
        /// dismisses on every exit path. iOS uses ICameraService.TakePhoto3Async, which returns a
        /// name that is stored as the slot's server-side image and shown from the remote URL.
        /// Android asks for camera permission and gets raw bytes from IPicturePicker. Update runs
        /// at the end of both paths, but not after the early camera-unavailable return.
        /// </summary>
        private async void Camera(string type)
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }

                if (Device.RuntimePlatform == "iOS")
                {
                    try
                    {
                        if (type == "ARCFront")
                        {
                            // The code passes 1, 2 and 3 for front, back and selfie, both here and
                            // in the Android calls below.
                            AppData.member.ARCFrontImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(1);
                            if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                            {
                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;
                                // Bytes are cleared both locally and in AppData.member, so the
                                // returned name becomes the slot's only source.
                                ARCFrontBytes = null;
                                AppData.member.ARCFrontImage = null;
                                string url = "https://storage.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                                ARCFrontImage = ImageSource.FromUri(new Uri(url));
                            }
                        }
                        else if (type == "ARCBack")
                        {
                            AppData.member.ARCBackImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(2);
                            if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                            {
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true;
                                ARCBackBytes = null;
                                AppData.member.ARCBackImage = null;
                                string url = "https://storage.example/tempimage/" + AppData.member.ARCBackImageUrl;
                                ARCBackImage = ImageSource.FromUri(new Uri(url));
                            }
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.member.ARCAndPeopleImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(3);
                            if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                            {
                                IsARCAndPeoplePhoto = false;
                                IsARCAndPeopleSimple = true;
                                ARCAndPeopleBytes = null;
                                AppData.member.ARCAndPeopleImage = null;
                                string url = "https://storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                                ARCAndPeopleImage = ImageSource.FromUri(new Uri(url));
                                await NavigationService.NavigateAsync("CustomPopup");
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the iOS capture is handled the same way: the access
                        // message is shown and the app's settings page is opened.
                        await DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");
                        AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    // Checks the camera permission and requests it only when it is not already
                    // granted. If it is still not granted afterwards, no capture is attempted.
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        if (type == "ARCFront")
                        {
                            var frontBytes = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(1);
                            if (frontBytes != null)
                            {
                                // Both the server-side name and the local file path are cleared,
                                // so Init falls back to showing these bytes.
                                ARCFrontBytes = frontBytes;
                                AppData.member.ARCFrontImageUrl = null;
                                AppData.member.AndroidFrontImageUrl = null;
                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;
                                ARCFrontImage = new CustomStreamImageSource() { Key = "ARCFrontImage", Stream = new Func<System.Threading.CancellationToken, Task<Stream>>((System.Threading.CancellationToken token) => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes))) };
                            }

                        }
                        else if (type == "ARCBack")
                        {
                            var backBytes = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(2);
                            if (backBytes != null)
                            {
                                ARCBackBytes = backBytes;
                                AppData.member.ARCBackImageUrl = null;
                                AppData.member.AndroidBackImageUrl = null;
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true;
                                ARCBackImage = new CustomStreamImageSource() { Key = "ARCBackImage", Stream = new Func<System.Threading.CancellationToken, Task<Stream>>((System.Threading.CancellationToken token) => Task.FromResult((Stream)new MemoryStream(ARCBackBytes))) };
                            }
                        }
                        else if (type == "ARCAndPeople")
                        {
                            var andPeopleBytes = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(3);
                            if (andPeopleBytes != null)
                            {
                                ARCAndPeopleBytes = andPeopleBytes;
                                AppData.member.ARCAndPeopleImageUrl = null;
                                AppData.member.AndroidAndPeopleImageUrl = null;
                                IsARCAndPeoplePhoto = false;
                                IsARCAndPeopleSimple = true;
                                ARCAndPeopleImage = new CustomStreamImageSource() { Key = "ARCAndPeopleImage", Stream = new Func<System.Threading.CancellationToken, Task<Stream>>((System.Threading.CancellationToken token) => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes))) };
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "請確認是否有授權");
                    }
                }
                // Saves the form to AppData.member even when nothing was captured, so the stored
                // member matches the form after each capture attempt.
                Update();
            }
        }

        /// <summary>
        /// Checks the form in a fixed order and stops at the first failure with an alert. The order
        /// is first and last name, ARC, phone, passwords, then the three photos, the signature and
        /// the ARC expiry. It then joins the name parts, builds a Member with both the bytes and
        /// the server-side names for each photo, and registers it. On success it stores the login
        /// token and moves to PHPSMSPage.
        /// </summary>
        private async void Next()
        {
            if (string.IsNullOrEmpty(FirstName))
            {
                await DisplayAlertAsync("1", "Please enter the first name");
                return;
            }

            if (string.IsNullOrEmpty(LastName))
            {
                await DisplayAlertAsync("1", "Please enter the last name");
                return;
            }
            
            // ARC and phone failures also scroll the form back to its top.
            if (string.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("1", "69");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if (ARC.Length != 10)
            {
                await DisplayAlertAsync("1", "Please enter the correct ARC number");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if (string.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("1", "70");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if (Phone.Length != 10)
            {
                await DisplayAlertAsync("1", "Please enter the correct Phone (09123456789)");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            // Length was checked first, so Substring(0, 2) always has enough characters here.
            if (Phone.Substring(0, 2) != "09")
            {
                await DisplayAlertAsync("1", "Please enter the phone number starting with '09'");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            var p_09 = @"^[1]+[3,5]+\d{9}";
            var regex_09 = new Regex(p_09);

            var _password = @"^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z]){6,20}$";
            var regexpassword = new Regex(_password);

            if (string.IsNullOrEmpty(Password1))
            {
                await DisplayAlertAsync("1", "Please enter the password");
                return;
            }

            if (Password1 != Password2)
            {
                await DisplayAlertAsync("1", "The passwords do not match");
                return;
            }

            // Any exception from the signature delegate, including invoking a null delegate, is
            // caught and leaves signData null. The check further down then reports the signature
            // as missing.
            byte[] signData = null;
            try
            {
                signData =   await SignatureFromStream();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }

            Data6Service data6Service = new Data6Service();
            try
            {
                // A photo counts as present if it has either a server-side name from the iOS
                // camera or bytes from Photo or the Android camera.
                if (string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl) && ARCFrontBytes == null)
                {
                    await DisplayAlertAsync("2", "Please upload the front phone of ARC ");
                    return;
                }

                if (string.IsNullOrEmpty(AppData.member.ARCBackImageUrl) && ARCBackBytes == null)
                {
                    await DisplayAlertAsync("2", "Please upload the back photo of ARC");
                    return;
                }

                if (string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl) && ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "Please upload the selfie photo with ARC");
                    return;
                }

                if (signData == null)
                {
                    await DisplayAlertAsync("2", "Please sign you name as below");
                    return;
                }

                // Days is the whole-day part of the tick difference, truncated, and the current
                // time of day is included. For example, with the expiry at midnight 31 days after
                // today and the clock at 10:00, the span is 30 days 14 hours. Days is then 30 and
                // the date is rejected, as is any past date.
                TimeSpan min = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);
                if (min.Days <= 30)
                {
                    await DisplayAlertAsync("2", "77");
                    return;
                }

                // For example, first " X ", empty middle and last "Z" give "X Z"; with middle "Y"
                // the result is "X Y Z". FirstName and LastName were checked non-empty above, so
                // the Trim calls have values.
                Name = FirstName.Trim();
                if (!string.IsNullOrEmpty(midName))
                {
                    Name += $" {MidName.Trim()}";
                }
                Name += $" {LastName.Trim()}";

                // The Member also carries SignImage, the server-side photo names and ReferrerUrl.
                // Update does not copy the signature or ReferrerUrl into AppData.member.
                Member member = new Member
                {
                    ArcNo = ARC,
                    Password = Password1,
                    ArcExpire = ArcExpireDate,
                    BirthDay = Birthday,
                    Phone = Phone,
                    MemberName = Name,
                    Status = 1,
                    SignImage = signData,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes,
                    ARCFrontImageUrl= AppData.member.ARCFrontImageUrl,
                    ARCBackImageUrl = AppData.member.ARCBackImageUrl,
                    ARCAndPeopleImageUrl = AppData.member.ARCAndPeopleImageUrl,
                    Lang = AppData.Language,
                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    InviteCode = InviteCode,
                    country_id = AppData.CountryId,

                    FirstName= FirstName,
                    MidName=MidName,
                    LastName=LastName,
                    ReferrerUrl=AppData.ReferrerUrl
                };



                // The loading indicator stays up through the request, the follow-up alerts and the
                // navigation, and is dismissed when the block exits.
                using (UserDialogs.Instance.Loading("Register...."))
                {
                    Result result = await data6Service.RegisterAsync(member);
                    if (result != null)
                    {
                        // Only code 0000 counts as success. Any other code shows the server's
                        // message, and a null result shows a generic error.
                        if (result.code == "0000")
                        {

                            JObject data = result.data as JObject;

                            AppData.Phone = Phone;
                            // data is read as a JObject holding LoginToken and SendStatus. Any
                            // exception raised while reading it falls into the catch at the end.
                            AppData.LoginToken = data["LoginToken"]?.ToString();
                            AppData.DeviceStatus = 1;
                            // A negative SendStatus only adds a warning; the flow still continues
                            // to the SMS page.
                            if ((int)data["SendStatus"] < 0)
                            {
                                await DisplayAlertAsync("1", "This phone number cannot receive the SMS, and please provide another phone number.");
                            }
                            // Stores the submitted values in AppData.member before moving to
                            // PHPSMSPage.
                            Update();
                            await NavigationService.NavigateAsync("PHPSMSPage");
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync(Language.GetString("2"), result.message, "Ok");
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
                // Every exception from the photo checks, the request or the response handling is
                // passed to ErrorNotice.Notice_Guest with its message.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Opens AppData.CustomUrl with Launcher.OpenAsync on Android and does nothing on other
        /// platforms.
        /// </summary>
        private async void Customer()
        {
            if (Device.RuntimePlatform == "Android")
            {
                await Xamarin.Essentials.Launcher.OpenAsync(AppData.CustomUrl);

            }
        }

        /// <summary>
        /// Drops the reference to the view-supplied signature delegate when the view model is
        /// destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            SignatureFromStream = null;
        }
    }
}
