/*
 * Shows the ATM transfer details of the current AppData.Order and returns to the main page when
 * closed. The constructor reads the amount, bank name, bank code, account number and expiry
 * straight from AppData.Order, so the order must be set before this page is created. Close clears
 * the shared order and then navigates.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class BankAccountPageViewModel : ViewModelBase
    {
        private string totalAmount;

        public string TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        private string bankName;

        public string BankName
        {
            get { return bankName; }
            set { SetProperty(ref bankName, value); }
        }
        private string bankCode;

        public string BankCode
        {
            get { return bankCode; }
            set { SetProperty(ref bankCode, value); }
        }
        private string bankAccount;

        public string BankAccount
        {
            get { return bankAccount; }
            set { SetProperty(ref bankAccount, value); }
        }
        private string expireDate;

        public string ExpireDate
        {
            get { return expireDate; }
            set { SetProperty(ref expireDate, value); }
        }

        public DelegateCommand CloseCommand { get; }

        private string type = "";

        public BankAccountPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Language.GetString("47");
            CloseCommand = new DelegateCommand(Close);

            // Appends the currency sign after the number, e.g. a TotalAmount of 1500 shows as
            // "1500元".
            TotalAmount = AppData.Order.TotalAmount.ToString() + "元";
            BankName = AppData.Order.ATMBankName;
            BankCode = AppData.Order.ATMBankCode;
            BankAccount = AppData.Order.ATMBankAccount;
            ExpireDate = "Masa berlaku pembayaran:" + AppData.Order.ExpireDate;
            // BarcodePageViewModel and WebPageViewModel read ViewURL in their constructors; it is
            // emptied here.
            AppData.ViewURL = "";
            // Turns screenshot blocking off, the blocking that BarcodePageViewModel turns on.
            DependencyService.Get<ISystemService>().UnlockScreenshot();
        }
        /// <summary>
        /// The order is cleared before navigating. On iOS 12 the main page is pushed by relative
        /// name, on other iOS versions the absolute "/IDRMainPage" resets the stack, and elsewhere
        /// the stack is reset to a NavigationPage root holding IDRMainPage.
        /// </summary>
        private async void Close()
        {
            AppData.Order = null;
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("IDRMainPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/IDRMainPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/NavigationPage/IDRMainPage");
            }
        }
    }
}
