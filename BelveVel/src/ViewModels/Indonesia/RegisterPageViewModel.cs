/*
 * The ARC details step: name, ARC number, expiry date and birthday, prefilled from AppData.member
 * or the stored "AppMember". Next validates the fields, rejects an ARC expiring within 30 days,
 * copies the form into AppData.member and asks the user to confirm. It then checks the data with
 * Data6Service.CheckARCInfo. On "0000" it sets AppData.RegisterPage, saves the member under
 * "AppMember", navigates to IDRRegisterInputPage and then calls RegisterPageAsync with the device
 * id and 2.
 */
using Acr.UserDialogs;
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
    public class RegisterPageViewModel : ViewModelBase
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string arc;
        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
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

        private string dateFormat;
        public string DateFormat
        {
            get { return dateFormat; }
            set { SetProperty(ref dateFormat, value); }
        }

        /// <summary>
        /// These initializers read AppData.member once, at construction. The birthday defaults to
        /// 20 years before today.
        /// </summary>
        private DateTime arcExpireDate = AppData.member == null ? DateTime.Today: AppData.member.ArcExpire;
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

        private bool isARCAndPeopleSimple = true;
        public bool IsARCAndPeopleSimple
        {
            get { return isARCAndPeopleSimple; }
            set { SetProperty(ref isARCAndPeopleSimple, value); }
        }

        private byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;

        public ImageSource ARCAndPeopleImage
        {
            get
            {
                return arcAndPeopleImage;
            }
            set
            {
                SetProperty( ref arcAndPeopleImage, value);
            }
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

        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        public ScrollView scrollView { get; set; }
        public SignaturePadView signaturePadView { get; set; }

        private bool isRegister = true;
        public bool IsRegister
        {
            get { return isRegister; }
            set { SetProperty(ref isRegister, value); }
        }

        public RegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);
            NextCommand = new DelegateCommand(Next);
            // This overrides the field initializer, so the flag starts false.
            IsARCAndPeoplePhoto = false;
            DateFormat = "yyyy/MM/dd";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }

        /// <summary>
        /// Init prefers the in-memory member. Otherwise it loads the stored copy and caches it in
        /// AppData.member so Next can update it. Phone and InviteCode are not restored on this
        /// page.
        /// </summary>
        void Init()
        {
            if (AppData.member != null)
            {
                ARC = AppData.member.ArcNo;
                ArcExpireDate = AppData.member.ArcExpire;
                Birthday = AppData.member.BirthDay;
                Name = AppData.member.MemberName;
            }
            else
            {
                AppData.member = AppData.LoadObject<Member>("AppMember");
                if (AppData.member != null)
                {
                    ARC = AppData.member.ArcNo;
                    ArcExpireDate = AppData.member.ArcExpire;
                    Birthday = AppData.member.BirthDay;
                    Name = AppData.member.MemberName;
                }
            }


        }

        private async void Back()
        {
           
            await NavigationService.NavigateAsync("IDRScanARCPage");
        }

        private async void Next()
        {
            if (string.IsNullOrEmpty(Name))
            {
                await DisplayAlertAsync( "Peringatan", "Silahkan masukkan nama");
                return;
            }
            else if (string.IsNullOrEmpty(ARC))
            {
                await  DisplayAlertAsync( "Peringatan", "Silahkan masukkan no ARC");
                return;
                
            }
            else if (ARC.Length != 10)
            {
                await DisplayAlertAsync("Peringatan", "No ARC kurang lengkap, total jumlah No ARC adalah 10 (2 HURUF + 8 ANGKA), bisa dilihat disebelah kiri atas KARTU ARC");
                return;
            }

            try
            {
                //ARC sudah kadaluarsa
                var time = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);

                if(time.Days <= 30){
                    // The string keys are passed to DisplayAlertAsync as they stand.
                    await DisplayAlertAsync("1", "77");
                    return;
                }
                
                if (AppData.member != null)
                {
                    AppData.member.ArcNo = ARC;
                    AppData.member.ArcExpire = ArcExpireDate;
                    AppData.member.BirthDay = Birthday;
                    AppData.member.MemberName = Name;
                    AppData.member.country_id = AppData.Language;

                    // Only the accept button continues. Cancel leaves the form as it is, though
                    // the member fields have already been updated above.
                    if (await DisplayAlertAsync("1", "193", "Benar", "Salah"))
                    {
                        using(UserDialogs.Instance.Loading("Loading...."))
                        {
                            var service2 = new Data6Service();

                            var result2 = await service2.CheckARCInfo(AppData.member);

                            if (result2 != null)
                            {
                                if (result2.code == "0000")
                                {

                                    Data6Service service = new Data6Service();

                                    // RegisterPage becomes 0 when HasLogin equals 1 and 2
                                    // otherwise.
                                    if (AppData.HasLogin == 1)
                                    {
                                        AppData.RegisterPage = 0;                                    
                                    }
                                    else
                                    {
                                        AppData.RegisterPage = 2;
                                    }                                  

                                    // The member is saved so that RegisterInputPageViewModel's
                                    // Init can load it from "AppMember".
                                    AppData.SaveObject("AppMember", AppData.member);

                                    await NavigationService.NavigateAsync("IDRRegisterInputPage");

                                    // This runs only after navigation has completed, and its
                                    // result is not checked.
                                    await service.RegisterPageAsync(AppData.DeviceID, 2);
                                }
                                else
                                {
                                    await DisplayAlertAsync("2", result2.message);
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("2", "System Error");
                            }
                        }
                        

                    }

                }
                else
                {
                    
                    // Without a member nothing is checked, and the user is returned to the ARC
                    // scan step.
                    await  NavigationService.NavigateAsync("IDRScanARCPage");
                }
            }
            catch (Exception ex)
            {

                // Exceptions from the check, saving or navigation go to ErrorNotice.Notice instead
                // of leaving the async void handler.
                await ErrorNotice.Notice(DialogService, "2", ex.Message, NavigationService);
            }
        }



    }
}
