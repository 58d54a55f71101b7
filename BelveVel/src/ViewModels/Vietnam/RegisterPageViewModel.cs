/*
 * Runs the first registration step of the Vietnam flow. It collects the name, ARC number, ARC
 * expiry date and birthday, checks them, and writes them onto the shared AppData.member. Init
 * restores these values from AppData.member or from the object saved under "AppMember". After the
 * user confirms, Next asks Data6Service.CheckARCInfo to validate the data. On the success code it
 * records which registration page to resume, saves the member back under "AppMember" and opens
 * VNDRegisterInputPage, whose view model reloads the same record and completes registration.
 * Without a member record, Next sends the user to the scanning page instead.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using System.IO.Compression;
using BelveVel.Service;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;
using BelveVel.Models;
using SignaturePad.Forms;

namespace BelveVel.ViewModels.Vietnam
{
    public class RegisterPageViewModel : ViewModelBase
    {
        private string name;
        public string Name
        {
            get { return this.name; }
            set { this.SetProperty(ref this.name, value); }
        }

        private string arc;
        public string ARC
        {
            get { return this.arc; }
            set { this.SetProperty(ref this.arc, value); }
        }

        private string phone;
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

        private string dateFormat;
        public string DateFormat
        {
            get { return this.dateFormat; }
            set { this.SetProperty(ref this.dateFormat, value); }
        }

        /// <summary>
        /// These field initializers read AppData.member when the view model is built. Without a
        /// member, the expiry defaults to today and the birthday to twenty years before today; Init
        /// may overwrite both on navigation.
        /// </summary>
        private DateTime arcExpireDate=AppData.member == null? DateTime.Today: AppData.member.ArcExpire;
        public DateTime ArcExpireDate
        {
            get { return this.arcExpireDate; }
            set { this.SetProperty(ref this.arcExpireDate, value); }
        }

        private DateTime birthday= AppData.member == null ? DateTime.Today.AddYears(-20) : AppData.member.BirthDay;
        public DateTime Birthday
        {
            get { return this.birthday; }
            set { this.SetProperty(ref this.birthday, value); }
        }

        private bool isARCAndPeopleSimple=true;
        public bool IsARCAndPeopleSimple
        {
            get { return this.isARCAndPeopleSimple; }
            set { this.SetProperty(ref this.isARCAndPeopleSimple, value); }
        }

        private bool isARCAndPeoplePhoto=true;
        public bool IsARCAndPeoplePhoto
        {
            get { return this.isARCAndPeoplePhoto; }
            set { this.SetProperty(ref this.isARCAndPeoplePhoto, value); }
        }
        private bool isSignPhoto=true;
        public bool IsSignPhoto
        {
            get { return this.isSignPhoto; }
            set { this.SetProperty(ref this.isSignPhoto, value); }
        }
        private bool isRegister=true;
        public bool IsRegister
        {
            get { return this.isRegister; }
            set { this.SetProperty(ref this.isRegister, value); }
        }


        private byte[] arcAndPeopleBytes;
        private byte[] ARCAndPeopleBytes
        {
            get { return this.arcAndPeopleBytes; }
            set { arcAndPeopleBytes = value; }
        }

        private ImageSource arcAndPeopleImage;
        public ImageSource ARCAndPeopleImage
        {
            get { return this.arcAndPeopleImage; }
            set { this.SetProperty(ref this.arcAndPeopleImage, value); }
        }

        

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
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }
        public DelegateCommand<string> TapCommand { get; set; }

        public ScrollView scrollView { get; set; }

        public SignaturePadView signaturePadView { get; set; }


        /// <summary>
        /// The photo preview starts with the bundled "people" image, IsARCAndPeoplePhoto starts
        /// false, and DateFormat is set to year/month/day order.
        /// </summary>
        public RegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);

            ARCAndPeopleImage = ImageSource.FromFile("people");

            NextCommand = new DelegateCommand(Next);


            IsARCAndPeoplePhoto = false;
            DateFormat = "yyyy/MM/dd";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();

        }
        /// <summary>
        /// Uses the same restore logic as the input page: the in-memory member first, then the
        /// saved "AppMember". When neither exists, the fields keep their initial values and Next
        /// redirects to the scanning page.
        /// </summary>
        private void Init()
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
            await NavigationService.NavigateAsync("VNDScanARCPage");
        }


        private async void Next()
        {
            // Checks stop at the first failure, each with its own alert and no server call: the
            // name must be non-empty, the ARC non-empty, and the ARC exactly 10 characters long.
            if (string.IsNullOrEmpty(Name))
            {
                await DisplayAlertAsync("1", "Xin nhập họ tên của bạn");
                return;
            }

            if (string.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("1", "Xin nhập số thẻ cư trú của bạn");
                return;
            }
            if (ARC.Length!=10)
            {
                await DisplayAlertAsync("1", "Số thẻ cư trú của bạn nhập không chính xác, vui lòng nhập lại. Lưu ý: Số thẻ cư trú bao gồm 10 ký tự");
                return;
            }

            try
            {
                // TimeSpan.Days truncates, so an expiry 30 days and some hours ahead still gives
                // 30 and is rejected, while 31 full days passes. Expiries that are past or today
                // give zero or less and are rejected too.
                if ((new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks)).Days <= 30)
                {
                    await DisplayAlertAsync("2", "77");
                    return;
                }
                // Form values are copied onto the member only here, after every check has passed,
                // so a rejected attempt leaves the record untouched.
                if (AppData.member != null)
                {
                    AppData.member.ArcNo = ARC;
                    AppData.member.ArcExpire = ArcExpireDate;
                    AppData.member.BirthDay = Birthday;
                    AppData.member.MemberName = Name;
                    AppData.member.country_id = AppData.Language;

                    // The dialog returns true only for the accept button; cancelling leaves the
                    // member edited in memory but unsaved, and no server call is made.
                    if (await DisplayAlertAsync("1",
                                                    "193",
                                                    "Xác nhận",
                                                    "Hủy"))
                    {
                        using (var dialog = UserDialogs.Instance.Loading("Loading...."))
                        {
                            Data6Service service = new Data6Service();

                            var result = await service.CheckARCInfo(AppData.member);

                            if (result != null)
                            {
                                if (result.code == "0000")
                                {

                                    Data6Service page = new Data6Service();
                                    // RegisterPage becomes 0 when HasLogin is 1 and 2 otherwise;
                                    // it is set before the member is saved and the next page is
                                    // opened.
                                    if(AppData.HasLogin==1)
                                    {
                                        AppData.RegisterPage = 0;
                                    }
                                    else
                                    {
                                        AppData.RegisterPage = 2;
                                    }
                                    // The save must happen before navigation, because the input
                                    // page's Init reloads the member from "AppMember" when the
                                    // in-memory copy is null.
                                    AppData.SaveObject<Member>("AppMember", AppData.member);
                                    await NavigationService.NavigateAsync( "VNDRegisterInputPage");
                                    // RegisterPageAsync runs after navigation has been requested,
                                    // still inside the loading dialog, and passes the device ID
                                    // with the value 2.
                                    var r = await page.RegisterPageAsync(AppData.DeviceID, 2);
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
                else
                {
                    // Without a member record the form values are not stored anywhere, so the user
                    // is sent to the scanning page.
                    await NavigationService.NavigateAsync("VNDScanARCPage");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the expiry check, the confirmation dialog, CheckARCInfo or
                // navigation all end here.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message
                    , NavigationService);
            }
        }


    }
}
