/*
 * A pre-registration form that collects name, passport number, birthday and departure date,
 * prefilled from AppData.PreMember or from the object stored under "PreMember". Next validates the
 * fields and reads signature bytes through the SignatureFromStream delegate, which is assigned
 * from outside this class. It then copies the form into AppData.PreMember and sends it with
 * PreRegisterService.RegisterAsync. On code "0000" it saves the object and opens WebPage at
 * AppData.PreRegisterUrl. When there is no PreMember, both Next and Back lead to the passport scan
 * page.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using SignaturePad.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    public class PreRegisterPageViewModel : ViewModelBase
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        private string passport;
        public string Passport
        {
            get { return passport; }
            set { SetProperty(ref passport, value); }
        }

        private string dateFormat;
        public string DateFormat
        {
            get { return dateFormat; }
            set { SetProperty(ref dateFormat, value); }
        }

        /// <summary>
        /// Field initializers read AppData.member and AppData.PreMember once, when the view model
        /// is constructed. Init later overwrites only the fields that come from PreMember.
        /// </summary>
        private DateTime arcExpireDate = AppData.member == null ? DateTime.Today : AppData.member.ArcExpire;
        public DateTime ArcExpireDate
        {
            get { return arcExpireDate; }
            set { SetProperty(ref arcExpireDate, value); }
        }

        private DateTime birthday = AppData.member == null ? DateTime.Today.AddYears(-20) : AppData.member.BirthDay;
        public DateTime Birthday
        {
            get { return birthday; }
            set { SetProperty(ref birthday, value); }
        }

        /// <summary>
        /// When there is no PreMember, the default is one year ahead, which passes Next's rule that
        /// the departure date must be after today.
        /// </summary>
        private DateTime toTWDate = AppData.PreMember == null ? DateTime.Today.AddYears(1) : AppData.PreMember.BirthDay;
        public DateTime ToTWDate
        {
            get { return toTWDate; }
            set { SetProperty(ref toTWDate, value); }
        }

        /// <summary>
        /// Next sets this back to true when the signature is missing.
        /// </summary>
        private bool isRegister = true;
        public bool IsRegister
        {
            get { return isRegister; }
            set { SetProperty(ref isRegister, value); }
        }

        private string text183 = Language.GetString("183");
        public string Text183
        {
            get { return text183; }
            set { SetProperty(ref text183, value); }
        }

        /// <summary>
        /// Next calls this delegate inside a try block. If it is unset or fails, the exception is
        /// swallowed and signData stays null, which leads to the signature alert.
        /// </summary>
        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        public ScrollView scrollView { get; set; }
        public SignaturePadView signaturePadView { get; set; }

        public PreRegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);
            NextCommand = new DelegateCommand(Next);
            DateFormat = "yyyy/MM/dd";
        }

        /// <summary>
        /// Init runs on every navigation to this page, so the form is reloaded from PreMember each
        /// time it is shown.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }

        /// <summary>
        /// Init prefers the in-memory PreMember. Otherwise it loads the stored copy and caches it
        /// in AppData.PreMember so Next can update that same object. If neither exists, the fields
        /// keep their initializer values, and Phone is never restored here.
        /// </summary>
        void Init()
        {
            if (AppData.PreMember != null)
            {
                Passport = AppData.PreMember.Passport;
                Birthday = AppData.PreMember.BirthDay;
                Name = AppData.PreMember.MemberName;
                Signature = AppData.PreMember.SignImage;
                ToTWDate = AppData.PreMember.ToTWDate;
            }
            else
            {
                AppData.PreMember = AppData.LoadObject<PreMember>("PreMember");
                if (AppData.PreMember != null)
                {
                    Passport = AppData.PreMember.Passport;
                    Birthday = AppData.PreMember.BirthDay;
                    Name = AppData.PreMember.MemberName;
                    Signature = AppData.PreMember.SignImage;
                    ToTWDate = AppData.PreMember.ToTWDate;
                }
            }

        }

        private async void Back()
        {

            await NavigationService.NavigateAsync("IDRScanPassportPage");
        }

        private async void Next()
        {
            var service = new PreRegisterService();

            if (string.IsNullOrEmpty(Name))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan nama");
                return;
            }
            else if (string.IsNullOrEmpty(Passport))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan no Passport");
                return;
            }
            else if (toTWDate <= DateTime.Now.Date) {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan Tanggal keberangkatan ke Taiwan");
                return;
            }

            byte[] signData = null;

            // Any failure while reading the signature is ignored here and handled by the null
            // check that follows.
            try
            {

                signData = await  this.SignatureFromStream();

            }
            catch (Exception ex)
            {

                var strEx = ex.Message;
            }

            try
            {
                // A null signature, whether from a failed read or a delegate that returned
                // nothing, stops the submission with an alert.
                if (signData == null)
                {
                    await DisplayAlertAsync("Gagal", "Silahkan untuk tanda tangan di kolom putih");
                    IsRegister = true;
                    return;
                }
                // The form values are written into the shared PreMember only when it exists.
                // country_id takes AppData.Language.
                if (AppData.PreMember != null)
                {                    
                    AppData.PreMember.SignImage = signData;
                    AppData.PreMember.Passport = Passport;
                    AppData.PreMember.BirthDay = Birthday;
                    AppData.PreMember.MemberName = Name;
                    AppData.PreMember.country_id = AppData.Language;
                    AppData.PreMember.Phone = Phone;
                    AppData.PreMember.ToTWDate = ToTWDate;

                    // The loading dialog is disposed at the end of the using block, including when
                    // an exception leaves it.
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Register...."))
                    {
                        var result = await service.RegisterAsync(AppData.PreMember);

                        if (result != null)
                        {
                            // "0000" is the only success code. The object is saved under
                            // "PreMember" so Init and RegisterInputPageViewModel can restore it
                            // later, and the leading slash in "/WebPage" makes Prism reset the
                            // navigation stack.
                            if (result.code == "0000")
                            {
                                AppData.SaveObject("PreMember", AppData.PreMember);                             
                                await DisplayAlertAsync("3", Language.GetString("266"));
                                AppData.ViewURL = AppData.PreRegisterUrl;
                                await NavigationService.NavigateAsync("/WebPage");
                                
                            }
                            else
                            {
                                // On any other code the server's own message is shown.
                                await DialogService.DisplayAlertAsync(Language.GetString("2"), result.message, "Ok");
                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync(Language.GetString("2"), "System Error", "Ok");
                        }
                    }


                }
                else
                {

                    // Without a PreMember nothing is sent, and the user is returned to the
                    // passport scan step.
                    await NavigationService.NavigateAsync("IDRScanPassportPage");
                }



            }
            catch (Exception ex)
            {

                // Exceptions from registration or navigation are shown in a dialog instead of
                // propagating out of the async void handler.
                await DialogService.DisplayAlertAsync(Language.GetString("2"), ex.Message, "Ok");
            }
        }
    }
}
