/*
 * Lets the user pick a currency and payment type for a transfer, then fetches the exchange rate
 * before showing the rate page. InitializeAsync loads the payment types from DataService into
 * PaymentTypeList, narrows them to the member's own type when AppData.MemberPaymentType is set,
 * and then hides the loading state. The constructor fills CurrencyList with VND and USD. OnSend
 * checks both picks, asks Data3Service for the rate of the chosen currency, stores rate, currency
 * and payment type in AppData for the later pages, and navigates to VNDRatePage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class PaymentTypePageViewModel : ViewModelBase
    {
        public PaymentTypePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            this.InitializeAsync();

            this.SendCommand = new DelegateCommand(this.OnSend);
            this.LogoutCommand = new DelegateCommand(this.Logout);
            this.BackCommand = new DelegateCommand(this.OnBack);

            List<String> currencyList = new List<string>();
            currencyList.Add("VND");
            currencyList.Add("USD");
            // When a recipient is edited from the main page, the currency picker is hidden and
            // Currency takes AppData.Currency. OnSend here still requires it to be non-empty, so
            // an empty stored currency blocks the page.
            if (AppData.From == "UpdateRecipientFromMain")
            {
                showCurrency = false;
                Currency = AppData.Currency;
            }
            CurrencyList = new ObservableCollection<string>(currencyList);
        }

        private string currency;
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        private PickerItem<int> paymentType;
        public PickerItem<int> PaymentType
        {
            get { return paymentType; }
            set { SetProperty(ref paymentType, value); }
        }

        private bool showcurrency = true;
        public bool showCurrency
        {
            get { return showcurrency; }
            set { SetProperty(ref showcurrency, value); }
        }


        private ObservableCollection<PickerItem<int>> paymentTypeList;
        public ObservableCollection<PickerItem<int>> PaymentTypeList
        {
            get { return paymentTypeList; }
            set { SetProperty(ref paymentTypeList, value); }
        }

        private ObservableCollection<string> currencyList;
        public ObservableCollection<string> CurrencyList
        {
            get { return currencyList; }
            set { SetProperty(ref currencyList, value); }
        }

        private bool isShowPaymentType;
        public bool IsShowPaymentType
        {
            get { return isShowPaymentType; }
            set { SetProperty(ref isShowPaymentType, value); }
        }

        private bool isShowLoading = true;
        public bool IsShowLoading
        {
            get { return isShowLoading; }
            set { SetProperty(ref isShowLoading, value); }
        }

        public List<AppPaymentType> sourcePaymentTypeList { get; set; }

        public DelegateCommand SendCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand BackCommand { get; }

        private async void InitializeAsync()
        {
            DataService service = new DataService();
            var res = await service.GetPaymetnType(AppData.Language);
            if (res != null && res.code == "0000" && res.data != null)
            {
                this.sourcePaymentTypeList = JsonConvert.DeserializeObject<List<AppPaymentType>>(res.data.ToString());
                if (this.sourcePaymentTypeList != null)
                {

                    List<PickerItem<int>> list = new List<PickerItem<int>>();
                    foreach (AppPaymentType item in this.sourcePaymentTypeList)
                    {
                        list.Add(new PickerItem<int>() { Key = item.key, Value = item.value});
                    }
                    // A member with a nonzero MemberPaymentType sees only that type. For example
                    // keys 1, 2 and 3 with MemberPaymentType 2 leave only key 2, and a value that
                    // matches no key leaves the list empty. Null or 0 keeps all types.
                    if (AppData.MemberPaymentType != null && AppData.MemberPaymentType != 0)
                    {
                        if (AppData.MemberPaymentType != null)
                            list = list.Where(c => c.Key == AppData.MemberPaymentType).ToList();
                    }
                    PaymentTypeList = new ObservableCollection<PickerItem<int>>(list);
                }
            }
            // Reached after any reply, including a failed one, in which case PaymentTypeList stays
            // null.
            IsShowPaymentType = true;
            IsShowLoading = false;
        }

        /// <summary>
        /// Pushes the main page with a relative path rather than popping back to it.
        /// </summary>
        private async void OnBack()
        {
            await this.NavigationService.NavigateAsync("VNDMainPage");
        }

        /// <summary>
        /// After confirmation, clears the order, login token and LoginStatus, then resets the stack
        /// to the login page.
        /// </summary>
        private async void Logout()
        {
            if (await this.DisplayAlertAsync("1", "127", "128", "129"))
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                await this.NavigationService.NavigateAsync("/LoginPage");
            }
        }

        private async void OnSend()
        {
            try
            {
                
               
                // The checks run from both missing, to currency only, to payment type only, so
                // each case gets its own message and only one message shows per tap.
                if (String.IsNullOrEmpty(Currency) && PaymentType == null )
                {
                    await DialogService.DisplayAlertAsync(Language.GetString("2"), "Xin vui lòng chọn loại tiền và hình thức nhận tiền tại Việt Nam ", "Ok");
                    return;
                }
                if (String.IsNullOrEmpty(Currency))
                {
                    await DialogService.DisplayAlertAsync(Language.GetString("2"), "Xin vui lòng chọn loại tiền sẽ nhận tại Việt Nam", "Ok");
                    return;
                }
                if (PaymentType == null)
                {
                    await DialogService.DisplayAlertAsync(Language.GetString("2"), "Xin vui lòng chọn hình thức nhận tiền tại Việt Nam", "Ok");
                    return;
                }
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    Data3Service service = new Data3Service();
                    // The rate is fetched for the chosen currency only, and the reply data is read
                    // as a double.
                    var res = await service.LoadRateAsync(this.Currency);
                    if (res.code == "0000")
                    {
                        // The order page's LoadData later compares this AppData.Rate with the rate
                        // from its own server check.
                        AppData.Rate = (double)res.data;
                        AppData.Currency = this.Currency;
                        AppData.PaymentType = this.PaymentType.Key;
                        // A picked item whose key is 0 is still rejected, but only after the rate
                        // and currency have been stored.
                        if (AppData.PaymentType == 0)
                        {
                            await this.DisplayAlertAsync(Language.Warning, "Xin vui lòng chọn hình thức nhận tiền tại Việt Nam");
                            return;
                        }
                        // Pushes the rate page onto the current stack.
                        await this.NavigationService.NavigateAsync("VNDRatePage");
                    }
                    else
                    {
                        // Any code but 0000 shows the server's message and keeps the user on this
                        // page with AppData unchanged.
                        await this.DisplayAlertAsync("2", res.message);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either service call or from navigation end here, after the
                // loading dialog has been disposed.
                await ErrorNotice.Notice(this.DialogService, "Thất bại", ex.Message, this.NavigationService);
            }
        }
    }
}
