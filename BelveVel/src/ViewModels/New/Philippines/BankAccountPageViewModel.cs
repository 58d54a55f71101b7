/*
 * Shows the ATM transfer details for the order held in AppData.Order and goes back to the main
 * page when the user closes it. The constructor copies the amount, bank name, bank code, account
 * and due time from the shared order into bindable strings. It then clears AppData.ViewURL and
 * asks the platform system service to allow screenshots again. Close clears the shared order and
 * navigates to PHPMainPage by a route chosen per platform. The constructor reads AppData.Order
 * with no null check, so an order must be set before this page is created.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using BelveVel.Models;
using Xamarin.Essentials;
using System;
using System.Text;
using Xamarin.Forms;
using BelveVel.Service;

namespace BelveVel.ViewModels.New.Philippines
{
    public class BankAccountPageViewModel : ViewModelBase
    {

        private string totalAmount;
        private string bankName;
        private string bankCode;
        private string bankAccount;
        private string expireDate;

        public string TotalAmount { get => totalAmount; set => SetProperty(ref totalAmount, value); }
        public string BankName { get => bankName; set => SetProperty(ref bankName, value); }
        public string BankCode { get => bankCode; set => SetProperty(ref bankCode, value); }
        public string BankAccount { get => bankAccount; set => SetProperty(ref bankAccount, value); }
        public string ExpireDate { get => expireDate; set => SetProperty(ref expireDate, value); }
        public DelegateCommand CloseCommand { get; }

        public BankAccountPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = Language.GetString("47");
            CloseCommand = new DelegateCommand(Close);
            // The amount uses the default number formatting followed by a fixed currency suffix,
            // so a total of 5000 shows as "5000元".
            TotalAmount = AppData.Order.TotalAmount.ToString() + "元";
            BankName = AppData.Order.ATMBankName;
            BankCode = AppData.Order.ATMBankCode;
            BankAccount = AppData.Order.ATMBankAccount;
            ExpireDate = "ATM Transfer Due Time:"+ AppData.Order.ExpireDate;

            // 清空
            AppData.ViewURL = "";

            ISystemService sys = DependencyService.Get<ISystemService>();
            sys.UnlockScreenshot();//解除截图
        }

        // 结束按钮
        private async void Close()
        {
            // The order is cleared before navigating, so any page that reads AppData.Order
            // afterwards finds null.
            AppData.Order = null; // 清除order
            if (Device.RuntimePlatform == "iOS")
            {
                // On iOS 12 a relative route pushes the main page onto the current stack. Other
                // iOS versions use an absolute route, which resets the stack to PHPMainPage.
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPMainPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/PHPMainPage");
                }
            }
            else
            {
                // On other platforms the absolute route rebuilds the stack with PHPMainPage inside
                // a NavigationPage.
                await NavigationService.NavigateAsync("/NavigationPage/PHPMainPage");
            }
        }



    }
}
