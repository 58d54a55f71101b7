/*
 * Backs a member page that loads the member's data from the server and collects three ARC images
 * (ARCFront, ARCBack, ARCAndPeople), then sends them back as a member update. When the page
 * becomes active, HandleIsActiveTrue loads the member fields through DataService, but only while
 * LoadData is true. Photo and Camera clear LoadData, so reactivating the page after picking an
 * image does not reload the fields and overwrite them. Next sets LoadData again once the server
 * answers. Each image slot is driven by a pair of bool flags, a preview ImageSource and a private
 * byte array, and Next refuses to submit until all three byte arrays are filled.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.ViewModels
{
    public class MemberPageViewModel : ChildViewModelBase
    {
        private string point;
        public string Point
        {
            get { return point; }
            set { SetProperty(ref point, value); }
        }
        private string inviteCode;
        public string InviteCode
        {
            get { return inviteCode; }
            set { SetProperty(ref inviteCode, value); }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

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

        private string phone;

        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        private string arc;

        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
        }

        /// <summary>
        /// Defaults to today, and keeps its current value when HandleIsActiveTrue cannot convert
        /// the server's date.
        /// </summary>
        private DateTime arcExpireDate = DateTime.Today;

        public DateTime ArcExpireDate
        {
            get { return arcExpireDate; }
            set { SetProperty(ref arcExpireDate, value); }
        }


        /// <summary>
        /// Defaults to twenty years before today's date.
        /// </summary>
        private DateTime birthday = DateTime.Today.AddYears(-20);

        public DateTime Birthday
        {
            get { return birthday; }
            set { SetProperty(ref birthday, value); }
        }


        /// <summary>
        /// Each image slot has a Simple/Photo flag pair. The constructor leaves Simple true and
        /// Photo false, Tap flips them, and Photo or Camera set Simple again, restoring Photo when
        /// nothing was picked. The two flags therefore always hold opposite values.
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

        private bool isSignPhoto = true;

        public bool IsSignPhoto
        {
            get { return isSignPhoto; }
            set { SetProperty(ref isSignPhoto, value); }
        }


        /// <summary>
        /// Raw bytes of the image chosen for the ARCFront slot, kept apart from the preview for
        /// upload; Next treats null as a missing image.
        /// </summary>
        private byte[] ARCFrontBytes { get; set; }
        private ImageSource arcFrontImage;

        public ImageSource ARCFrontImage
        {
            get { return arcFrontImage; }
            set { SetProperty(ref arcFrontImage, value); }
        }
        /// <summary>
        /// Raw bytes for the ARCBack slot, filled by Photo or Camera and required by Next.
        /// </summary>
        private byte[] ARCBackBytes { get; set; }
        private ImageSource arcBackImage;

        public ImageSource ARCBackImage
        {
            get { return arcBackImage; }
            set { SetProperty(ref arcBackImage, value); }
        }
        /// <summary>
        /// Raw bytes for the ARCAndPeople slot, filled by Photo or Camera and required by Next.
        /// </summary>
        private byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;

        public ImageSource ARCAndPeopleImage
        {
            get { return arcAndPeopleImage; }
            set { SetProperty(ref arcAndPeopleImage, value); }
        }
        private ImageSource signImage;

        public ImageSource SignImage
        {
            get { return signImage; }
            set { SetProperty(ref signImage, value); }
        }
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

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

        /// <summary>
        /// These label texts are fetched once, when the field is initialised, and are not refreshed
        /// by anything in this class.
        /// </summary>
        private string text25 = Language.GetString("25");

        public string Text25
        {
            get { return text25; }
            set { SetProperty(ref text25, value); }
        }

        private string text26 = Language.GetString("26");

        public string Text26
        {
            get { return text26; }
            set { SetProperty(ref text26, value); }
        }

        private string text27 = Language.GetString("27");

        public string Text27
        {
            get { return text27; }
            set { SetProperty(ref text27, value); }
        }

        private string text28 = Language.GetString("28");

        public string Text28
        {
            get { return text28; }
            set { SetProperty(ref text28, value); }
        }

        private string text29 = Language.GetString("29");

        public string Text29
        {
            get { return text29; }
            set { SetProperty(ref text29, value); }
        }

        private string text30 = Language.GetString("30");

        public string Text30
        {
            get { return text30; }
            set { SetProperty(ref text30, value); }
        }

        private string text31 = Language.GetString("31");

        public string Text31
        {
            get { return text31; }
            set { SetProperty(ref text31, value); }
        }

        private string text32 = Language.GetString("32");

        public string Text32
        {
            get { return text32; }
            set { SetProperty(ref text32, value); }
        }

        private string text62 = Language.GetString("62");

        public string Text62
        {
            get { return text62; }
            set { SetProperty(ref text62, value); }
        }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }
        public DelegateCommand CustomerCommand { get; }
        /// <summary>
        /// Gates the member reload in HandleIsActiveTrue. Photo and Camera set it to false and Next
        /// sets it back to true after a server response.
        /// </summary>
        bool LoadData = true;
        public MemberPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            NextCommand = new DelegateCommand(Next);
            // Both handlers receive every IsActive change, and each one checks IsActive itself.
            // Destroy removes both subscriptions.
            IsActiveChanged += HandleIsActiveTrue;
            IsActiveChanged += HandleIsActiveFalse;
            PhotoCommand = new DelegateCommand<string>(Photo);
            CameraCommand = new DelegateCommand<string>(Camera);
            TapCommand = new DelegateCommand<string>(Tap);
            // Placeholder images loaded by file name. Setting the Photo flags to false leaves each
            // slot's Simple flag at its default of true.
            ARCFrontImage = ImageSource.FromFile("front");
            ARCBackImage = ImageSource.FromFile("back");
            ARCAndPeopleImage = ImageSource.FromFile("people");
            IsARCFrontPhoto = false;
            IsARCBackPhoto = false;
            IsARCAndPeoplePhoto = false;
            // Image1 and Image2 are chosen by AppData.Language. IDR and PHP share the same pair of
            // files and VND uses its own pair; any other value leaves both null.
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
            else if (AppData.Language == (int)Models.Language.Types.PHP)
            {
                Image1 = "a004p.png";
                Image2 = "a004c.png";
            }
        }

        /// <summary>
        /// Picks an existing image for the slot named by type ("ARCFront", "ARCBack" or
        /// "ARCAndPeople"). Any other value still opens the picker but stores nothing.
        /// </summary>
        private async void Photo(string type)
        {
            // Keeps HandleIsActiveTrue from reloading member data when the page becomes active
            // again after the picker closes.
            LoadData = false;
            Stream stream1 = null;

            // iOS reads from the IPicturePicker dependency service, and other platforms use
            // CrossMedia. A cancelled CrossMedia pick returns a null file, which leaves stream1
            // null.
            if (Device.RuntimePlatform == "iOS")
            {
                Stream stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
                stream1 = stream;
            }
            else
            {
                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions(), System.Threading.CancellationToken.None);
                if (file != null)
                {
                    stream1 = file.GetStream();
                }
            }


            // Flags switch to the Simple state first, and the else branch restores the Photo state
            // when nothing was picked; the previous bytes for the slot are left in place.
            if (type == "ARCFront")
            {
                IsARCFrontPhoto = false;
                IsARCFrontSimple = true;
                if (stream1 != null)
                {
                    //保留住 byte 陣列
                    ARCFrontImage = ImageSource.FromStream(() => { return stream1; });
                    // The whole stream is copied into memory for ARCFrontBytes. CopyTo leaves the
                    // stream at its end, so Position is reset because the preview's factory hands
                    // back this same stream object.
                    var memoryStream = new MemoryStream();
                    stream1.CopyTo(memoryStream);
                    stream1.Position = 0;
                    if (memoryStream != null)
                    {
                        ARCFrontBytes = memoryStream.ToArray();
                        memoryStream.Close();
                        memoryStream.Dispose();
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
                IsARCBackPhoto = false;
                IsARCBackSimple = true;
                if (stream1 != null)
                {
                    // Same handling as the ARCFront branch: the preview reuses stream1, and the
                    // rewind after copying lets it read from the beginning.
                    ARCBackImage = ImageSource.FromStream(() => { return stream1; });
                    var memoryStream = new MemoryStream();
                    stream1.CopyTo(memoryStream);
                    stream1.Position = 0;
                    if (memoryStream != null)
                    {
                        ARCBackBytes = memoryStream.ToArray();
                        memoryStream.Close();
                        memoryStream.Dispose();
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
                IsARCAndPeoplePhoto = false;
                IsARCAndPeopleSimple = true;
                if (stream1 != null)
                {
                    // Same handling as the other two slots, storing into ARCAndPeopleBytes.
                    ARCAndPeopleImage = ImageSource.FromStream(() => { return stream1; });
                    var memoryStream = new MemoryStream();
                    stream1.CopyTo(memoryStream);
                    stream1.Position = 0;
                    if (memoryStream != null)
                    {
                        ARCAndPeopleBytes = memoryStream.ToArray();
                        memoryStream.Close();
                        memoryStream.Dispose();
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
        /// Takes a new photo for the slot named by type, using the same type values and flag
        /// handling as Photo. An alert built from language keys "1" and "68" is awaited before the
        /// camera opens.
        /// </summary>
        private async void Camera(string type)
        {
            // As in Photo, stops the member reload when the page becomes active again after the
            // camera.
            LoadData = false;
            var message = Language.GetString("1");
            var message2 = Language.GetString("68");
            await DialogService.DisplayAlertAsync(message, message2, "Ok");
            // A cancelled capture returns null, which sends the chosen slot back to its Photo
            // state.
            MediaFile photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions(), System.Threading.CancellationToken.None);
            if (type == "ARCFront")
            {
                IsARCFrontPhoto = false;
                IsARCFrontSimple = true;
                if (photo != null)
                {
                    var stream = photo.GetStream();
                    if (stream != null)
                    {
                        ARCFrontImage = ImageSource.FromStream(() => { return stream; });
                        var memoryStream = new MemoryStream();
                        stream.CopyTo(memoryStream);
                        // Rewinds after the copy, because the preview factory above returns this
                        // same stream.
                        stream.Position = 0;
                        if (memoryStream != null)
                        {
                            ARCFrontBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
                        }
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
                IsARCBackPhoto = false;
                IsARCBackSimple = true;
                if (photo != null)
                {
                    var stream = photo.GetStream();
                    if (stream != null)
                    {
                        // Unlike the ARCFront branch, this preview factory calls photo.GetStream()
                        // again instead of reusing stream, while the bytes still come from the
                        // first stream.
                        ARCBackImage = ImageSource.FromStream(() => { return photo.GetStream(); });
                        var memoryStream = new MemoryStream();
                        stream.CopyTo(memoryStream);
                        stream.Position = 0;
                        if (memoryStream != null)
                        {
                            ARCBackBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
                        }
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
                IsARCAndPeoplePhoto = false;
                IsARCAndPeopleSimple = true;
                if (photo != null)
                {
                    var stream = photo.GetStream();
                    if (stream != null)
                    {
                        // As in ARCBack, the preview opens its own stream from photo, and the
                        // bytes come from stream.
                        ARCAndPeopleImage = ImageSource.FromStream(() => { return photo.GetStream(); });
                        var memoryStream = new MemoryStream();
                        stream.CopyTo(memoryStream);
                        stream.Position = 0;
                        if (memoryStream != null)
                        {
                            ARCAndPeopleBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            memoryStream.Dispose();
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
        /// Keys "1", "2" and "3" select the ARCFront, ARCBack and ARCAndPeople slots. Each clears
        /// that slot's preview and switches its flags to the Photo state. Any other value changes
        /// nothing.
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

        private void HandleIsActiveFalse(object sender, EventArgs e)
        {
            if (IsActive)
            {
            }
        }

        /// <summary>
        /// Runs on every IsActive change and does nothing unless the page has just become active.
        /// </summary>
        private async void HandleIsActiveTrue(object sender, EventArgs e)
        {
            if (!IsActive)
                return;

            try
            {
                // LoadData is true on first activation and after Next, and false after Photo or
                // Camera.
                if (LoadData)
                {
                    // The loading overlay is disposed when the using block ends, including when
                    // the awaited call throws.
                    using (UserDialogs.Instance.Loading("Loading...."))
                    {
                        DataService DataService = new DataService();
                        Result response = await DataService.LoadMemberAsync(AppData.MemberID, AppData.LoginToken);
                        if (response != null)
                        {
                            // "0000" is treated as success; any other code shows the server's
                            // message.
                            if (response.code == "0000")
                            {
                                // If data is not a JObject, no field is assigned.
                                var data = response.data as JObject;
                                if (data != null)
                                {
                                    // The ?. operator turns a missing key into null, so an absent
                                    // field clears the bound property rather than throwing.
                                    ARC = data["ARC"]?.ToString();
                                    Name = data["MemberName"]?.ToString();
                                    Phone = data["Phone"]?.ToString();
                                    Point = data["Point"]?.ToString();
                                    // If the conversion throws, or yields no value so that .Value
                                    // throws, the exception is swallowed and ArcExpireDate keeps
                                    // its previous value.
                                    try
                                    {
                                        ArcExpireDate = ConvertHelper.ConvertDateTime(data["ARC_Exprie"]?.ToString()).Value;
                                    }
                                    catch
                                    {

                                    }
                                }

                            }
                            else
                            {
                                await DialogService.DisplayAlertAsync("Gagal", response.message, "Ok");
                            }

                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the load, including network failures, ends up in this alert
                // showing its message.
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {

            // HasInitialized makes the body run only once per instance. The only thing it does is
            // set that flag.
            if (HasInitialized)
                return;

            HasInitialized = true;
        }

        public override void Destroy()
        {
            // Unsubscribes both handlers so that IsActive changes no longer reach a destroyed view
            // model.
            IsActiveChanged -= HandleIsActiveTrue;
            IsActiveChanged -= HandleIsActiveFalse;
        }

        /// <summary>
        /// 按下 儲存資料
        /// </summary>
        /// <returns></returns>
        private async void Next()
        {
            DataService DataService = new DataService();
            try
            {

                // All three images must have been picked before anything is sent. Otherwise an
                // alert built from keys "2" and "75" is shown and the method returns.
                if (ARCFrontBytes == null || ARCBackBytes == null || ARCAndPeopleBytes == null)
                {
                    await DisplayAlertAsync("2", "75");
                    return;
                }

                // The request carries only the id, ARC number, expiry date, phone and the three
                // image byte arrays; Name, Birthday and the passwords are not part of it.
                Member member = new Member()
                {
                    id = AppData.MemberID,
                    ArcNo = ARC,
                    ArcExpire = ArcExpireDate,
                    Phone = Phone,
                    ARCFrontImage = ARCFrontBytes,
                    ARCBackImage = ARCBackBytes,
                    ARCAndPeopleImage = ARCAndPeopleBytes
                };

                using (UserDialogs.Instance.Loading("Update...."))
                {
                    Result response = await DataService.UpdateMemberAsync(member);
                    if (response != null)
                    {
                        if (response.code == "0000")
                        {
                            // On success the phone is copied to AppData, and the string form of
                            // response.data is stored as AppData.DeviceToken.
                            AppData.Phone = Phone;
                            AppData.DeviceToken = response.data.ToString();
                            await DisplayAlertAsync("1", "175");
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("1", response.message, "Ok");
                        }
                    }
                    else
                    {
                        await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
                    }
                    // Set after any response that did not throw, so the next activation reloads
                    // the member. An exception skips this line, and LoadData stays as it was.
                    LoadData = true;
                }
            }
            catch (Exception ex)
            {
                // Catches failures from building the request, from the update call, and from
                // reading the response.
                await DialogService.DisplayAlertAsync("Gagal", ex.Message, "Ok");
            }
        }
    }
}
