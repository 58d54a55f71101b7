/*
 * Collects a PHP payout choice: a payment type and, for cash pickup, a payment mode. It then
 * fetches the PHP rate, stores the selection in AppData and moves to Rate2Page. PickerCommand sets
 * IsShow from the selected type's key. BackCommand does the validation, rate load and navigation,
 * and LogoutCommand clears the session. AppData.MaxLimitPrice is set to 30000 when the view model
 * is built and is changed again by the chosen mode.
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
    public class Currency2PageViewModel : ChildViewModelBase
    {
        public string Text142 { get { return text142; } set { SetProperty(ref text142, value); } }
        public string Text153 { get { return text153; } set { SetProperty(ref text153, value); } }
        public string Text154 { get { return text154; } set { SetProperty(ref text154, value); } }
        public string Text155 { get { return text155; } set { SetProperty(ref text155, value); } }

        /// <summary>
        /// True only while the selected payment type has key 1; set by OnPickerCommand.
        /// </summary>
        public bool IsShow { get { return isShow; } set { SetProperty(ref isShow, value); } }

        public string Currency { get { return currency; } set { SetProperty(ref currency, value); } }
        public PickerItem<int> PaymentType { get { return paymentType; } set { SetProperty(ref paymentType, value); } }
        /// <summary>
        /// Key 0 is never a list item; null is stored as mode 0, which the cash-pickup check
        /// rejects.
        /// </summary>
        public PickerItem<int> PaymentMode { get { return paymentMode; } set { SetProperty(ref paymentMode, value); } }
        public ObservableCollection<PickerItem<int>> PaymentTypeList { get { return paymentTypeList; } set { SetProperty(ref paymentTypeList, value); } }
        public ObservableCollection<PickerItem<int>> LocationList { get { return locationList; } set { SetProperty(ref locationList, value); } }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand PickerCommand { get; }

        bool isShow;
        string currency;
        PickerItem<int> paymentType;
        PickerItem<int> paymentMode;
        ObservableCollection<PickerItem<int>> paymentTypeList;
        ObservableCollection<PickerItem<int>> locationList;

        string text142 = Language.GetString("142");
        string text153 = Language.GetString("153");
        string text154 = Language.GetString("154");
        string text155 = Language.GetString("155");

        public Currency2PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(OnNavigateBackCommandExecuted);
            LogoutCommand = new DelegateCommand(Logout);
            PickerCommand = new DelegateCommand(OnPickerCommand);

            // Listed with Bank Account first, but only the Key values matter later: 1 is cash
            // pickup, 2 is bank account.
            List<PickerItem<int>> paymentTypeList = new List<PickerItem<int>>();
            paymentTypeList.Add(new PickerItem<int>() { Key = 2, Value = "Bank Account" });
            paymentTypeList.Add(new PickerItem<int>() { Key = 1, Value = "Cash Pick Up" });
            PaymentTypeList = new ObservableCollection<PickerItem<int>>(paymentTypeList);

            // Keys run 1 to 7 in display order; key 3 is the entry that raises the cash-pickup
            // limit.
            List<PickerItem<int>> locationList = new List<PickerItem<int>>();
            locationList.Add(new PickerItem<int>() { Key = 1, Value = "Cebuana" });
            locationList.Add(new PickerItem<int>() { Key = 2, Value = "M Lhuillier" });
            locationList.Add(new PickerItem<int>() { Key = 3, Value = "BDO/SM Mall/Palawan Pawn shop" });
            locationList.Add(new PickerItem<int>() { Key = 4, Value = "LBC Express" });
            locationList.Add(new PickerItem<int>() { Key = 5, Value = "Puregold" });
            locationList.Add(new PickerItem<int>() { Key = 6, Value = "RD Pawnshop" });
            locationList.Add(new PickerItem<int>() { Key = 7, Value = "Landbank" });
            LocationList = new ObservableCollection<PickerItem<int>>(locationList);
            // Written on every construction, so a higher limit left by an earlier visit is reset.
            AppData.MaxLimitPrice = 30000;
        }

        /// <summary>
        /// Clears the order and login state only when the base dialog returns true, then navigates
        /// absolutely to the login page.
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
        /// Does nothing when no type is selected, leaving IsShow as it was.
        /// </summary>
        private void OnPickerCommand()
        {
            if (PaymentType ==null)
            {
                return;
            }
            if (PaymentType.Key == 1) IsShow = true; else IsShow = false;

        }

        /// <summary>
        /// Despite its name, moves forward to Rate2Page. A type is required first; the rate is
        /// fetched before the selection is checked further.
        /// </summary>
        async void OnNavigateBackCommandExecuted()
        {
            try
            {
                if (PaymentType == null)
                {
                    await DisplayAlertAsync(Language.Warning, "Please Select PaymentType");
                    return;
                }
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    var ds = new DataService();
                    // The rate is always requested for "PHP", the currency stored below.
                    var result = await ds.LoadRateAsync("PHP");
                    // Only code "0000" stores anything; any other code shows the server message.
                    if (result.code == "0000")
                    {
                        // The rate is unboxed from result.data as a double.
                        AppData.Rate = (double)result.data;
                        AppData.Currency = "PHP";
                        // These four AppData values are written before the mode check, so an early
                        // return below still leaves them updated.
                        AppData.PaymentType = PaymentType.Key;
                        AppData.PaymentMode = PaymentMode == null ? 0 : PaymentMode.Key;
                        // Example: Cash Pick Up with mode key 3 sets the limit to 50000, and mode
                        // key 5 sets 30000. With no mode chosen it shows a warning and stops. Bank
                        // Account leaves the limit untouched.
                        if (AppData.PaymentType == 1)
                        {
                            if (AppData.PaymentMode == 3)
                            {
                                AppData.MaxLimitPrice = 50000;
                            }
                            if (AppData.PaymentMode == 0)
                            {
                                await DisplayAlertAsync(Language.Warning, "Please Select PaymentMode");
                                return;
                            }
                            if (AppData.PaymentMode != 3) AppData.MaxLimitPrice = 30000;
                        }
                        // A failed navigation is reported by its exception message instead of
                        // being thrown.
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
                // Catches failures from the rate call and the navigation and shows the exception
                // message.
                await DialogService.DisplayAlertAsync("Gagal", exp.Message, "Ok");
            }
        }
    }
}
