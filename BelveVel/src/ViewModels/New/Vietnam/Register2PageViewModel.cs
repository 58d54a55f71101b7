/*
 * Collects the second registration step: a phone number, an invite code, a portrait taken from the
 * gallery or the camera, and a handwritten signature, which it then submits to a registration
 * service. The capture methods write their results into the shared AppData.member through Update,
 * so the values survive the trip to the popup page. Init restores the phone and invite code from
 * that object, or from the stored "AppMember" object, each time the page is shown. The portrait is
 * held either as local bytes or as a server image name in ARCAndPeopleImageUrl, and each capture
 * path clears the other form. Next checks the phone, reads the signature through the view-supplied
 * SignatureFromStream, registers, and on success clears the member and moves to the SMS page.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
     /// <summary>
     /// View model for the second registration page; the view must set scrollView and
     /// SignatureFromStream for Next to scroll and read the signature.
     /// </summary>
     public class Register2PageViewModel : ViewModelBase
     {
          private string phone;
          public string Phone
          {
               get { return phone; }
               set { this.SetProperty(ref phone, value); }
          }

          private string inviteCode;
          public string InviteCode
          {
               get { return inviteCode; }
               set { this.SetProperty(ref inviteCode, value); }
          }

          private string dateFormat;
          public string DateFormat
          {
               get { return dateFormat; }
               set { this.SetProperty(ref dateFormat, value); }
          }

          /// <summary>
          /// Forms a pair with IsARCAndPeoplePhoto that the constructor, Tap and the capture
          /// methods always set to opposite values: Simple true and Photo false once a portrait is
          /// held, and the reverse after Tap or a gallery pick that yields no stream.
          /// </summary>
          private bool isARCAndPeopleSimple = true;
          public bool IsARCAndPeopleSimple
          {
               get { return isARCAndPeopleSimple; }
               set { this.SetProperty(ref isARCAndPeopleSimple, value); }
          }

          private bool isARCAndPeoplePhoto = true;
          public bool IsARCAndPeoplePhoto
          {
               get { return isARCAndPeoplePhoto; }
               set { this.SetProperty(ref isARCAndPeoplePhoto, value); }
          }

          private bool isSignPhoto = true;
          public bool IsSignPhoto
          {
               get { return isSignPhoto; }
               set { this.SetProperty(ref isSignPhoto, value); }
          }

          /// <summary>
          /// Set to false while Next is submitting; every exit of Next after that point sets it
          /// back to true.
          /// </summary>
          private bool isRegister = true;
          public bool IsRegister
          {
               get { return isRegister; }
               set { this.SetProperty(ref isRegister, value); }
          }

          /// <summary>
          /// Local portrait bytes; Update copies them into the member. They are set to null on the
          /// iOS camera path, where only a server image name is kept.
          /// </summary>
          private byte[] ARCAndPeopleBytes { set; get; }
          private ImageSource arcAndPeopleImage;
          public ImageSource ARCAndPeopleImage
          {
               get { return arcAndPeopleImage; }
               set { this.SetProperty(ref arcAndPeopleImage, value); }
          }

          /// <summary>
          /// Supplied by the view and invoked once per Next call. Destroy drops it so the view
          /// model holds no reference to the view.
          /// </summary>
          public Func<Task<Byte[]>> SignatureFromStream { set; get; }
          public Byte[] Signature { set; get; }
          public DelegateCommand NextCommand { get; }
          public DelegateCommand BackCommand { get; }
          public DelegateCommand<String> PhotoCommand { get; }
          public DelegateCommand<String> CameraCommand { get; }
          public DelegateCommand<String> TapCommand { get; set; }
          /// <summary>
          /// Next scrolls this view to the top after each failed phone check so the phone field is
          /// visible again.
          /// </summary>
          public ScrollView scrollView { set; get; }
          public SignaturePad.Forms.SignaturePadView signaturePadView{set;get;}

          /// <summary>
          /// Registers the commands and shows the "people_old" file image as the portrait
          /// placeholder until a photo is captured.
          /// </summary>
          public Register2PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
          {
               Title = "Registrasi";

               this.NextCommand = new DelegateCommand(Next);
               this.BackCommand = new DelegateCommand(Back);
               this.PhotoCommand = new DelegateCommand<String>(Photo);
               this.CameraCommand = new DelegateCommand<String>(Camera);
               this.TapCommand = new DelegateCommand<String>(Tap);
               this.ARCAndPeopleImage = ImageSource.FromFile("people_old");
               this.IsARCAndPeoplePhoto = false;

               this.DateFormat = "yyyy/MM/dd";
               this.TapCommand = new DelegateCommand<String>(Tap);
          }

          /// <summary>
          /// Copies the page values and the app-wide device, language and country values into
          /// AppData.member. It sets Status to 1 and FromScan to 0, but leaves SignImage and
          /// ReferrerUrl alone, since only Next writes those. AppData.member must be non-null here.
          /// </summary>
          private void Update()
          {
               AppData.member.Phone = Phone;
               AppData.member.Status = 1;
               AppData.member.Lang = AppData.Language;
               AppData.member.DeviceToken = AppData.DeviceToken;
               AppData.member.DeviceID = AppData.DeviceID;
               AppData.member.InviteCode = InviteCode;
               AppData.member.country_id = AppData.CountryId;
               // Overwrites the member's bytes with the local copy, null included, which is why
               // the iOS camera path clears both copies together.
               AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;
               AppData.member.FromScan = 0;
          }

          /// <summary>
          /// Ignores its argument; it removes the preview and flips the flags back to the no-photo
          /// state.
          /// </summary>
          private void Tap(string type)
          {
               ARCAndPeopleImage = null;
               IsARCAndPeoplePhoto = true;
               IsARCAndPeopleSimple = false;
          }

          /// <summary>
          /// On iOS 12 this pushes the scan preview page relatively. Everywhere else the leading
          /// "/" makes Prism reset the navigation stack to that page.
          /// </summary>
          private async void Back()
          {
               if (Device.RuntimePlatform == "iOS")
               {
                    if (DeviceInfo.Version.Major == 12)
                    {
                         await NavigationService.NavigateAsync("VNDScanPreviewPage");
                    }
                    else
                    {
                         await NavigationService.NavigateAsync("/VNDScanPreviewPage");
                    }
               }
               else
               {
                    await NavigationService.NavigateAsync("/VNDScanPreviewPage");
               }
          }

          /// <summary>
          /// Gets a picture stream from the platform picker on iOS, or from the Media plugin
          /// elsewhere. Only the "ARCAndPeople" type stores a portrait; any other type only ends
          /// with Update.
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
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                         await this.DisplayAlertAsync("1", "Photos Not Supported");
                         return;
                    }

                    // Compression quality 90 with MaxWidthHeight sizing. If the user picks
                    // nothing, file is null and stream stays null.
                    var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                         CompressionQuality = 90,
                         PhotoSize = PhotoSize.MaxWidthHeight
                    });

                    if (file != null)
                    {
                         stream = file.GetStream();
                    }
               }

               if (type == "ARCAndPeople")
               {
                    if (stream != null)
                    {
                         MemoryStream memoryStream = new MemoryStream();
                         // Rewinds before copying so the whole image is read, even if the stream
                         // was already read; this needs a seekable stream.
                         stream.Position = 0;
                         stream.CopyTo(memoryStream);

                         if (memoryStream != null)
                         {
                              IsARCAndPeoplePhoto = false;
                              IsARCAndPeopleSimple = true;

                              // Keeps the bytes and clears both server image names, so Next and
                              // the member treat these bytes as the portrait.
                              ARCAndPeopleBytes = memoryStream.ToArray();
                              AppData.member.ARCAndPeopleImageUrl = null;
                              AppData.member.AndroidAndPeopleImageUrl = null;
                              memoryStream.Close();
                              memoryStream.Dispose();
                              // Each time the preview asks for its stream it gets a new
                              // MemoryStream over the same array, so the image can be redrawn
                              // after the first stream is disposed.
                              ARCAndPeopleImage = new CustomStreamImageSource()
                              {
                                   Key = "ARCAndPeopleImage",
                                   Stream = token => Task.FromResult((Stream)(new MemoryStream(ARCAndPeopleBytes)))
                              };

                              // iOS calls Update before opening CustomPopup so the member already
                              // holds the new portrait while the popup is shown. Android shows a
                              // confirmation alert instead.
                              if (Device.RuntimePlatform == "iOS")
                              {
                                   Update();
                                   await NavigationService.NavigateAsync("CustomPopup");
                              }
                              else
                              {
                                   await this.DisplayAlertAsync("1", "Xin vui lòng xác nhận ảnh thẻ cư trú của bạn vừa chụp rõ nét, nếu  bị mờ hoặc chụp không đầy đủ sẽ ảnh hưởng đến thời gian đăng ký hoặc không thể đăng ký thành viên");
                              }
                         }
                    }
                    else
                    {
                         // A picker that returned no stream puts the page back into the no-photo
                         // state, but ARCAndPeopleBytes still keeps any earlier portrait.
                         IsARCAndPeoplePhoto = true;
                         IsARCAndPeopleSimple = false;
                    }
               }

               // Runs on every path through Photo, so the member always ends up with the bytes
               // held at this point, whether they are new, earlier or null.
               Update();
          }

          /// <summary>
          /// The loading dialog stays up for the whole capture, including the alerts. The "return"
          /// statements inside the using block skip the final Update.
          /// </summary>
          private async void Camera(string type)
          {
               using (UserDialogs.Instance.Loading("Loading....")) {
                   if (!CrossMedia.Current.IsCameraAvailable)
                   {
                       await this.DisplayAlertAsync("1", "Camera Not Supported");
                       return;
                   }
                   if (Device.RuntimePlatform == "iOS")
                   {
                       try
                       {
                           if (type == "ARCAndPeople")
                           {
                               // pickedImage is the same object as AppData.member, so the name
                               // returned by the camera service is stored on the member at once.
                               var pickedImage = AppData.member;
                               var image = await DependencyService.Get<ICameraService>()
                                                                     .TakePhoto3Async(3);
                               pickedImage.ARCAndPeopleImageUrl = image;
                    
                               // The camera service returns a server image name; if it is empty,
                               // the flags, preview and bytes are left unchanged.
                               if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                               {
                                   // The preview and the face check both use a URL built from a
                                   // fixed base followed by the returned name.
                                   var blobUrl = "https://images.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                                   try{
                                         var data3Service = new Data3Service();
                                         var result = await data3Service.CheckFaceMaskByUrlAsync(blobUrl);
                                         if (result != null){
                                              if (result.code == "0000"){
                                                   var data = result.data as JObject;

                                                   // A photo is rejected only when the check answers
                                                   // code "0000" with isOK false. Then the name is
                                                   // cleared and the server message is shown. A null
                                                   // result, any other code, or an exception inside the
                                                   // check accepts the photo.
                                                   if (data.ContainsKey("isOK") && !(Boolean)data["isOK"]){
                                                        AppData.member.ARCAndPeopleImageUrl = null;
                                                        await this.DisplayAlertAsync("1", result.message);
                                                        return;
                                                   }
                                              }   
                                         }
                                    }catch{}

                                    IsARCAndPeoplePhoto = false;
                                    IsARCAndPeopleSimple = true;
                    
                                    // The portrait is held as a server image name on this path.
                                    // The member's byte copy and the local bytes are cleared here,
                                    // so Update at the next step does not bring earlier bytes
                                    // back.
                                    AppData.member.ARCAndPeopleImage = null;
                                    // Both byte copies are cleared because this path stores the
                                    // portrait only as a server image name.
                                    ARCAndPeopleBytes = null;
                                    ARCAndPeopleImage = ImageSource.FromUri(new Uri(blobUrl));
                    
                                    Update();
                                    await NavigationService.NavigateAsync("CustomPopup");
                               }
                           }
                       }
                       catch (Exception ex)
                       {
                           // Any exception from the iOS capture path lands here. The alert is
                           // followed by opening the app's system settings page.
                           await this.DisplayAlertAsync("1", "Xin vui lòng ủy quyền cho Alreren Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                           AppInfo.ShowSettingsUI();
                       }
                   }
                   else
                   {
                       // Requests camera permission only when it is not already granted. Capture
                       // then proceeds only if the final status is Granted.
                       var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                       if (status != PermissionStatus.Granted)
                       {
                           status = await Permissions.RequestAsync<Permissions.Camera>();
                       }
                       if (status == PermissionStatus.Granted)
                       {
                           if (type == "ARCAndPeople")
                           {
                               // The picker returns the photo's bytes directly; a null result
                               // leaves the current portrait untouched.
                               var cameraBytes = await DependencyService.Get<IPicturePicker>()
                                                                        .GetImageByCameraStreamAsync(3);
                                if (cameraBytes != null)
                                {
                                    // 人臉檢測
                                    try {
                                         var data3Service = new Data3Service();
                                         var result = await data3Service.CheckFaceMaskByByteAsync(cameraBytes);
                                         if (result != null){
                                              if (result.code == "0000"){
                                                   var data = result.data as JObject;

                                                   // Same rejection rule as the iOS path. Here nothing
                                                   // needs clearing, because the bytes are only stored
                                                   // after the check passes.
                                                   if (data.ContainsKey("isOK") && !(Boolean)data["isOK"]){
                                                        await this.DisplayAlertAsync("1", result.message);
                                                        return;
                                                   }
                                              }   
                                         }
                                    }catch{}
                                    // Clears the server image names so the new bytes are the
                                    // single portrait source.
                                    AppData.member.ARCAndPeopleImageUrl = null;
                                    AppData.member.AndroidAndPeopleImageUrl = null;
                                    ARCAndPeopleBytes = cameraBytes;

                                    IsARCAndPeoplePhoto = false;
                                    IsARCAndPeopleSimple = true;

                                    ARCAndPeopleImage = new CustomStreamImageSource()
                                    {
                                        Key = "ARCAndPeopleImage",
                                        Stream = token => Task.FromResult((Stream)(new MemoryStream(ARCAndPeopleBytes)))
                                    };
                                }
                           }
                       }
                       else
                       {
                           await this.DisplayAlertAsync("1", "請確認是否有授權");
                       }
                   }
                   // Runs after either platform branch unless a "return" was taken; on a
                   // successful iOS capture Update has already run once before the popup.
                   Update();
               }
          }

          /// <summary>
          /// Checks run in order. Empty fails first; "091234567" fails with 9 characters;
          /// "0812345678" passes the length check but fails the prefix check; "0912345678" passes.
          /// Only a minimum length is checked, so Substring(0, 2) always has at least 10 characters
          /// to read.
          /// </summary>
          private async void Next()
          {
               if (string.IsNullOrEmpty(Phone))
               {
                    await this.DisplayAlertAsync("1", "Xin nhập số điện thoại của bạn");
                    //輸入錯誤的時候回到上面
                    await this.scrollView.ScrollToAsync(0, 0, true);
                    return;
               }

               if (Phone.Length < 10)
               {
                    await this.DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác. Số điện thoại gồm 10 chữ số. Ví dụ: 0912345678");
                    await this.scrollView.ScrollToAsync(0, 0, true);
                    return;
               }

               if (Phone.Substring(0, 2) != "09")
               {
                    await this.DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác. Vui lòng nhập lại số điện thoại di động có 10 chữ số, bắt đầu bằng số 09. Ví dụ: 0912345678");
                    await this.scrollView.ScrollToAsync(0, 0, true);
                    return;
               }

               // The early returns above leave IsRegister untouched. From here on, every exit
               // restores it.
               IsRegister = false;

               byte[] signData = null;
               try
               {
                    // An exception from the delegate, including when it is null, leaves signData
                    // null, so the user sees the missing-signature alert below.
                    signData = await this.SignatureFromStream.Invoke();
               }
               catch (Exception ex)
               {
                    var mess = ex.Message;
               }

               var data6Service = new Data6Service();

               try
               {
                    // A portrait must exist either as a server image name or as local bytes.
                    if (string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl) && ARCAndPeopleBytes == null)
                    {
                         await this.DisplayAlertAsync("2", "Xin chụp ảnh chân dung của bạn");
                         IsRegister = true;
                         return;
                    }

                    if (signData == null)
                    {
                         await this.DisplayAlertAsync("2", "Xin ký tên tiếng Việt");
                         IsRegister = true;
                         return;
                    }



                    // Writes the same fields as Update, plus the signature and referrer URL, right
                    // before the member is sent.
                    AppData.member.Phone = Phone;
                    AppData.member.Status = 1;
                    AppData.member.SignImage = signData;
                    AppData.member.Lang = AppData.Language;
                    AppData.member.DeviceToken = AppData.DeviceToken;
                    AppData.member.DeviceID = AppData.DeviceID;
                    AppData.member.InviteCode = InviteCode;
                    AppData.member.country_id = AppData.CountryId;
                    AppData.member.ARCAndPeopleImage = ARCAndPeopleBytes;

                    AppData.member.ReferrerUrl = AppData.ReferrerUrl;

                    using (UserDialogs.Instance.Loading("Register....")) {
                         var result = await data6Service.RegisterAsync(AppData.member);

                         if (result != null)
                         {
                              if (result.code == "0000")
                              {
                                   // On success, both the in-memory member and the stored
                                   // "AppMember" copy are cleared, so a later visit starts with
                                   // empty fields.
                                   AppData.member = null;

                                   var data = result.data as JObject;

                                   AppData.Phone = Phone;
                                   // The null-conditional gives a null token when the response has
                                   // no LoginToken key.
                                   AppData.LoginToken = data["LoginToken"]?.ToString();
                                   AppData.DeviceStatus = 1;
                                   AppData.RegisterPage = 0;

                                   AppData.ReferrerUrl = null;

                                   AppData.CleanObject("AppMember");

                                   // A negative SendStatus only triggers a warning; navigation to
                                   // the SMS page still happens.
                                   if ((Int32)data["SendStatus"] < 0)
                                   {
                                        await this.DisplayAlertAsync("1", "Số điện thoại bạn vừa nhập không thể nhận được tin nhắn. Vui lòng nhập lại số điện thoại di động khác với 10 chữ số. Ví dụ: 0912345678");
                                   }

                                   await NavigationService.NavigateAsync("VNDSMSPage");
                              }
                              else
                              {
                                   await this.DisplayAlertAsync("2", result.message);
                              }
                         }
                         else
                         {
                              await this.DisplayAlertAsync("2", "System Error");
                         }
                    }
               }
               catch (Exception ex)
               {
                    // Any exception thrown in the register block, including ones from reading the
                    // response data, is passed to ErrorNotice.Notice_Guest along with its message.
                    await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
               }

               IsRegister = true;

          }

          /// <summary>
          /// Opens AppData.CustomUrl in an external app, but only on Android.
          /// </summary>
          private async void Customer()
          {
               if (Device.RuntimePlatform == "Android")
               {
                    await Xamarin.Essentials.Launcher.OpenAsync(AppData.CustomUrl);
               }
          }

          public override void Destroy()
          {
               base.Destroy();
               this.SignatureFromStream = null;
          }

          /// <summary>
          /// Init runs on every navigation to this page, so the fields are refreshed from the
          /// member each time.
          /// </summary>
          public override void OnNavigatedTo(INavigationParameters parameters)
          {
               base.OnNavigatedTo(parameters);
               this.Init();
          }

          /// <summary>
          /// Prefers the in-memory member. Only when it is null does it load the stored "AppMember"
          /// object. If neither exists, the fields stay as they were and AppData.member remains
          /// null.
          /// </summary>
          private void Init()
          {
               if (AppData.member != null)
               {
                    Phone = AppData.member.Phone;
                    InviteCode = AppData.member.InviteCode;
                    return;
               }

               AppData.member = (Member)AppData.LoadObject<Member>("AppMember");

               if (AppData.member != null)
               {
                    Phone = AppData.member.Phone;
                    InviteCode = AppData.member.InviteCode;
               }
          }
     }
}
