/*
 * The phone-number and signature step of registration. Init restores Phone and InviteCode from
 * AppData.member or the stored "AppMember", and LoadPreMemberData can supply a phone number and a
 * saved signature from the stored "PreMember". A saved signature is shown as an image in place of
 * the pad until Tap discards it. Next validates the phone, takes the signature from the pad
 * delegate or the saved bytes, and fills AppData.member with device, language and referral data
 * plus an optional screenshot. It then registers through Data6Service. On success it stores the
 * login token, deletes both stored member objects and moves to the SMS page.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using SignaturePad.Forms;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    public class RegisterInputPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Next sets this false for the duration of a submission and back to true at the end, and
        /// also on the missing-signature return.
        /// </summary>
        private bool isRegister = true;
        public bool IsRegister
        {
            get { return isRegister; }
            set { SetProperty(ref isRegister, value); }
        }

        private string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        private string inviteCode;
        public string InviteCode
        {
            get { return inviteCode; }
            set { SetProperty(ref inviteCode, value); }
        }

        private string text183 = Language.GetString("183");
        public string Text183
        {
            get{ return text183; }
            set{ SetProperty(ref text183, value);}
        }

        /// <summary>
        /// The page supplies this delegate, and Destroy clears it.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        public ScrollView scrollView { get; set; }
        public SignaturePadView signaturePadView { get; set; }

        public RegisterInputPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);
            NextCommand = new DelegateCommand(Next);
            TapCommand = new DelegateCommand<string>(Tap);
        }


        /// <summary>
        /// On iOS 12 the navigation is relative. Other iOS versions use the absolute
        /// "/IDRRegisterPage2", which resets the navigation stack, and non-iOS platforms navigate
        /// relatively.
        /// </summary>
        private async void Back()
        {
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("IDRRegisterPage2");
                }
                else
                {                  
                    await NavigationService.NavigateAsync("/IDRRegisterPage2");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("IDRRegisterPage2");
            }
            
        }

        private async void Next()
        {
            // Each validation failure shows an alert and scrolls scrollView back to the top.
            if(string.IsNullOrEmpty(Phone))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan nomor telepon");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            else if(Phone.Length != 10){
                await DisplayAlertAsync("Peringatan", "No HP yang anda isi tidak sesuai. Silahkan isi no HP contoh 0913456789 (depan harus pakai 09)");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }
            else if (Phone.Substring(0, 2) != "09")
            {
                await DisplayAlertAsync("Peringatan", "No HP yang anda isi tidak sesuai. Silahkan isi no HP contoh 0913456789 (depan harus pakai 09)");
                await scrollView.ScrollToAsync(0, 0, true);
                return;
            }

            IsRegister = false;

            byte[] signData = null;

            // Pad read failures are swallowed, and the fallback below then applies.
            try
            {
                signData = await SignatureFromStream();
                
            }
            catch (Exception ex)
            {
                var strEx = ex.Message;
            }

            var service = new Data6Service();

            try
            {
                
                // When the pad gives nothing, the signature saved in PreMember is used. Tap clears
                // SignBytes, so a user who chose to redraw must draw again.
                if (signData == null)
                {
                    signData = SignBytes;

                    if (signData == null || signData.Length == 0)
                    {
                        await DisplayAlertAsync("Gagal", "Silahkan untuk tanda tangan di kolom putih");
                        IsRegister = true;
                        return;
                    }
                }


                // AppData.member is populated by Init. If it is null, this line throws and the
                // catch block reports the error.
                AppData.member.Phone = Phone;
                AppData.member.Status = 1;
                AppData.member.SignImage = signData;
                AppData.member.Lang = AppData.Language;
                AppData.member.DeviceToken = AppData.DeviceToken;
                AppData.member.DeviceID = AppData.DeviceID;
                AppData.member.InviteCode = InviteCode;
                AppData.member.country_id = AppData.CountryId;
                AppData.member.ReferrerUrl = AppData.ReferrerUrl;

                // A screenshot is attached only when AppData.RegisterScreen equals 1.
                if (AppData.RegisterScreen == 1)
                {
                    AppData.member.Screenshot = await CaptureScreenshot();
                }
                
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Register...."))
                {
                    var result = await service.RegisterAsync(AppData.member);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            
                           
                            // On success the in-memory member is dropped and both stored objects
                            // are deleted, so a later Init finds nothing to restore. result.data
                            // is cast with "as", and LoginToken is read null-conditionally, so a
                            // missing key gives a null token.
                            AppData.member = null;
                            var obj = result.data as JObject;
                         
                            AppData.Phone = Phone;
                            AppData.LoginToken = obj["LoginToken"]?.ToString();
                            AppData.DeviceStatus = 1;
                            AppData.RegisterPage = 0;
                            AppData.ReferrerUrl = null;

                            AppData.CleanObject("AppMember");
                            AppData.CleanObject("PreMember");

                            // A negative SendStatus only triggers an alert that names the phone,
                            // and the flow still continues to the SMS page.
                            if ((int)obj["SendStatus"] < 0)
                            {                               
                                    await DisplayAlertAsync("1", "No HP anda masukkan " + AppData.Phone + " tidak sah atau tidak bisa menerima sms kode verifikasi. Silahkan untuk masukkan no HP lainnya");                              
                            }

							// A platform service resolved through DependencyService is called with
							// "IDR" before navigating.
							DependencyService.Get<IAppsfylerService>().Register("IDR");

							await NavigationService.NavigateAsync("IDRSMSPage2");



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
                // Exceptions are passed to ErrorNotice.Notice along with the dialog and navigation
                // services. IsRegister is still reset afterwards.
                await ErrorNotice.Notice(DialogService, "2", ex.Message, NavigationService);
            }

            IsRegister = true;


        }

        /// <summary>
        /// The delegate reference to the page is released when the view model is destroyed.
        /// </summary>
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
        /// LoadPreMemberData runs first. Because the member branches fill Phone only when it is
        /// still empty, a phone from PreMember takes precedence. LoadPreMemberData is async void
        /// but contains no await, so it completes before the next line.
        /// </summary>
        void Init()
        {
            LoadPreMemberData();

            if (AppData.member != null)
            {
                if (String.IsNullOrEmpty(Phone))
                {
                    Phone = AppData.member.Phone;
                }

                InviteCode = AppData.member.InviteCode;

            }
            else
            {
                AppData.member = AppData.LoadObject<Member>("AppMember");
                if (AppData.member != null)
                {
                    if(String.IsNullOrEmpty(Phone))
                    {
                        Phone = AppData.member.Phone;
                    }
                    
                    InviteCode = AppData.member.InviteCode;
                }

            }


        }

        public PreMember preMemberData { get; set; }

        /// <summary>
        /// This holds the signature bytes taken from the stored PreMember, used when the pad yields
        /// nothing.
        /// </summary>
        private byte[] SignBytes { get; set; }
        private ImageSource signImage;

        public ImageSource SignImage
        {
            get
            {
                return signImage;
            }
            set
            {
                SetProperty(ref signImage, value);
            }
        }

        private bool isPreSign;
        public bool IsPreSign
        {
            get { return isPreSign; }
            set { SetProperty(ref isPreSign, value); }
        }

        private bool isSign = true;
        public bool IsSign
        {
            get { return isSign; }
            set { SetProperty(ref isSign, value); }
        }

        /// <summary>
        /// When a stored PreMember exists, its signature is shown through CustomStreamImageSource
        /// and the view switches from the pad via IsPreSign and IsSign. The stream lambda reads
        /// SignBytes whenever the image requests data and creates a new MemoryStream each time.
        /// </summary>
        async void LoadPreMemberData()
        {
            preMemberData = AppData.LoadObject<PreMember>("PreMember");
            if (preMemberData != null)
            {
                if (String.IsNullOrEmpty(Phone))
                {
                    Phone = preMemberData.Phone;
                }

                SignBytes = preMemberData.SignImage;

                SignImage = new CustomStreamImageSource
                {
                    Key = "SignImage",
                    Stream = _ => Task.FromResult((Stream)new MemoryStream(SignBytes))
                };

                IsPreSign = true;

                IsSign = false;

            }
            
        }

        /// <summary>
        /// The type argument is not used. The view returns to the pad, and the saved signature is
        /// discarded, so Next requires a fresh drawing.
        /// </summary>
        void Tap(string type)
        {
            IsPreSign = false;
            IsSign = true;
            SignBytes = null;
            SignImage = null;
        }

      /// <summary>
      /// The screenshot is captured through Xamarin.Essentials and copied into a byte array sized
      /// from the stream length.
      /// </summary>
      async Task<byte[]> CaptureScreenshot()
        {
            var result = await Screenshot.CaptureAsync();

            var stream = await result.OpenReadAsync();

            var bitmap = new byte[stream.Length];

            stream.Read(bitmap, 0, bitmap.Length);

            stream.Seek(0, SeekOrigin.Begin);

            return bitmap;

           
        }



    }
}
