/*
 * Shows the ARC details read by the scan so the user can check and edit them, then writes the
 * edited values back into AppData.member and moves to the next registration page. Values come from
 * AppData.member, or from the "AppMember" object saved by the scan page when the in-memory member
 * is null. Next validates the fields and builds the full name. After a Yes/No confirmation it
 * saves the member and reports page 2 to the server.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class ScanPreviewPageViewModel : ViewModelBase
    {
        public ScrollView scrollView { get; set; }

        private string name;

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        private string firstName;

        public string FirstName
        {
            get { return firstName; }
            set { SetProperty(ref firstName, value); }
        }

        private string midName;

        public string MidName
        {
            get { return midName; }
            set { SetProperty(ref midName, value); }
        }

        private string lastName;

        public string LastName
        {
            get { return lastName; }
            set { SetProperty(ref lastName, value); }
        }

        private string arc;

        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
        }

        /// <summary>
        /// Field initializers read AppData.member when the view model is built. Without a member,
        /// the expiry defaults to today and the birthday to twenty years ago; Init overwrites both
        /// once a member is found.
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

        private string dateFormat;

        public string DateFormat
        {
            get { return dateFormat; }
            set { SetProperty(ref dateFormat, value); }
        }

        public DelegateCommand NextCommand { get; }

        public DelegateCommand BackCommand { get; }

        public ScanPreviewPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Registrasi";

            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);

            // A .NET custom date format: four-digit year, then two-digit month and day, separated
            // by slashes.
            DateFormat = "yyyy/MM/dd";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Init();
        }

        /// <summary>
        /// Runs on every navigation to this page, so returning here refreshes all seven fields from
        /// the member.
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
                // Falls back to saved storage and keeps the loaded object in AppData.member. If
                // that also yields null, the fields keep their current values.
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

        private async void Back()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                // As on the scan page, only iOS major version 12 uses the relative route.
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPScanPage");
                }
                else
                {
                    //後面斜線表清空
                    await NavigationService.NavigateAsync("/PHPScanPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/PHPScanPage");
            }
        }

        private async void Next()
        {
            if (String.IsNullOrEmpty(FirstName))
            {
                await DisplayAlertAsync("1", "Please enter the first name");
                return;
            }

            if (String.IsNullOrEmpty(LastName))
            {
                await DisplayAlertAsync("1", "Please enter the last name");
                return;
            }

            if (String.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("1", "69");
                return;
            }

            // The ARC value must be exactly 10 characters; its content is not checked.
            if (ARC.Length != 10)
            {
                await DisplayAlertAsync("1", "Please enter the correct ARC number");
                return;
            }


            try
            {
                // Days is the whole-day part of the difference, truncated toward zero. An expiry
                // 30 days and 20 hours ahead gives 30 and is rejected; 31 days ahead passes; any
                // past date gives zero or less and is rejected.
                TimeSpan span = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);

                if (span.Days <= 30)
                {
                    //當歲ARC證號已一個月內過期
                    await DisplayAlertAsync("2", "77");
                    return;
                }

                // The full name is last, then first, then middle, each trimmed and joined by
                // single spaces. Last " X", first "Y " and middle "Z" give "X Y Z"; an empty
                // middle name adds nothing. Only Name is trimmed, and the separate name fields are
                // stored as entered.
                Name = LastName.Trim();
                Name = Name + " " + FirstName.Trim();

                if (!String.IsNullOrEmpty(midName))
                {
                    Name = Name + " " + MidName.Trim();
                }

                if (AppData.member != null)
                {
                    // The member in memory is updated before the confirmation. Answering No leaves
                    // these changes in memory but unsaved and stays on this page.
                    AppData.member.ArcNo = ARC;
                    AppData.member.ArcExpire = ArcExpireDate;
                    AppData.member.BirthDay = Birthday;
                    AppData.member.MemberName = Name;

                    AppData.member.FirstName = FirstName;
                    AppData.member.LastName = LastName;
                    AppData.member.MidName = MidName;

                    var isAlert = await DisplayAlertAsync("1", "193", "Yes", "No");

                    if (isAlert == true)
                    {
                        Data6Service service = new Data6Service();

                        AppData.RegisterPage = 2;

                        AppData.SaveObject("AppMember", AppData.member);
                        // Navigation is awaited before the server hears about page 2, so that
                        // report goes out after the next page is shown.
                        await NavigationService.NavigateAsync("PHPRegister2Page");

                        //取解析並發送API
                        await service.RegisterPageAsync(AppData.DeviceID, 2);
                    }
                }
                else
                {
                    // Without a member there is nothing to update, so the user is sent back to
                    // scan again.
                    await NavigationService.NavigateAsync("PHPScanPage");
                }
            }
            catch (Exception err)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", err.Message, NavigationService);
            }
        }
    }
}
