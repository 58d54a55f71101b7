/*
 * Shows the card number, name, expiry date and birthday read by the scan so the user can correct
 * them, then saves the edited member and moves on to VNDRegister2Page. The values come from
 * AppData.member, which ScanPageViewModel.Next sets, or from the copy saved under "AppMember" when
 * the in-memory member is null. Next checks the fields in order and blocks cards that expire
 * within 30 days. Only after the user confirms does it save the member and report register page 2
 * to the server.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.ViewModels;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class ScanPreviewPageViewModel : ViewModelBase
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

        /// <summary>
        /// These initializers read AppData.member when the view model is built, falling back to
        /// today and to a birthday twenty years back. Init replaces them on each navigation when a
        /// member is found.
        /// </summary>
        private DateTime arcExpireDate = AppData.member == null ? DateTime.Today : AppData.member.ArcExpire;
        public DateTime ArcExpireDate
        {
            get { return arcExpireDate; }
            set { SetProperty(ref arcExpireDate, value); }
        }

        private DateTime birthday = (AppData.member == null ? DateTime.Today.AddYears(-20) : AppData.member.BirthDay);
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

        public ScanPreviewPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = "Registrasi";
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);

            // Fixed year-first pattern exposed to the page for the two dates.
            DateFormat = "yyyy/MM/dd";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Init();
        }

        /// <summary>
        /// Fills the editable fields from AppData.member, first loading it from the "AppMember"
        /// store when it is null. If neither source has a member, the fields keep their earlier
        /// values.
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

        /// <summary>
        /// Same platform split as ScanPageViewModel.Back: relative navigation on iOS 12, and
        /// elsewhere absolute navigation that replaces the stack.
        /// </summary>
        private async void Back()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDScanPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/VNDScanPage");
                }
            }
            else { await NavigationService.NavigateAsync("/VNDScanPage"); }
        }

        private async void Next()
        {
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
            // The card number must be exactly 10 characters; for example "AB12345678" passes,
            // while 9 or 11 characters stop here.
            if (ARC.Length != 10)
            {
                await DisplayAlertAsync("1", "Số thẻ cư trú của bạn nhập không chính xác, vui lòng nhập lại. Lưu ý: Số thẻ cư trú bao gồm 10 ký tự");
                return;
            }
            try
            {
                // TimeSpan.Days drops partial days, so an expiry 30 days and 23 hours away still
                // counts as 30 and is refused, while 31 full days passes.
                var totalTime = new TimeSpan(arcExpireDate.Ticks - DateTime.Now.Ticks);
                if (totalTime.Days <= 30)
                {
                    await DisplayAlertAsync("2", "77");
                    return;
                }

                if (AppData.member != null)
                {
                    // The edits are written into the member before the confirmation dialog, so
                    // cancelling keeps them in memory but not in the saved copy.
                    AppData.member.ArcNo = ARC;
                    AppData.member.ArcExpire = ArcExpireDate;
                    AppData.member.BirthDay = Birthday;
                    AppData.member.MemberName = Name;

                    if (await DisplayAlertAsync("1", "193", "Xác nhận", "Hủy"))
                    {
                        Data6Service data6Service = new Data6Service();
                        // On confirm, RegisterPage 2 and the member are saved before navigating,
                        // and the server is told about page 2 only after the navigation completes.
                        AppData.RegisterPage = 2;
                        AppData.SaveObject<Member>("AppMember", AppData.member);
                        await NavigationService.NavigateAsync("VNDRegister2Page");
                        await data6Service.RegisterPageAsync(AppData.DeviceID, 2);
                    }
                }
                else
                {
                    // With no member there is nothing to register, so the user is sent back to the
                    // scan page.
                    await NavigationService.NavigateAsync("VNDScanPage");
                }

            }
            catch (Exception e)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", e.Message, NavigationService);
            }
        }
    }
}
