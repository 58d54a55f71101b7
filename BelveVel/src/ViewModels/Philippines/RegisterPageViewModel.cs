/*
 * Collects and confirms a member's name, ARC number, ARC expiry and birthday before registration
 * continues. Each time the page is shown, Init fills the bound fields from AppData.member, or from
 * the member saved under "AppMember" when none is in memory. NextCommand checks the fields in a
 * fixed order and stops at the first failure with an alert. It also rejects an ARC that expires
 * within about a month, then writes the values back into AppData.member, asks for confirmation and
 * sends them to Data6Service.CheckARCInfo. Only a "0000" reply saves the member and moves on to
 * PHPRegisterInputPage.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;

namespace BelveVel.ViewModels.Philippines
{
    /// <summary>
    /// 實名認證填寫信息
    /// </summary>
    public class RegisterPageViewModel : ViewModelBase
    {
        private string name;
        private string firstName;
        private string midName;
        private string lastName;
        private string arc;
        private string phone;
        private string inviteCode;
        /// <summary>
        /// These initializers read AppData.member when the object is built, before Init runs.
        /// Without a member, the expiry starts at today and the birthday at twenty years before
        /// today.
        /// </summary>
        private DateTime arcExpireDate = AppData.member == null ? DateTime.Today : AppData.member.ArcExpire;
        private DateTime birthday = AppData.member == null ? DateTime.Today.AddYears(-20) : AppData.member.BirthDay;
        private string dateFormat;

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }

        public string MidName
        {
            get => midName;
            set => SetProperty(ref midName, value);
        }

        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        public string ARC
        {
            get => arc;
            set => SetProperty(ref arc, value);
        }

        public string Phone
        {
            get => phone;
            set => SetProperty(ref phone, value);
        }

        public string InviteCode
        {
            get => inviteCode;
            set => SetProperty(ref inviteCode, value);
        }

        public string DateFormat
        {
            get => dateFormat;
            set => SetProperty(ref dateFormat, value);
        }

        public DateTime ArcExpireDate
        {
            get => arcExpireDate;
            set => SetProperty(ref arcExpireDate, value);
        }

        public DateTime Birthday
        {
            get => birthday;
            set => SetProperty(ref birthday, value);
        }

        private bool isARCAndPeopleSimple = true;

        public bool IsARCAndPeopleSimple
        {
            get => isARCAndPeopleSimple;
            set => SetProperty(ref isARCAndPeopleSimple, value);
        }

        private bool isARCAndPeoplePhoto = true;

        public bool IsARCAndPeoplePhoto
        {
            get => isARCAndPeoplePhoto;
            set => SetProperty(ref isARCAndPeoplePhoto, value);
        }

        private bool isSignPhoto = true;

        public bool IsSignPhoto
        {
            get => isSignPhoto;
            set => SetProperty(ref isSignPhoto, value);
        }

        private bool isRegister = true;

        public bool IsRegister
        {
            get => isRegister;
            set => SetProperty(ref isRegister, value);
        }

        private byte[] ARCAndPeopleBytes { get; set; }
        private ImageSource arcAndPeopleImage;

        /// <summary>
        /// 本人持有ARC正面照
        /// </summary>
        public ImageSource ARCAndPeopleImage
        {
            get => arcAndPeopleImage;
            set => SetProperty(ref arcAndPeopleImage, value);
        }

        public Func<Task<byte[]>> SignatureFromStream { get; set; }
        public byte[] Signature { get; set; }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> PhotoCommand { get; }
        public DelegateCommand<string> CameraCommand { get; }

        public DelegateCommand<string> TapCommand { get; set; }
        public ScrollView scrollView { get; set; }
        public SignaturePad.Forms.SignaturePadView signaturePadView { get; set; }

        public RegisterPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);
            NextCommand = new DelegateCommand(Next);

            IsARCAndPeoplePhoto = false;
            // Date format exposed through DateFormat for showing ArcExpireDate and Birthday.
            DateFormat = "yyyy/MM/dd";
        }

        /// <summary>
        /// Init runs on every arrival at this page, so coming back here replaces anything typed
        /// with the stored member values.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }

        /// <summary>
        /// Both branches copy the same seven values. The second branch first restores the member
        /// saved under "AppMember", the key ScanARCPageViewModel writes after a successful scan. If
        /// nothing is stored, the fields keep their current values.
        /// </summary>
        private void Init()
        {
            if (AppData.member != null)
            {
                ARC = AppData.member.ArcNo;
                ArcExpireDate = AppData.member.ArcExpire;
                Birthday = AppData.member.BirthDay;
                Name = AppData.member.MemberName;
                FirstName = AppData.member.FirstName;
                MidName = AppData.member.MidName;
                LastName = AppData.member.LastName;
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
                    FirstName = AppData.member.FirstName;
                    MidName = AppData.member.MidName;
                    LastName = AppData.member.LastName;
                }
            }
        }

        /// <summary>
        /// Pushes PHPScanARCPage by a relative name instead of popping the current page.
        /// </summary>
        private async void Back()
        {
            await NavigationService.NavigateAsync("PHPScanARCPage");
        }

        /// <summary>
        /// Checks run in this order: first name, last name, ARC present, ARC exactly ten
        /// characters, then expiry. Nothing is written to AppData.member until all of them pass.
        /// </summary>
        async void Next()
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

            if (string.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("1", "69");
                return;
            }

            // The raw string is measured, so surrounding spaces count: "A123456789" passes, while
            // "A12345678" fails.
            if (ARC.Length != 10)
            {
                await DisplayAlertAsync("1", "Please enter the correct ARC number");
                return;
            }

            try
            {
                // TimeSpan.Days drops the fractional day, and DateTime.Now carries the time of
                // day. For an expiry at midnight 31 days ahead, checked at 10:00, the span is 30
                // days 14 hours, Days is 30, and the ARC is refused; 32 days ahead gives 31 and
                // passes. An expired card gives a negative count and is refused too.
                TimeSpan timeSpan = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);
                int day = timeSpan.Days;

                if (day <= 30)
                {
                    await DisplayAlertAsync("2", "77");
                    return;
                }

                // The full name is built as last, first, then middle, each trimmed and joined by
                // single spaces: "Cruz ", " Ana" and "Lopez" give "Cruz Ana Lopez". An empty
                // middle name adds nothing.
                Name = LastName.Trim();
                Name = Name + " " + FirstName.Trim();

                if (!string.IsNullOrEmpty(midName))
                {
                    Name = Name + " " + MidName.Trim();
                }


                // The edited values are copied into the in-memory member before the confirmation
                // prompt, so they stay there even if the user answers No or the check fails. They
                // reach storage only on success.
                if (AppData.member != null)
                {
                    AppData.member.ArcNo = ARC;
                    AppData.member.ArcExpire = ArcExpireDate;
                    AppData.member.BirthDay = Birthday;
                    AppData.member.MemberName = Name;
                    AppData.member.FirstName = FirstName;
                    AppData.member.LastName = LastName;
                    AppData.member.MidName = MidName;
                    AppData.member.country_id = AppData.Language;

                    // Nothing is sent unless the user confirms. The loading dialog closes when the
                    // using block ends, including when an exception leaves it.
                    if (await DisplayAlertAsync("1", "193", "Yes", "No"))
                    {
                        using (UserDialogs.Instance.Loading("Loading...."))
                        {
                            Data6Service dataService = new Data6Service();
                            var result = await dataService.CheckARCInfo(AppData.member);
                            if (result != null)
                            {
                                // On "0000", RegisterPage becomes 0 for a logged-in user and 2
                                // otherwise, and the member is saved under "AppMember". Only after
                                // navigating to PHPRegisterInputPage is RegisterPageAsync called
                                // with the device ID and 2. Any other code shows the server's
                                // message, and a null result shows a generic error.
                                if (result.code == "0000")
                                {
                                    Data6Service data7 = new Data6Service();

                                    if (AppData.HasLogin == 1)
                                    {
                                        AppData.RegisterPage = 0;
                                    }
                                    else
                                    {
                                        AppData.RegisterPage = 2;
                                    }

                                    AppData.SaveObject<Member>("AppMember", AppData.member);
                                    await NavigationService.NavigateAsync("PHPRegisterInputPage");
                                    await data7.RegisterPageAsync(AppData.DeviceID, 2);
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
                    // With no member in memory there is nothing to check, so the user is sent back
                    // to the scan page.
                    await NavigationService.NavigateAsync("PHPScanARCPage");
                }

            }
            catch (Exception ex)
            {
                // Any exception from the checks, the service calls or navigation ends here, and
                // its message goes to ErrorNotice.Notice_Guest.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }
    }
}
