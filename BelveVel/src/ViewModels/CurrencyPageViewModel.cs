/*
 * Lets the user pick a currency and a payment type from lists chosen by AppData.CountryId. It then
 * loads the exchange rate for that currency, records the choice in AppData and opens Rate2Page.
 * Payment-type labels are plain strings and are turned into numeric AppData.PaymentType codes by
 * exact text match. The constructor's labels must stay identical to those compared in
 * OnNavigateBackCommandExecuted. LogoutCommand clears the session and returns to the login page.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelveVel.ViewModels
{
    public class CurrencyPageViewModel : ChildViewModelBase
    {
        public string Text142 { get { return text142; } set { SetProperty(ref text142, value); } }
        public string Text153 { get { return text153; } set { SetProperty(ref text153, value); } }
        public string Text154 { get { return text154; } set { SetProperty(ref text154, value); } }
        public string Text155 { get { return text155; } set { SetProperty(ref text155, value); } }

        public string Currency { get { return currency; } set { SetProperty(ref currency, value); } }
        public string PaymentType { get { return paymentType; } set { SetProperty(ref paymentType, value); } }
        public ObservableCollection<string> PaymentTypeList { get { return paymentTypeList; } set { SetProperty(ref paymentTypeList, value); } }
        public ObservableCollection<string> CurrencyList { get { return currencyList; } set { SetProperty(ref currencyList, value); } }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand LogoutCommand { get; }

        string currency;
        string paymentType;
        ObservableCollection<string> paymentTypeList;
        ObservableCollection<string> currencyList;

        string text142 = Language.GetString("142");
        string text153 = Language.GetString("153");
        string text154 = Language.GetString("154");
        string text155 = Language.GetString("155");

        public CurrencyPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(OnNavigateBackCommandExecuted);
            LogoutCommand = new DelegateCommand(Logout);

            var s = new List<string>();
            var s2 = new List<string>();
            // Only the VND and PHP country ids fill the lists; any other id leaves both pickers
            // empty.
            if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                s.Add("Nhận tại ngân hàng");
                s.Add("Chuyển khoản");
                s.Add("Chuyển tận nhà");
                s2.Add("VND");
                s2.Add("USD");
            }
            else if (AppData.CountryId == (int)Models.Language.Types.PHP)
            {
                s.Add("Cash Pick Up");
                s.Add("Bank Account");
                s2.Add("PHP");
            }
            PaymentTypeList = new ObservableCollection<string>(s);
            CurrencyList = new ObservableCollection<string>(s2);
        }

        /// <summary>
        /// Resets the order and login token only when the base dialog returns true.
        /// </summary>
        async void Logout()
        {
            if (await DisplayAlertAsync("1", "127", "128", "129"))
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                await NavigationService.NavigateAsync("/LoginPage");
            }
        }

        /// <summary>
        /// Requires a currency first, then fetches its rate and maps the selected label to a
        /// payment-type code before going to Rate2Page.
        /// </summary>
        async void OnNavigateBackCommandExecuted()
        {
            try
            {
                if (string.IsNullOrEmpty(Currency))
                {
                    await DialogService.DisplayAlertAsync(Language.GetString("2"), Language.GetString("167"), "Ok");
                    return;
                }
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    var ds = new DataService();
                    var result = await ds.LoadRateAsync(Currency);
                    // Rate and Currency are stored before the payment type is validated, so a
                    // missing type still leaves them updated.
                    if (result.code == "0000")
                    {
                        AppData.Rate = (double)result.data;
                        AppData.Currency = Currency;
                        AppData.PaymentType = 0;
                        // The Vietnamese labels map to 1, 2 and 3; the two English labels below
                        // map to 1 and 2. At most one check matches, and an unknown or empty label
                        // leaves 0.
                        if (PaymentType == "Nhận tại ngân hàng") AppData.PaymentType = 1;
                        if (PaymentType == "Chuyển khoản") AppData.PaymentType = 2;
                        if (PaymentType == "Chuyển tận nhà") AppData.PaymentType = 3;

                        if (paymentType == "Cash Pick Up") AppData.PaymentType = 1;
                        if (paymentType == "Bank Account") AppData.PaymentType = 2;

                        // Code 0 means no recognised type was chosen; a warning is shown and
                        // navigation stops.
                        if (AppData.PaymentType == 0)
                        {
                            await DisplayAlertAsync(Language.Warning, "166");
                            return;
                        }
                        // A failed navigation shows its exception message rather than throwing.
                        var npage = await NavigationService.NavigateAsync("Rate2Page");
                        if (!npage.Success) await DialogService.DisplayAlertAsync(Language.GetString("2"), npage.Exception.Message, "Ok");
                    }
                    else
                    {
                        await DialogService.DisplayAlertAsync(Language.GetString("2"), result.message, "Ok");
                    }
                }
            }
            catch (Exception exp)
            {
                await DialogService.DisplayAlertAsync("Gagal", exp.Message, "Ok");
            }
        }
    }
}
