/*
 * Collects the phone number, optional invite code and handwritten signature for the Vietnam
 * registration flow, then submits the member record held in AppData.member. Init fills the fields
 * from AppData.member or, when that is null, from the object saved under "AppMember", so this page
 * continues from whatever the previous step stored. Next validates the phone and reads the
 * signature through the SignatureFromStream delegate, which the view must assign. It then copies
 * everything onto AppData.member and calls Data6Service.RegisterAsync. A success code clears the
 * in-memory and saved member, stores the login token and moves on to the SMS page; any other
 * result only shows an alert.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using BelveVel.Service;
using System.IO;
using Xamarin.Essentials;
using SignaturePad.Forms;
using BelveVel.Models;

namespace BelveVel.ViewModels.Vietnam
{
    public class RegisterInputPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Next sets this to false once the phone checks pass and sets it back to true when it
        /// finishes, including the early return for a missing signature; the phone validation
        /// returns happen before it is cleared.
        /// </summary>
        private bool isRegister=true;
        private string phone;
        public bool IsRegister
        {
            get { return this.isRegister; }
            set { this.SetProperty(ref this.isRegister, value); }
        }

        public string Phone
        {
            get { return this.phone; }
            set { this.SetProperty(ref this.phone, value); }
        }

        private string inviteCode;
        public string InviteCode
        {
            get { return this.inviteCode; }
            set { this.SetProperty(ref this.inviteCode, value); }
        }

        /// <summary>
        /// The view supplies this to read the signature pad as bytes. Next awaits it, and treats a
        /// throw or a null result as no signature. Destroy drops the reference.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream
        {
            get;
            set;
        }

        public byte[] Signature
        {
            get;
            set;
        }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }

        /// <summary>
        /// Set from the view; Next scrolls it to the top after each phone validation failure, so it
        /// must be assigned before Next runs.
        /// </summary>
        public ScrollView scrollView { get; set; }
        public SignaturePadView signaturePadView { get; set; }

        

        public RegisterInputPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);


            NextCommand = new DelegateCommand(Next);
        }

        private async void Back()
        {
            // On iOS 12 the page is pushed relative to the current stack; every other case uses
            // the leading slash, which in Prism navigates absolutely and replaces the stack.
            if (Device.RuntimePlatform == "iOS")
            {
                var systemio = DeviceInfo.Version;
                if (systemio.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDRegisterPage2");
                }
                else
                {
                    await NavigationService.NavigateAsync("/VNDRegisterPage2");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/VNDRegisterPage2");
            }
        }

       


        private async void Next()
        {
            if (string.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("1", "Xin nhập số điện thoại của bạn");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            // Only a lower bound on length is enforced here, and it also guarantees that the
            // two-character Substring below cannot throw. Example: "0912345678" passes both this
            // check and the prefix check, while "0812345678" fails the prefix.
            if (Phone.Length < 10)
            {
                await DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác. Số điện thoại gồm 10 chữ số. Ví dụ: 0912345678");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            if(Phone.Substring(0,2) != "09")
            {
                await DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác. Vui lòng nhập lại số điện thoại di động có 10 chữ số, bắt đầu bằng số 09. Ví dụ: 0912345678");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            IsRegister = false;
            byte[] signData = null;

            

            // Any exception from the delegate is caught, so signData stays null and the user gets
            // the signature prompt below instead of the generic error handler.
            try
            {
                signData = await this.SignatureFromStream();
            }
            catch (Exception ex)
            {
                var notice = ex.Message;
            }

            Data6Service service = new Data6Service();
            try
            {
                if (signData == null)
                {
                    await DisplayAlertAsync("2", "Xin ký tên tiếng Việt");
                    IsRegister = true;
                    return;
                }
                else
                {
                    // The phone, signature, invite code and device and app settings are written
                    // onto the shared member object, which RegisterAsync receives whole.
                    AppData.member.Phone = Phone;
                    AppData.member.Status = 1;
                    AppData.member.SignImage = signData;
                    AppData.member.Lang = AppData.Language;
                    AppData.member.DeviceToken = AppData.DeviceToken;
                    AppData.member.DeviceID = AppData.DeviceID;
                    AppData.member.InviteCode = InviteCode;
                    AppData.member.country_id = AppData.CountryId;

                    AppData.member.ReferrerUrl = AppData.ReferrerUrl;


                    // A screenshot of the current screen is attached only when RegisterScreen
                    // equals 1.
                    if (AppData.RegisterScreen == 1)
                    {
                        
                        AppData.member.Screenshot = await CaptureScreenshot();
                    }

                    // Disposing the loading dialog at the end of the using block hides it,
                    // including when RegisterAsync throws.
                    using (var dialog = UserDialogs.Instance.Loading("Register...."))
                    {
                        var result = await service.RegisterAsync(AppData.member);
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                // On success the draft is discarded both in memory and in storage
                                // under "AppMember", so Init on a later visit finds nothing to
                                // restore.
                                AppData.member = null;

                                var data = result.data as JObject;
                                AppData.Phone = Phone;

                                AppData.LoginToken = data["LoginToken"]?.ToString();
                                AppData.DeviceStatus = 1;
                                AppData.RegisterPage = 0;
                                AppData.ReferrerUrl = null;
                                AppData.CleanObject("AppMember");


                                // A negative SendStatus only triggers a warning; the flow still
                                // continues to the SMS page.
                                if ((int)data["SendStatus"] < 0)
                                {
                                    await DisplayAlertAsync("1", "Số điện thoại bạn vừa nhập không thể nhận được tin nhắn. Vui lòng nhập lại số điện thoại di động khác với 10 chữ số. Ví dụ: 0912345678");
                                }

                                DependencyService.Get<IAppsfylerService>().Register("VND");

                                await NavigationService.NavigateAsync("VNDSMSPage2");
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
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message
                    , NavigationService);
            }
            // Restores IsRegister after success, a non-success result or a caught exception; the
            // validation returns never cleared it.
            IsRegister = true;
        }

        public override void Destroy()
        {
            base.Destroy();
            SignatureFromStream = null;

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }

        /// <summary>
        /// Prefers the in-memory member; otherwise it loads the saved one and keeps it in
        /// AppData.member for Next to fill. If nothing is saved, the fields keep their current
        /// values.
        /// </summary>
        private void Init()
        {
            if (AppData.member != null)
            {

                Phone = AppData.member.Phone;
                InviteCode = AppData.member.InviteCode;

            }
            else
            {
                AppData.member = AppData.LoadObject<Member>("AppMember");
                if (AppData.member != null)
                {
                    Phone = AppData.member.Phone;
                    InviteCode = AppData.member.InviteCode;
                }
            }
        }

        /// <summary>
        /// Copies the whole screenshot stream into a byte array sized by the stream length, and
        /// this array becomes Member.Screenshot.
        /// </summary>
        private async Task<byte[]> CaptureScreenshot()
        {
            ScreenshotResult screenshot = await Screenshot.CaptureAsync();
            using (Stream stream = await screenshot.OpenReadAsync())
            {

                byte[] fileBytes = new byte[stream.Length];

                stream.Read(fileBytes, 0, (int)stream.Length);

                stream.Seek(0, System.IO.SeekOrigin.Begin);

                return fileBytes;


            }
        }
    }
}
