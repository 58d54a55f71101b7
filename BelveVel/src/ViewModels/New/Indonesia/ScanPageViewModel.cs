/*
 * Lets the user supply front and back images of an ARC card, from the photo library or the camera,
 * and submits them for scanning during registration. Photo and Camera turn the chosen picture into
 * a byte array held in ARCFrontBytes or ARCBackBytes, publish a new image source that reads those
 * bytes, and flip a pair of Simple/Photo flags for that side. Next will not continue until both
 * arrays exist. It then sends them in a Member to ScanARCAsync, copies the recognised fields back
 * into that Member, stores it in AppData and opens the preview page.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;
using Device = Xamarin.Forms.Device;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class ScanPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each side has a pair of flags that the code keeps opposite after the constructor. A
        /// successful pick or capture sets Simple true and Photo false, while Tap or a library pick
        /// that yields no stream sets the reverse.
        /// </summary>
        private bool isARCFrontSimple = true;
        private bool isARCFrontPhoto = true;
        private bool isARCBackSimple = true;
        private bool isARCBackPhoto = true;
        public bool IsARCFrontSimple
        {
            get => isARCFrontSimple;
            set => SetProperty(ref isARCFrontSimple, value);
        }
        public bool IsARCFrontPhoto
        {
            get => isARCFrontPhoto;
            set => SetProperty(ref isARCFrontPhoto, value);
        }
        public bool IsARCBackSimple
        {
            get => isARCBackSimple;
            set => SetProperty(ref isARCBackSimple, value);
        }
        public bool IsARCBackPhoto
        {
            get => isARCBackPhoto;
            set => SetProperty(ref isARCBackPhoto, value);
        }

        /// <summary>
        /// Raw bytes of the chosen front image. The value is null until Photo or Camera succeeds,
        /// and Next stops while it is null. The image sources built below read this property each
        /// time they open a stream, so they use whatever array it holds at that moment.
        /// </summary>
        byte[] ARCFrontBytes { get; set; }
        private ImageSource arcFrontImage;
        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set { this.SetProperty(ref arcFrontImage, value); }
        }

        /// <summary>
        /// Back-side bytes, following the same rules as ARCFrontBytes.
        /// </summary>
        byte[] ARCBackBytes { get; set; }
        private ImageSource arcBackImage;
        public ImageSource ARCBackImage
        {
            get { return arcBackImage; }
            set { this.SetProperty(ref arcBackImage, value); }
        }

        public Prism.Commands.DelegateCommand NextCommand { get; }
        public Prism.Commands.DelegateCommand BackCommand { get; }
        public Prism.Commands.DelegateCommand<string> PhotoCommand { get; }
        public Prism.Commands.DelegateCommand<string> CameraCommand { get; }
        public Prism.Commands.DelegateCommand<string> TapCommand { get; set; }

        /// <summary>
        /// Starts both sides with the images named front_old and back_old, the Simple flags true
        /// and the Photo flags false, which is the same flag state a successful pick leaves.
        /// </summary>
        public ScanPageViewModel(
            Prism.Navigation.INavigationService navigationService,
            Prism.Services.IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Registrasi";
            NextCommand = new Prism.Commands.DelegateCommand(Next);
            BackCommand = new Prism.Commands.DelegateCommand(Back);
            PhotoCommand = new Prism.Commands.DelegateCommand<string>(Photo);
            CameraCommand = new Prism.Commands.DelegateCommand<string>(Camera);
            TapCommand = new Prism.Commands.DelegateCommand<string>(Tap);
            ARCFrontImage = ImageSource.FromFile("front_old");
            ARCBackImage = ImageSource.FromFile("back_old");
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
        }

        /// <summary>
        /// The type is "1" for the front and "2" for the back; any other value changes nothing.
        /// Only the image and the flags change here. The stored bytes stay, so Next still accepts a
        /// side that was tapped after a picture was chosen.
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
        /// Outside iOS the leading slash makes Prism navigate absolutely, replacing the navigation
        /// stack with the login page. On iOS the page is pushed relative to the current stack.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == Device.iOS)
                await NavigationService.NavigateAsync("IDRLoginPage");
            else
                await NavigationService.NavigateAsync("/IDRLoginPage");
        }

        /// <summary>
        /// The type is "ARCFront" or "ARCBack". The picker runs for any value, but other values
        /// leave the picked stream unused. iOS goes through the IPicturePicker dependency; other
        /// platforms use the Media plugin with compression quality 90 and medium photo size.
        /// </summary>
        private async void Photo(string type)
        {
            Stream sourceStream = null;
                        
            if (Device.RuntimePlatform == Device.iOS)
                sourceStream = await DependencyService.Get<Service.IPicturePicker>().GetImageStreamAsync();
            else
            {
                // Without gallery support the method returns before touching either side's state.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }
                var picture = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = PhotoSize.Medium
                });
                // A cancelled pick returns null, which leaves sourceStream null, so the else
                // branch below puts this side into its Photo state.
                if (picture != null)
                {
                    sourceStream = picture.GetStream();
                }
            }

            if (type == "ARCFront")
            {
                if (sourceStream != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // Rewinding makes sure the whole picture is copied from the start of the
                    // stream; setting Position needs a seekable stream.
                    sourceStream.Position = 0;
                    sourceStream.CopyTo(memoryStream);
                    if (memoryStream != null)
                    {
                        IsARCFrontPhoto = false;
                        IsARCFrontSimple = true;
                        // The copied bytes become the stored array. The image source below wraps
                        // them in a fresh MemoryStream on every load, so closing this stream does
                        // not affect it.
                        ARCFrontBytes = memoryStream.ToArray();
                        memoryStream.Close();
                        memoryStream.Dispose();

                        // Opening a new MemoryStream on each request lets the image be loaded more
                        // than once, since every reader starts at position zero.
                        ARCFrontImage = new CustomStreamImageSource { Key = "ARCFrontImage", Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes)) };
                        // Shown after every successful front pick; the back branch shows the same
                        // text.
                        await DisplayAlertAsync("1", "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
                    }
                        
                }
                else
                {
                    // Reached when no stream was obtained. Any bytes stored earlier for this side
                    // remain.
                    IsARCFrontPhoto = true;
                    IsARCFrontSimple = false;
                }
            }
            else if(type == "ARCBack")
            {
                // Mirrors the front branch for the back side, writing ARCBackBytes and
                // ARCBackImage.
                if (sourceStream != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    sourceStream.Position = 0;
                    sourceStream.CopyTo(memoryStream);
                    if (memoryStream != null)
                    {
                        IsARCBackPhoto = false;
                        IsARCBackSimple = true;
                        ARCBackBytes = memoryStream.ToArray();
                        memoryStream.Close();
                        memoryStream.Dispose();

                        ARCBackImage = new CustomStreamImageSource { Key = "ARCBackImage", Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCBackBytes)) };
                        await DisplayAlertAsync("1", "Pastikan untuk cek ulang foto ARC DEPAN dan BELAKANG harus jelas dan tidak buram, karena akan mempengaruhi pengecekkan data anda");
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
        /// A loading dialog covers the whole call, including any alert, and leaving the using block
        /// by return or after a catch disposes it. On both platforms a null capture keeps the
        /// previous bytes, and only a non-null result updates the flags and the image.
        /// </summary>
        private async void Camera(string type)
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                // This check comes before any permission request, so a device without a camera
                // gets only this alert.
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlertAsync("1", "Camera Not Supported");
                    return;
                }
                
                // On iOS the ICameraService dependency is called with no permission check here.
                // Any exception it throws leads to the permission alert and the settings page.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    try
                    {
                        if (type == "ARCFront")
                        {
                            // A cancelled capture returns null and keeps any earlier front image
                            // bytes.
                            ARCFrontBytes = await DependencyService.Get<Service.ICameraService>().TakePhoto2Async(1) ?? ARCFrontBytes;
                            // Also false when the first capture returns null and no earlier bytes
                            // exist, which leaves the side unchanged.
                            if (ARCFrontBytes != null)
                            {
                                IsARCFrontPhoto = false;
                                IsARCFrontSimple = true;
                                ARCFrontImage = new CustomStreamImageSource { Key = "ARCFrontImage", Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes)) };
                            }
                        }
                        else if (type == "ARCBack")
                        {
                            // Passes 2 where the front passes 1. A null result keeps the earlier
                            // back bytes.
                            ARCBackBytes = await DependencyService.Get<Service.ICameraService>().TakePhoto2Async(2) ?? ARCBackBytes;
                            if (ARCBackBytes != null)
                            {
                                IsARCBackPhoto = false;
                                IsARCBackSimple = true;
                                ARCBackImage = new CustomStreamImageSource { Key = "ARCBackImage", Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCBackBytes)) };
                            }
                        }
                    }
                    catch (Exception)
                    {
                        await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");
                        // Opens the app's settings page after the alert.
                        AppInfo.ShowSettingsUI();
                    }
                    
                }
                else
                {
                    try
                    {
                        // The camera permission is requested only when it is not already granted,
                        // and the status after that request decides the branch. Any status other
                        // than Granted falls through to the alert.
                        PermissionStatus status = await CheckStatusAsync<Permissions.Camera>();
                        if (status != PermissionStatus.Granted)
                        {
                            status = await RequestAsync<Permissions.Camera>();
                        }
                        if (status == PermissionStatus.Granted)
                        {
                            if (type == "ARCFront")
                            {
                                // Outside iOS the IPicturePicker dependency captures the photo and
                                // returns bytes. As on iOS, a null result keeps the earlier front
                                // bytes.
                                ARCFrontBytes = await DependencyService.Get<Service.IPicturePicker>().GetImageByCameraStreamAsync(1) ?? ARCFrontBytes;
                                if (ARCFrontBytes != null)
                                {
                                    IsARCFrontPhoto = false;
                                    IsARCFrontSimple = true;
                                    ARCFrontImage = new CustomStreamImageSource { Key = "ARCFrontImage", Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCFrontBytes)) };
                                }
                            }
                            else if (type == "ARCBack")
                            {
                                ARCBackBytes = await DependencyService.Get<Service.IPicturePicker>().GetImageByCameraStreamAsync(2) ?? ARCBackBytes;
                                if (ARCBackBytes != null)
                                {
                                    IsARCBackPhoto = false;
                                    IsARCBackSimple = true;
                                    ARCBackImage = new CustomStreamImageSource { Key = "ARCBackImage", Stream = token => Task.FromResult<Stream>(new MemoryStream(ARCBackBytes)) };
                                }
                            }
                        }
                        else
                        {
                            // Reached when the permission is still not granted after the request.
                            // Unlike the catch blocks, this path does not open the settings page.
                            await DisplayAlertAsync("1", "請確認是否有授權");
                        }
                    }
                    catch (Exception)
                    {
                        await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");
                        AppInfo.ShowSettingsUI();
                    }
                }
            }
           
        }

        /// <summary>
        /// First checks that both sides have bytes, then runs the scan call under a loading dialog.
        /// Only a result with code "0000" and non-null data reaches navigation. Any exception,
        /// including one from deserialising the data, goes to ErrorNotice.Notice_Guest.
        /// </summary>
        private async void Next()
        {
            var _service = new Data3Service();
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

                // Status and FromScan are fixed at 1, and the remaining fields come from AppData.
                // The scanned fields are filled in later on this same object, which is the one
                // that gets saved.
                Member member = new Member()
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
                    var result = await _service.ScanARCAsync(member);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            if (result.data != null)
                            {
                                // result.data is turned back into JSON text with ToString and
                                // parsed as ARCScanInfo. If the parse gives null, the field copy
                                // is skipped, but the member is still saved and the preview page
                                // still opens.
                                ARCScanInfo aRCScanInfo = JsonConvert.DeserializeObject<ARCScanInfo>(result.data.ToString());
                                if (aRCScanInfo != null)
                                {
                                    member.ArcNo = aRCScanInfo.UINo;
                                    member.ArcExpire = aRCScanInfo.dateOfExpiry;
                                    member.BirthDay = aRCScanInfo.dateOfBirth;
                                    member.MemberName = aRCScanInfo.enName;
                                    member.FirstName = aRCScanInfo.firstName;
                                    member.MidName = aRCScanInfo.midName;
                                    member.LastName = aRCScanInfo.lastName;
                                    var isHaveNo = !string.IsNullOrEmpty(member.ArcNo);
                                    // A year of 1901 or earlier counts as missing. An unset date
                                    // such as DateTime.MinValue (year 1) fails the check, while
                                    // any date in 1902 passes.
                                    var isHaveExpire = member.ArcExpire.Year > 1901;
                                    var isHaveBirth = member.BirthDay.Year > 1901;
                                    var isHaveName = !string.IsNullOrEmpty(member.MemberName);
                                    // Collects one localised line per missing field. For example,
                                    // a missing number and birth date give GetString("195") and
                                    // GetString("197"), each followed by a newline. The alert is
                                    // only a notice and does not stop the step.
                                    string msg = "";
                                    if (!isHaveNo)
                                    {
                                        msg += $"{Language.GetString("195")}\n";
                                    }
                                    if (!isHaveExpire)
                                    {
                                        msg += $"{Language.GetString("196")}\n";
                                    }
                                    if (!isHaveBirth)
                                    {
                                        msg += $"{Language.GetString("197")}\n";
                                    }
                                    if (!isHaveName)
                                    {
                                        msg += $"{Language.GetString("198")}\n";
                                    }
                                    if (!string.IsNullOrEmpty(msg))
                                    {
                                        await DisplayAlertAsync("1", msg);
                                    }

                                }
                                // Saving under "AppMember" lets the preview page rebuild its
                                // fields from storage when AppData.member is null.
                                AppData.RegisterPage = 1;
                                AppData.member = member;
                                AppData.SaveObject("AppMember", AppData.member);
                                await NavigationService.NavigateAsync("IDRScanPreviewPage");
                            }
                            else
                                await DisplayAlertAsync("2", "System Error");
                        }
                        else
                            await DisplayAlertAsync("2", result.message);
                    }
                    else
                        await DisplayAlertAsync("2", "System Error");
                }

                
            }
            catch (Exception ex)
            {
                // Any exception from the checks, the service call, parsing or navigation ends
                // here.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }

    }
}
