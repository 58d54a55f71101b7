/*
 * Runs a registration form: it binds name, ARC number, phone, passwords, dates, invite code and
 * three document photos (ARC front, ARC back, selfie holding the ARC), checks them and posts a new
 * Member through Data6Service. State is shared through AppData.member. Init either seeds it or
 * restores the form from it each time the page is shown. Photo and Camera store captured images
 * either as byte arrays or as file names on the member, and Update copies the form back before the
 * page navigates away, so the form can be rebuilt when the user returns. The page must assign
 * scrollView and SignatureFromStream, because Init and Next call them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using BelveVel.Service;
using SignaturePad.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Device = Xamarin.Forms.Device;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class RegisterPageViewModel : ViewModelBase
    {
        private string name;
        
        private string password1;

        private string password2;

        private string phone;

        private string arc;

        private string address;

        private string inviteCode;

        /// <summary>
        /// Next reads this field directly. With the default of today the remaining days come out at
        /// zero or less, so the 30-day expiry check fails until the user picks a later date.
        /// </summary>
        private DateTime arcExpireDate = DateTime.Today;

        /// <summary>
        /// Starts the birthday picker twenty years before today.
        /// </summary>
        private DateTime birthday = DateTime.Today.AddYears(-20);

        private string dateFormat;

        /// <summary>
        /// Each document has a Simple/Photo flag pair. Tap, Photo and Camera always set the two
        /// flags to opposite values. The constructor sets both front flags to the Simple-true,
        /// Photo-false state.
        /// </summary>
        private bool isARCFrontSimple = true;
        private bool isARCFrontPhoto = true;
        private ImageSource arcFrontImage;

        private bool isARCBackSimple = true;
        private bool isARCBackPhoto = true;
        private ImageSource arcBackImage;

        private bool isARCAndPeopleSimple = true;
        private bool isARCAndPeoplePhoto = true;
        private ImageSource arcAndPeopleImage;

        /// <summary>
        /// Glyph shown on the first password's reveal toggle. Show1 swaps it between two
        /// private-use characters together with showPassword1.
        /// </summary>
        private string passwordType1 = "\ue965";
        private bool showPassword1 = true;
        private string passwordType2 = "\ue965";
        private bool showPassword2 = true;


        private bool isSignPhoto = true;

        

        /// <summary>
        /// Read once from Language when the view model is built. A later language change does not
        /// refresh it unless the setter is called.
        /// </summary>
        private string text183 = Language.GetString("183");
        

        /// <summary>
        /// Creates the bound commands and shows bundled placeholder images for the three documents.
        /// Init may replace those images once the page is navigated to.
        /// </summary>
        public RegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService) 
            : base(navigationService, dialogService)
        {
            Title = "Registrasi";
            NextCommand= new DelegateCommand(Next);
            BackCommand= new DelegateCommand(Back);
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            ARCAndPeopleImage = ImageSource.FromFile("people_old");

            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;

            // Date format string bound by the view; it is set here rather than at the field so
            // SetProperty raises a change notification.
            DateFormat = "yyyy/MM/dd";

            TapCommand = new DelegateCommand<string>(Tap);

            Show1Command=new DelegateCommand(Show1);
            Show2Command = new DelegateCommand(Show2);

            Open1Command = new DelegateCommand(Open1);
            Open2Command = new DelegateCommand(Open2);
            Open3Command = new DelegateCommand(Open3);
        }
       
        /// <summary>
        /// Runs Init on every arrival at this page, so coming back from CustomPopup or another page
        /// rebuilds the form from AppData.member.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await Init();
        }

        /// <summary>
        /// On the first visit, AppData.member is created from the current property values, which
        /// are still the field defaults (null text and bytes, expiry today). On later visits the
        /// data flows the other way: the member's values are copied into the bound properties, and
        /// each document image is rebuilt from its stored source.
        /// </summary>
        private async Task Init()
        {
            if (AppData.member == null)
            {
                AppData.member = new Member()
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

                // Scroll target for the last document that was restored. Later documents overwrite
                // it, so if the front and back are both present the form scrolls to 1250.
                int y = 0;
                // A server file name takes precedence over stored bytes. The image is then loaded
                // from a fixed base path plus that name.
                if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                {
                    string url = "https://photos.storage.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                    ARCFrontImage = ImageSource.FromUri(new Uri(url));
                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    y = 900;
                }
                else if (AppData.member.ARCFrontImage != null)
                {
                    // If an Android file path exists, it is used only for display. The bytes stay
                    // in ARCFrontBytes for upload.
                    if (!string.IsNullOrEmpty(AppData.member.AndroidFrontImageUrl))
                    {
                        ARCFrontImage = ImageSource.FromFile(AppData.member.AndroidFrontImageUrl);
                    }
                    else
                    {
                        // The factory builds a new MemoryStream each time the image loads, and it
                        // reads ARCFrontBytes at load time rather than now.
                        ARCFrontImage = ImageSource.FromStream(() => new MemoryStream(ARCFrontBytes));
                    }

                    IsARCFrontPhoto = false;
                    IsARCFrontSimple = true;
                    y = 900;
                }

                if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                {
                    string url = "https://photos.storage.example/tempimage/" + AppData.member.ARCBackImageUrl;
                    ARCBackImage = ImageSource.FromUri(new Uri(url));
                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    y = 1250;
                }
                else if (AppData.member.ARCBackImage != null)
                {
                    if (!string.IsNullOrEmpty(AppData.member.AndroidBackImageUrl))
                    {
                        ARCBackImage = ImageSource.FromFile(AppData.member.AndroidBackImageUrl);
                    }
                    else
                    {
                        ARCBackImage = ImageSource.FromStream(() => new MemoryStream(ARCBackBytes));
                    }

                    IsARCBackPhoto = false;
                    IsARCBackSimple = true;
                    y = 1250;
                }

                if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                {
                    string url = "https://photos.storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                    ARCAndPeopleImage = ImageSource.FromUri(new Uri(url));
                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    y = 1600;
                }
                else if (AppData.member.ARCAndPeopleImage != null)
                {
                    if (!string.IsNullOrEmpty(AppData.member.AndroidAndPeopleImageUrl))
                    {
                        ARCAndPeopleImage = ImageSource.FromFile(AppData.member.AndroidAndPeopleImageUrl);
                    }
                    else
                    {
                        ARCAndPeopleImage = ImageSource.FromStream(() => new MemoryStream(ARCAndPeopleBytes));
                    }

                    IsARCAndPeoplePhoto = false;
                    IsARCAndPeopleSimple = true;
                    y = 1600;
                }

                // Scrolls without animation only if at least one photo was restored. scrollView
                // must already be set by the page.
                if (y > 0)
                {
                    await scrollView.ScrollToAsync(0, y, false);
                }
            }
        }

        /// <summary>
        /// Copies the bound fields into AppData.member, including the three byte arrays. The URL
        /// and Android-path fields are not touched here, because Photo and Camera write those
        /// directly on the member. AppData.member must exist, which Init ensures.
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
        /// Flips ShowPassword1 and swaps the toggle glyph in the same step, so the two always
        /// match.
        /// </summary>
        private void Show1()
        {
            if (ShowPassword1)
            {
                ShowPassword1 = false;
                PasswordType1 = "\ue964";
            }
            else
            {
                ShowPassword1 = true;
                PasswordType1 = "\ue965";
            }
        }
        /// <summary>
        /// Same toggle as Show1, applied to the confirmation password.
        /// </summary>
        private void Show2()
        {
            if (ShowPassword2)
            {
                ShowPassword2 = false;
                PasswordType2 = "\ue964";
            }
            else
            {
                ShowPassword2 = true;
                PasswordType2 = "\ue965";
            }
        }

        /// <summary>
        /// Opens a fixed external link through the platform launcher; Open2 and Open3 do the same
        /// with their own links.
        /// </summary>
        private async void Open1()
        {
            await Launcher.OpenAsync("https://bit.ly/3jC0v0M");
        }
        private async void Open2()
        {
            await Launcher.OpenAsync("https://bit.ly/3noHTUd");
        }
        private async void Open3()
        {
            await Launcher.OpenAsync("https://bit.ly/33DNVII");
        }

        /// <summary>
        /// The values "1", "2" and "3" select front, back and selfie. The displayed image is
        /// cleared and the flags return to the capture state, but the bytes and file names are
        /// kept, so Next still accepts the earlier capture. Any other value does nothing.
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
        /// On iOS 12 this pushes IDRLoginPage relatively. Everywhere else the leading slash makes
        /// Prism navigate absolutely, which replaces the navigation stack.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("IDRLoginPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/IDRLoginPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/IDRLoginPage");
            }
        }

        /// <summary>
        /// Picks an existing picture from the gallery. On iOS this goes through the IPicturePicker
        /// dependency service; elsewhere it uses CrossMedia at 90% quality and medium size. type
        /// must be "ARCFront", "ARCBack" or "ARCAndPeople", which are not the same keys Tap uses.
        /// </summary>
        private async void Photo(string type)
        {
            Stream stream = null;

            if (Device.RuntimePlatform == Device.iOS)
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                // If picking is unsupported, the method alerts and returns without changing any
                // document state.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium
                });

                // A cancelled pick leaves stream null. The branches below then put that document
                // back into the capture state.
                if (file != null)
                {
                    stream = file.GetStream();
                }
            }

            

            if (type == "ARCFront")
            {
                if (stream != null)
                {
                    MemoryStream ms = new MemoryStream();
                    // Rewinds the stream before copying so the whole image is read. Copying to a
                    // byte array lets the image outlive the picker's stream.
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    if (ms != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        ARCFrontBytes = ms.ToArray();
                        // Clears any earlier camera upload name, so this document is carried only
                        // by the picked bytes.
                        AppData.member.ARCFrontImageUrl = null;
                        ms.Close();
                        ms.Dispose();
                        // Each load request gets a fresh MemoryStream over the stored bytes. The
                        // Key identifies which document the source belongs to.
                        ARCFrontImage = new CustomStreamImageSource { Key = "ARCFrontImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes)) };

                        // Reminds the user to check that the ARC photos are sharp. The front and
                        // back branches do not call Update, so the new bytes reach AppData.member
                        // only when a later Update runs.
                        await DisplayAlertAsync("1", "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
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
                    MemoryStream ms = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    if (ms != null)
                    {
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackBytes = ms.ToArray();
                        AppData.member.ARCBackImageUrl = null;
                        ms.Close();
                        ms.Dispose();
                        ARCBackImage = new CustomStreamImageSource { Key = "ARCBackImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes)) };
                        await DisplayAlertAsync("1", "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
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
                    MemoryStream ms = new MemoryStream();
                    stream.Position = 0;
                    stream.CopyTo(ms);
                    if (ms != null)
                    {
                        IsARCAndPeoplePhoto = false;
                        IsARCAndPeopleSimple = true;
                        ARCAndPeopleBytes = ms.ToArray();
                        AppData.member.ARCAndPeopleImageUrl = null;
                        ms.Close();
                        ms.Dispose();
                        ARCAndPeopleImage = new CustomStreamImageSource { Key = "ARCAndPeopleImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes)) };
                        
                        // On iOS, Update runs before opening CustomPopup. This matters because
                        // returning to the page triggers Init, which rebuilds the form from
                        // AppData.member.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                             Update();
                             await NavigationService.NavigateAsync("CustomPopup");
                        }
                        else
                        {
                             await DisplayAlertAsync("1", "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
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
        /// Captures a new photo with the camera while a loading dialog is shown; the using block
        /// disposes the dialog on every exit, including early returns. iOS uploads through
        /// ICameraService and gets back a file name. Android gets the bytes back from
        /// IPicturePicker. The numbers 1, 2 and 3 passed to both services match front, back and
        /// selfie.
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

                if (Device.RuntimePlatform == Device.iOS)
                {
                    try
                    {
                        // Checks the camera permission first and asks for it only when it is not
                        // already granted.
                        var alert1 = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();

                        if (alert1 != PermissionStatus.Granted)
                        {
                            alert1 = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                        }

                        if (alert1 != PermissionStatus.Granted)
                        {
                            await DisplayAlertAsync("1", "201");
                            return;

                        }

                        if (type == "ARCFront")
                        {
                            // The returned name is stored even when it is null or empty. In that
                            // case the display and the bytes are left unchanged.
                            AppData.member.ARCFrontImageUrl =
                                await DependencyService.Get<ICameraService>().TakePhoto3Async(1);

                            if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                            {
                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;
                                // Clears the bytes both locally and on the member, so Next and the
                                // Member sent to the server rely only on the uploaded file name.
                                ARCFrontBytes = null;
                                AppData.member.ARCFrontImage = null;
                                string url = "https://photos.storage.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                                ARCFrontImage = ImageSource.FromUri(new Uri(url));
                            }
                        }
                        else if(type == "ARCBack")
                        {
                            AppData.member.ARCBackImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(2);
                            if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                            {
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true;
                                ARCBackBytes = null;
                                AppData.member.ARCBackImage = null;
                                string url = "https://photos.storage.example/tempimage/" + AppData.member.ARCBackImageUrl;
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
                                string url = "https://photos.storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                                ARCAndPeopleImage = ImageSource.FromUri(new Uri(url));
                                // For the selfie on iOS, CustomPopup opens right away. The Update
                                // at the end of Camera runs after this navigation call returns.
                                await NavigationService.NavigateAsync("CustomPopup");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");
                        AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    // The Android branch has no try/catch, so a failure here propagates out of
                    // this async void handler.
                    var alert = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                    if (alert != PermissionStatus.Granted)
                    {
                        alert = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                    }

                    if (alert == PermissionStatus.Granted)
                    {
                        if (type == "ARCFront")
                        {
                            var frontBytes = await DependencyService.Get<IPicturePicker>()
                                .GetImageByCameraStreamAsync(1);
                            if (frontBytes != null)
                            {
                                ARCFrontBytes = frontBytes;
                                AppData.member.ARCFrontImageUrl = null;
                                // Clears the Android display path so that Init falls back to the
                                // new bytes when the page is shown again.
                                AppData.member.AndroidFrontImageUrl = null;
                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;
                                ARCFrontImage = new CustomStreamImageSource { Key = "ARCFrontImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCFrontBytes)) };
                            }
                        }
                        else if(type == "ARCBack")
                        {
                            var backBytes = await DependencyService.Get<IPicturePicker>()
                                .GetImageByCameraStreamAsync(2);

                            if (backBytes != null)
                            {
                                ARCBackBytes = backBytes;
                                AppData.member.ARCBackImageUrl = null;
                                AppData.member.AndroidBackImageUrl = null;
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true;
                                ARCBackImage = new CustomStreamImageSource { Key = "ARCBackImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCBackBytes)) };
                            }
                        }
                        else if (type == "ARCAndPeople")
                        {
                            var andPeopleBytes = await DependencyService.Get<IPicturePicker>()
                                .GetImageByCameraStreamAsync(3);
                            if (andPeopleBytes != null)
                            {
                                ARCAndPeopleBytes = andPeopleBytes;
                                AppData.member.ARCAndPeopleImageUrl = null;
                                AppData.member.AndroidAndPeopleImageUrl = null;
                                IsARCAndPeoplePhoto = false;
                                IsARCAndPeopleSimple = true;
                                ARCAndPeopleImage = new CustomStreamImageSource { Key = "ARCAndPeopleImage", Stream = token => Task.FromResult((Stream)new MemoryStream(ARCAndPeopleBytes)) };
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "201");
                    }
                }

                // Reached on every path that does not return early, including a denied Android
                // permission. It syncs all form values into AppData.member.
                Update();
            }
        }

        /// <summary>
        /// Checks fields in a fixed order: name, ARC, phone, password, matching confirmation,
        /// signature read, the three documents, signature present, then ARC expiry. The first
        /// failure alerts and stops. Only the text-field checks scroll back to the top. When every
        /// check passes, a fresh Member is registered.
        /// </summary>
        private async void Next()
        {
            if (string.IsNullOrEmpty(Name))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan nama");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            if (string.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan no ARC");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            else
            {
                // The ARC number must be exactly 10 characters. Content is not checked here, only
                // length.
                if (ARC.Length != 10)
                {
                    await DisplayAlertAsync("Peringatan", "No ARC kurang lengkap, total jumlah No ARC adalah 10 (2 HURUF + 8 ANGKA), bisa dilihat disebelah kiri atas KARTU ARC");
                    await scrollView.ScrollToAsync(0, 0, true);
                    return;
                }
            }

            if (string.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan nomor telepon");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            else
            {
                // The phone number must be 10 characters and begin with "09". For example,
                // "0912345678" passes, while "912345678" fails on length.
                if (Phone.Length != 10)
                {

                    await DisplayAlertAsync("Peringatan", "No HP yang anda isi tidak sesuai. Silahkan isi no HP contoh 0913456789 (depan harus pakai 09)");
                    await scrollView.ScrollToAsync(0, 0, true);
                    return;
                }


                // Substring is within range here because the length check above has already
                // guaranteed 10 characters.
                if (Phone.Substring(0, 2) != "09")
                {
                    await DisplayAlertAsync("Peringatan", "No HP yang anda isi tidak sesuai. Silahkan isi no HP contoh 0913456789 (depan harus pakai 09)");
                    await scrollView.ScrollToAsync(0, 0, true);
                    return;
                }
            }

            if (string.IsNullOrEmpty(Password1))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan kata sandi");
                return;
            }

            if (Password1 != Password2)
            {
                await DisplayAlertAsync("Peringatan", "Kata sandi tidak sama");
                return;
            }

            // The signature comes from the page-supplied delegate, and any exception is swallowed.
            // A null delegate (not yet set, or cleared by Destroy) or a failed read therefore
            // leaves signData null, and the user sees the "please sign" alert further down.
            byte[] signData = null;

            try
            {
                signData = await SignatureFromStream();
            }
            catch (Exception)
            {
            }

            try
            {
                // Each document counts as supplied if it has either a server file name or local
                // bytes.
                if (string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl) && ARCFrontBytes==null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload ARC Depan");
                    return;
                }

                if (string.IsNullOrEmpty(AppData.member.ARCBackImageUrl) && ARCBackBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload ARC Belakang");
                    return;
                }
                if (string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl) && ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan upload Selfie dengan pegang ARC");
                    return;
                }
                
                if (signData==null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan untuk tanda tangan di kolom putih");
                    return;
                }

                // Whole days until expiry, measured from the current time and truncated toward
                // zero. Example: with expiry at midnight 31 days ahead and the check run at noon
                // today, the span is 30 days 12 hours, H is 30, and the form is rejected.
                TimeSpan Diff_dates = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);
                int H = Diff_dates.Days;

                if (H <= 30)
                {
                    await DisplayAlertAsync("Gagal", "Tanggal kadaluarsa ARC tidak boleh kurang dari 30 hari");
                    return;
                }



                // Builds a fresh Member rather than sending AppData.member. It carries both the
                // bytes and the file names, plus the signature, push token and referrer URL from
                // AppData.
                var mem = new Member()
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
                    ARCFrontImageUrl = AppData.member.ARCFrontImageUrl,
                    ARCBackImageUrl = AppData.member.ARCBackImageUrl,
                    ARCAndPeopleImageUrl = AppData.member.ARCAndPeopleImageUrl,
                    Lang = AppData.Language,

                    DeviceToken = AppData.DeviceToken,
                    DeviceID = AppData.DeviceID,
                    InviteCode = InviteCode,
                    country_id = AppData.CountryId,
                    PushToken = AppData.PushCode,
                    ReferrerUrl = AppData.ReferrerUrl

                };

                

                var client = new Data6Service();
                using (UserDialogs.Instance.Loading("Register...."))
                {
                    // A null response is reported as a system error. Only code "0000" counts as
                    // success; any other code shows the server's message.
                    var res = await client.RegisterAsync(mem);
                    if (res != null)
                    {
                        if (res.code == "0000")
                        {
                            // LoginToken is read with a null-conditional, so a missing key stores
                            // null. SendStatus is cast to int.
                            JObject oo = res.data as JObject;
                            AppData.Phone = Phone;
                            AppData.LoginToken = oo["LoginToken"]?.ToString();
                            AppData.DeviceStatus = 1;
                            int y = (int)oo["SendStatus"];
                            // A negative SendStatus means the SMS could not be sent to this phone.
                            // The user is warned, but the flow still continues to the SMS page.
                            if (y < 0)
                            {
                                await DisplayAlertAsync("1", $"No HP anda masukkan {AppData.Phone} tidak sah atau tidak bisa menerima sms kode verifikasi. Silahkan untuk masukkan no HP lainnya");
                            }

                            // Saves the form into AppData.member before leaving, so returning to
                            // this page restores it through Init.
                            Update();
                            await NavigationService.NavigateAsync("IDRSMSPage");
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
            catch (Exception exception)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", exception.Message, NavigationService);
            }
        }

        /// <summary>
        /// Opens AppData.CustomUrl through the launcher on Android. On other platforms it does
        /// nothing.
        /// </summary>
        private async void Customer()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await Launcher.OpenAsync(AppData.CustomUrl);
            }
        }

        /// <summary>
        /// Drops the page's signature delegate after base cleanup. A Next call after this point
        /// falls into the swallowed exception and ends at the "please sign" alert.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            SignatureFromStream = null;
        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        
        public string Password1
        {
            get { return password1; }
            set { SetProperty(ref password1, value); }
        }

        public string Password2
        {
            get { return password2; }
            set { SetProperty(ref password2, value); }
        }

        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }
      
        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
        }

        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        public DateTime ArcExpireDate
        {
            get { return arcExpireDate; }
            set { SetProperty(ref arcExpireDate, value); }
        }

        public DateTime Birthday
        {
            get { return birthday; }
            set { SetProperty(ref birthday, value); }
        }

        public string InviteCode
        {
            get { return inviteCode; }
            set { SetProperty(ref inviteCode, value); }
        }

        public string DateFormat
        {
            get { return dateFormat; }
            set { SetProperty(ref dateFormat, value); }
        }

        public bool IsARCFrontSimple
        {
            get { return isARCFrontSimple; }
            set { SetProperty(ref isARCFrontSimple, value); }
        }

        public bool  IsARCFrontPhoto
        {
            get { return isARCFrontPhoto; }
            set { SetProperty(ref isARCFrontPhoto, value); }
        }

        /// <summary>
        /// Raw image bytes for the front document. Null means either nothing has been captured yet
        /// or the image exists only as an uploaded file name on AppData.member.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        

        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set { SetProperty(ref arcFrontImage, value); }
        }


        public bool IsARCBackSimple
        {
            get { return isARCBackSimple; }
            set { SetProperty(ref isARCBackSimple, value); }
        }

        public bool IsARCBackPhoto
        {
            get { return isARCBackPhoto; }
            set { SetProperty(ref isARCBackPhoto, value); }
        }

        /// <summary>
        /// Raw bytes for the back document, with the same null meaning as ARCFrontBytes.
        /// </summary>
        private byte[] ARCBackBytes { get; set; }
        

        public ImageSource ARCBackImage
        {
            get { return arcBackImage; }
            set { SetProperty(ref arcBackImage, value); }
        }


        public bool IsARCAndPeopleSimple
        {
            get { return isARCAndPeopleSimple; }
            set { SetProperty(ref isARCAndPeopleSimple, value); }
        }


        public bool IsARCAndPeoplePhoto
        {
            get { return isARCAndPeoplePhoto; }
            set { SetProperty(ref isARCAndPeoplePhoto, value); }
        }

        /// <summary>
        /// Raw bytes for the selfie with the ARC, with the same null meaning as ARCFrontBytes.
        /// </summary>
        private byte[] ARCAndPeopleBytes { get; set; }
        

        public ImageSource ARCAndPeopleImage
        {
            get { return arcAndPeopleImage; }
            set { SetProperty(ref arcAndPeopleImage, value); }
        }
        
        public string PasswordType1
        {
            get { return passwordType1; }
            set { SetProperty(ref passwordType1, value); }
        }

        public bool ShowPassword1
        {
            get { return showPassword1; }
            set { SetProperty(ref showPassword1, value); }
        }

        public string PasswordType2
        {
            get { return passwordType2; }
            set { SetProperty(ref passwordType2, value); }
        }

        public bool ShowPassword2
        {
            get { return showPassword2; }
            set { SetProperty(ref showPassword2, value); }
        }

        public bool IsSignPhoto
        {
            get { return isSignPhoto; }
            set { SetProperty(ref isSignPhoto, value); }
        }

        public string Text183
        {
            get { return text183; }
            set { SetProperty(ref text183, value); }
        }

        public DelegateCommand NextCommand { get; }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand<string> PhotoCommand { get; }
        
        public DelegateCommand<string> CameraCommand { get; }

        public DelegateCommand Show1Command { get; set; }
        public DelegateCommand Show2Command { get; set; }

        public DelegateCommand Open1Command { get; set; }
        public DelegateCommand Open2Command { get; set; }

        public DelegateCommand Open3Command { get; set; }

        public DelegateCommand<string> TapCommand { get; set; }

        /// <summary>
        /// Assigned by the page. Init scrolls it to a restored photo, and Next scrolls it to the
        /// top when a text-field check fails.
        /// </summary>
        public ScrollView scrollView { get; set; }

        public SignaturePadView signaturePadView { get; set; }

        /// <summary>
        /// Supplied by the page to read the drawn signature as bytes. Next invokes it, and Destroy
        /// sets it to null.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }

        public byte[] Signature { get; set; }
    }
}
