/*
 * Shows the transfer details of an order that an earlier page left in AppData.Order. The
 * constructor copies the total, bank name, bank code, account and expiry text into bindable
 * properties. It then sets AppData.Order to null, so a later instance finds nothing to show,
 * clears AppData.ViewURL and asks the platform ISystemService to unlock screenshots. The close
 * command reads the FromList flag captured at construction to decide between the order list and
 * the main page. It picks a relative or absolute navigation path from the platform and the iOS
 * major version.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using System;
using System.Text;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class BankAccountPageViewModel : ViewModelBase
    {
        private string type = "";


        private string totalAmount = null;
        public string TotalAmount
        {
            get { return this.totalAmount; }
            set
            {
                this.SetProperty(ref this.totalAmount, value);
            }
        }
        private string bankName = null;
        public string BankName
        {
            get { return this.bankName; }
            set
            {
                this.SetProperty(ref this.bankName, value);
            }
        }

        private string bankCode = null;
        public string BankCode
        {
            get { return this.bankCode; }
            set
            {
                this.SetProperty(ref this.bankCode, value);
            }
        }

        private string bankAccount = null;
        public string BankAccount
        {
            get { return this.bankAccount; }
            set
            {
                this.SetProperty(ref this.bankAccount, value);
            }
        }
        private string expireDate = null;
        public string ExpireDate
        {
            get { return this.expireDate; }
            set
            {
                this.SetProperty(ref this.expireDate, value);
            }
        }



        public DelegateCommand CloseCommand { get; }

        /// <summary>
        /// Captured from the order in the constructor and false when no order is waiting; Close
        /// uses it to choose where to go.
        /// </summary>
        private bool fromList { get; set; }

        public BankAccountPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.Title = Language.GetString("47");
            this.CloseCommand = new DelegateCommand(Close);
            this.fromList = false;
            // With no pending order every display property stays null and Close goes to the main
            // page.
            if (AppData.Order != null)
            {
                // The amount is shown with a fixed suffix character appended to the default
                // ToString of TotalAmount.
                this.TotalAmount = AppData.Order.TotalAmount.ToString() + "元";
                this.BankName = AppData.Order.ATMBankName;
                this.BankCode = AppData.Order.ATMBankCode;
                this.BankAccount = AppData.Order.ATMBankAccount;
                // The expiry line concatenates a fixed prefix with the order's ExpireDate as it
                // is, with no formatting of its own.
                this.ExpireDate = $"Thời hạn chuyển tiền vào tài khoản:" + AppData.Order.ExpireDate;
                this.fromList = AppData.Order.FromList;
                // Clearing has to come after every read above; reading AppData.Order after this
                // line would hit null.
                AppData.Order = null;
            }
            AppData.ViewURL = "";
            DependencyService.Get<ISystemService>().UnlockScreenshot();
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
        }


        /// <summary>
        /// On iOS 12 the page name is pushed relative to the current stack. On other iOS versions
        /// the leading slash resets the stack to that page. On every other platform the stack is
        /// reset to the page wrapped in a NavigationPage.
        /// </summary>
        private async void Close()
        {
            if (fromList)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (DeviceInfo.Version.Major == 12)
                    {
                        await this.NavigationService.NavigateAsync("VNDOrderListPage");
                    }
                    else
                    {
                        await this.NavigationService.NavigateAsync("/VNDOrderListPage");
                    }
                }
                else
                {
                    await this.NavigationService.NavigateAsync("/NavigationPage/VNDOrderListPage");
                }
            }
            else
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (DeviceInfo.Version.Major == 12)
                    {
                        await this.NavigationService.NavigateAsync("VNDMainPage");

                    }
                    else
                    {
                        await this.NavigationService.NavigateAsync("/VNDMainPage");

                    }
                }
                else
                {
                    await this.NavigationService.NavigateAsync("/NavigationPage/VNDMainPage");
                }
            }
        }
    }
}
