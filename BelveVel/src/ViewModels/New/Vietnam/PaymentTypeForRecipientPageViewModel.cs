/*
 * Lets the user pick a payment type and a currency for a recipient before moving on to the
 * recipient page. The constructor starts InitializeAsync, which loads the payment types from
 * DataService into PaymentTypeList and then hides the loading state, and it fills CurrencyList
 * with VND and USD. OnSend checks the picks, stores them in AppData.PaymentType and
 * AppData.Currency for the later pages, and navigates to VNDRecipientPage. Logout clears the login
 * state kept in AppData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    public class PaymentTypeForRecipientPageViewModel : ViewModelBase
    {
        public PaymentTypeForRecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // The payment types arrive after the constructor returns. Until then IsShowLoading
            // stays true and IsShowPaymentType false.
            this.InitializeAsync();

            this.SendCommand = new DelegateCommand(this.OnSend);
            this.LogoutCommand = new DelegateCommand(this.Logout);
            this.BackCommand = new DelegateCommand(this.OnBack);

            List<String> currencyList = new List<string>();
            currencyList.Add("VND");
            currencyList.Add("USD");
            // When the recipient is edited from the main page, the currency picker is hidden. In
            // that case Currency keeps the stored currency, and OnSend does not ask for it.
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

        /// <summary>
        /// Holds the payment types parsed from the server reply, and stays null when the reply
        /// fails.
        /// </summary>
        public List<AppPaymentType> sourcePaymentTypeList { get; set; }

        public DelegateCommand SendCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand BackCommand { get; }

        private async void InitializeAsync()
        {
            DataService service = new DataService();
            var res = await service.GetPaymetnType(AppData.Language);
            // On a null reply, another code or missing data, PaymentTypeList stays null. The
            // picker is still shown and the loading state hidden, so the picker appears with no
            // items.
            if (res != null && res.code == "0000" && res.data != null)
            {
                this.sourcePaymentTypeList = JsonConvert.DeserializeObject<List<AppPaymentType>>(res.data.ToString());
                if (this.sourcePaymentTypeList != null)
                {

                    List<PickerItem<int>> list = new List<PickerItem<int>>();
                    foreach (AppPaymentType item in this.sourcePaymentTypeList)
                    {
                        // Each server entry becomes one picker item with its key and value copied
                        // unchanged, and the server's order is kept.
                        list.Add(new PickerItem<int>() { Key = item.key, Value = item.value});
                    }
                    PaymentTypeList = new ObservableCollection<PickerItem<int>>(list);
                }
            }
            IsShowPaymentType = true;
            IsShowLoading = false;
        }

        private async void OnBack()
        {
            await this.NavigationService.NavigateAsync("VNDMainPage");
        }

        /// <summary>
        /// After confirmation, forgets the order and login token, resets LoginStatus, and then
        /// resets the stack to the login page with an absolute path.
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
                // Currency is required only while its picker is shown. With the picker hidden, the
                // AppData.Currency value copied in the constructor is used.
                if (showCurrency && String.IsNullOrEmpty(Currency))
                {
                    await DialogService.DisplayAlertAsync(Language.GetString("2"), "Xin vui lòng chọn loại tiền sẽ nhận tại Việt Nam", "Ok");
                    return;
                }
                // Both values are written to AppData before the check below, so a tap with no
                // payment type still stores 0 and the currency. A null selection counts as key 0.
                AppData.PaymentType = this.PaymentType?.Key ?? 0;
                AppData.Currency = this.Currency;
                if (AppData.PaymentType == 0)
                {
                    await this.DisplayAlertAsync(Language.Warning, "Xin vui lòng chọn hình thức nhận tiền tại Việt Nam");
                    return;
                }
                // Reached only with a currency (when the picker is shown) and a nonzero payment
                // type.
                await this.NavigationService.NavigateAsync("VNDRecipientPage");
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(this.DialogService, "Thất bại", ex.Message, this.NavigationService);
            }
        }
    }
}
