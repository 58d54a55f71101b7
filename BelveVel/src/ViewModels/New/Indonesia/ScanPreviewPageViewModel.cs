/*
 * Shows the values read from the card scan so the user can check and edit them, then moves
 * registration on. Each navigation to the page runs Init, which copies number, expiry, birth date
 * and name from AppData.member, or from the member saved under "AppMember" when none is in memory.
 * Next validates the edited values, writes them back into AppData.member and asks for
 * confirmation. On confirmation it saves the member, navigates to the next page and calls
 * RegisterPageAsync with step 2.
 */
using Newtonsoft.Json;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class ScanPreviewPageViewModel : ViewModelBase
    {
        private string name;
        private string arc;
        /// <summary>
        /// These initialisers read AppData.member when the view model is built. Without a member,
        /// the dates start at today and at 20 years before today, and Init overwrites them once a
        /// member is found.
        /// </summary>
        private DateTime arcExpireDate = AppData.member == null ? DateTime.Today : AppData.member.ArcExpire;
        private DateTime birthday = AppData.member == null ? DateTime.Today.AddYears(-20) : AppData.member.BirthDay;
        private string dateFormat;
        public ScrollView scrollView { get; set; }
        public string Name
        {
            get { return name; }
            set { this.SetProperty(ref name, value); }
        }
        public string ARC
        {
            get { return arc; }
            set { this.SetProperty(ref arc, value); }
        }
        public DateTime ArcExpireDate
        {
            get { return arcExpireDate; }
            set { this.SetProperty(ref arcExpireDate, value); }
        }
        public DateTime Birthday
        {
            get { return birthday; }
            set { this.SetProperty(ref birthday, value); }
        }
        public string DateFormat
        {
            get { return dateFormat; }
            set { this.SetProperty(ref dateFormat, value); }
        }
        public Prism.Commands.DelegateCommand NextCommand { get; }
        public Prism.Commands.DelegateCommand BackCommand { get; }

        public ScanPreviewPageViewModel(
            Prism.Navigation.INavigationService navigationService,
            Prism.Services.IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Registrasi";
            NextCommand = new Prism.Commands.DelegateCommand(Next);
            BackCommand = new Prism.Commands.DelegateCommand(Back);
            DateFormat = "yyyy/MM/dd";
        }

        /// <summary>
        /// Init runs on every navigation to the page, so coming back here reloads the fields from
        /// AppData.member.
        /// </summary>
        public override void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }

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
                // Falls back to the member the scan page saved under "AppMember". If nothing is
                // stored, the fields keep their current values and AppData.member stays null.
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
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Only iOS major version 12 navigates relatively. Other iOS versions and other
                // platforms navigate absolutely, which in Prism replaces the stack with the scan
                // page.
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("IDRScanPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/IDRScanPage");
                }
            }
            else
                await NavigationService.NavigateAsync("/IDRScanPage");
        }
        
        private async void Next()
        {
            if (string.IsNullOrEmpty(Name))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan nama");
                return;
            }
            if (string.IsNullOrEmpty(ARC))
            {
                await DisplayAlertAsync("Peringatan", "Silahkan masukkan no ARC");
                return;
            }
            // Exactly 10 characters are required. The alert describes 2 letters and 8 digits, but
            // only the length is checked.
            if (ARC.Length != 10)
            {
                await DisplayAlertAsync("Peringatan", "No ARC kurang lengkap, total jumlah No ARC adalah 10 (2 HURUF + 8 ANGKA), bisa dilihat disebelah kiri atas KARTU ARC");
                return;
            }
            
            try
            {
                // TimeSpan.Days drops the fractional day, so an expiry 30.9 days away gives 30 and
                // is rejected, while 31.2 days gives 31 and passes. Past expiries give negative
                // days and are rejected as well.
                TimeSpan ConvertTime = new TimeSpan(this.arcExpireDate.Ticks - DateTime.Now.Ticks);
                if (ConvertTime.Days <= 30)
                {
                    await DisplayAlertAsync("2","77");
                    return;
                }
                // Without a member in memory there is nothing to update, so the user is sent back
                // to the scan page.
                if (AppData.member != null)
                {
                    // The edits are written into AppData.member before the confirmation. Choosing
                    // the second button therefore leaves them in memory without saving them.
                    AppData.member.ArcNo = ARC;
                    AppData.member.ArcExpire = ArcExpireDate;
                    AppData.member.BirthDay = Birthday;
                    AppData.member.MemberName = Name;
                    var ok = await DisplayAlertAsync("1", "193", "Benar", "Salah");
                    if (ok)
                    {
                        Data6Service _service = new Data6Service();
                        AppData.RegisterPage = 2;
                        AppData.SaveObject("AppMember", AppData.member);
                        await NavigationService.NavigateAsync("IDRRegister2Page");
                        // Awaited only after navigation to the next page finishes. An exception
                        // here reaches the catch below after the page has already changed.
                        await _service.RegisterPageAsync(AppData.DeviceID, 2);
                    }
                }
                else
                    await NavigationService.NavigateAsync("IDRScanPage");

            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }

    }
}
