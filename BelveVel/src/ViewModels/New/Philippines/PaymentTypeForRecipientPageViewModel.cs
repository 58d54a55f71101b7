/*
 * Loads the payment types offered for a Philippine recipient and drives a chain of dependent
 * pickers: type, then mode and first level, then second level. The choices and the next page are
 * recorded in shared AppData. The constructor clears the earlier AppData choices and starts an
 * async fetch that fills sourcePaymentTypeList and PaymentTypeList. Picker1Command and
 * Picker3Command then rebuild the lower picker lists from that cached tree and switch the IsShow
 * flags. NextCommand checks that a type was picked, stores its key and moves on to the recipient
 * page.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelveVel.ViewModels.New.Philippines
{
    /// <summary>
    /// Each property raises change notification through SetProperty, so any assignment here,
    /// including setting null, updates the bound view at once.
    /// </summary>
    public class PaymentTypeForRecipientPageViewModel : ViewModelBase
    {
        /// <summary>
        /// OnPicker1Command sets this label to fit the chosen type, for example "SSS Number" for
        /// key 4. Other types leave the label as it was.
        /// </summary>
        private string idText;
        public string IDText
        {
            get { return idText; }
            set { SetProperty(ref idText, value); }
        }

        /// <summary>
        /// No method in this class writes ID or PRN; only the bound view changes them.
        /// </summary>
        private string id;
        public string ID
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private string prn;
        public string PRN
        {
            get { return prn; }
            set { SetProperty(ref prn, value); }
        }

        /// <summary>
        /// OnPicker1Command sets IsShow1 to true only for type key 1. IsShow2 is true for keys 4
        /// and 5. IsShow4 is true for keys 4, 5 and 6. OnPicker3Command controls IsShow3 and
        /// IsShow5. No method here writes IsShow6.
        /// </summary>
        private bool isShow1;
        public bool IsShow1
        {
            get { return isShow1; }
            set { SetProperty(ref isShow1, value); }
        }

        private bool isShow2;
        public bool IsShow2
        {
            get { return isShow2; }
            set { SetProperty(ref isShow2, value); }
        }

        private bool isShow3;
        public bool IsShow3
        {
            get { return isShow3; }
            set { SetProperty(ref isShow3, value); }
        }

        private bool isShow4;
        public bool IsShow4
        {
            get { return isShow4; }
            set { SetProperty(ref isShow4, value); }
        }

        private bool isShow5;
        public bool IsShow5
        {
            get { return isShow5; }
            set { SetProperty(ref isShow5, value); }
        }

        private bool isShow6;
        public bool IsShow6
        {
            get { return isShow6; }
            set { SetProperty(ref isShow6, value); }
        }
        /// <summary>
        /// Starts at 12. OnPicker1Command sets it to 10 for type key 4 and back to 12 for keys 5
        /// and 6. Other keys leave the last value in place.
        /// </summary>
        private int maxLangth = 12;
        public int MaxLangth
        {
            get { return maxLangth; }
            set { SetProperty(ref maxLangth, value); }
        }

        private string currency;
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        /// <summary>
        /// The current selection, read by both OnPicker1Command and NextCommand. Its Key matches an
        /// AppPaymentType.key in sourcePaymentTypeList.
        /// </summary>
        private PickerItem<int> paymentType;
        public PickerItem<int> PaymentType
        {
            get { return paymentType; }
            set { SetProperty(ref paymentType, value); }
        }

        private PickerItem<int> paymentMode;
        public PickerItem<int> PaymentMode
        {
            get { return paymentMode; }
            set { SetProperty(ref paymentMode, value); }
        }

        /// <summary>
        /// Read by OnPicker3Command to choose the second-level list. OnPicker1Command clears it
        /// only for type key 6 and for unknown keys.
        /// </summary>
        private PickerItem<int> paymentLevel1;
        public PickerItem<int> PaymentLevel1
        {
            get { return paymentLevel1; }
            set { SetProperty(ref paymentLevel1, value); }
        }

        private PickerItem<int> paymentLevel2;
        public PickerItem<int> PaymentLevel2
        {
            get { return paymentLevel2; }
            set { SetProperty(ref paymentLevel2, value); }
        }

        /// <summary>
        /// These lists are replaced with new collections each time rather than changed in place, so
        /// the view rebinds to the whole new set.
        /// </summary>
        private ObservableCollection<PickerItem<int>> paymentTypeList;
        public ObservableCollection<PickerItem<int>> PaymentTypeList
        {
            get { return paymentTypeList; }
            set { SetProperty(ref paymentTypeList, value); }
        }

        private ObservableCollection<PickerItem<int>> paymentModeList;
        public ObservableCollection<PickerItem<int>> PaymentModeList
        {
            get { return paymentModeList; }
            set { SetProperty(ref paymentModeList, value); }
        }

        private ObservableCollection<PickerItem<int>> paymentLevel1List;
        public ObservableCollection<PickerItem<int>> PaymentLevel1List
        {
            get { return paymentLevel1List; }
            set { SetProperty(ref paymentLevel1List, value); }
        }

        private ObservableCollection<PickerItem<int>> paymentLevel2List;
        public ObservableCollection<PickerItem<int>> PaymentLevel2List
        {
            get { return paymentLevel2List; }
            set { SetProperty(ref paymentLevel2List, value); }
        }


        /// <summary>
        /// Starts true so the loading indicator shows from construction until InitializeAsync
        /// reaches its end.
        /// </summary>
        private bool isShowLoading = true;

        public DelegateCommand BackCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        /// <summary>
        /// Both handlers read the current selection properties, so the view must run them after
        /// PaymentType or PaymentLevel1 has changed.
        /// </summary>
        public DelegateCommand Picker1Command { get; }
        public DelegateCommand Picker3Command { get; }

        /// <summary>
        /// Holds the full deserialized tree: each type carries app_payment_mode and
        /// app_payment_level1, and each level1 entry carries app_payment_level2. The picker
        /// handlers query it again on every selection.
        /// </summary>
        public List<AppPaymentType> sourcePaymentTypeList { get; set; }


        private bool isShowPaymentType;
        public bool IsShowPaymentType
        {
            get { return isShowPaymentType; }
            set { SetProperty(ref isShowPaymentType, value); }
        }

        public bool IsShowLoading
        {
            get { return isShowLoading; }
            set { SetProperty(ref isShowLoading, value); }
        }
        public PaymentTypeForRecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // InitializeAsync is async void and is not awaited. The AppData resets and command
            // setup below therefore run before the fetch completes.
            InitializeAsync();


            // Clears the choices left by an earlier pass through this flow, so later pages do not
            // see stale type, level or NorlaTra values.
            AppData.PaymentType = 0;
            AppData.PaymentMode = 0;
            AppData.PaymentLevel1 = 0;
            AppData.PaymentLevel2 = 0;
            AppData.NorlaTraID = "";
            AppData.NorlaTraAmount = 0;

            BackCommand = new DelegateCommand(OnBack);
            LogoutCommand = new DelegateCommand(Logout);
            Picker1Command = new DelegateCommand(OnPicker1Command);
            // Despite the handler's name, this is the forward step: it validates the choice and
            // opens PHPRecipientPage.
            NextCommand = new DelegateCommand(OnNavigateBackCommandExecuted);
            Picker3Command = new DelegateCommand(OnPicker3Command);
            // Overwritten to 30000 each time this view model is built.
            AppData.MaxLimitPrice = 30000;
        }


        private async void InitializeAsync()
        {
            var dataService = new DataService();
            // The list is fetched for the current AppData.Language.
            var Response = await dataService.GetPaymetnType(AppData.Language);
            if (Response != null)
            {
                // Only code "0000" with non-null data fills the list. On any other outcome
                // PaymentTypeList stays null, and the flags at the end still switch.
                if (Response.code == "0000")
                {
                    if (Response.data != null)
                    {
                        // The payload is turned back into JSON text via ToString and then
                        // deserialized into the typed tree.
                        sourcePaymentTypeList = JsonConvert.DeserializeObject<List<AppPaymentType>>(Response.data.ToString());
                        if (sourcePaymentTypeList != null)
                        {
                            List<PickerItem<int>> paymentTypeList = new List<PickerItem<int>>();
                            // Entries with isIremit false are always offered and come first in the
                            // list.
                            foreach (var data in sourcePaymentTypeList.Where(c => c.isIremit == false))
                            {
                                paymentTypeList.Add(new PickerItem<int>() { Key = data.key, Value = data.value });
                            }

                            // Entries with isIremit true are added after them only when
                            // CanIRemitFee is exactly 1. A null value or any other value hides
                            // them.
                            if (AppData.CanIRemitFee != null)
                            {
                                if (AppData.CanIRemitFee == 1)
                                {
                                    foreach (var data in sourcePaymentTypeList.Where(c => c.isIremit == true))
                                    {
                                        paymentTypeList.Add(new PickerItem<int>() { Key = data.key, Value = data.value });
                                    }
                                }
                            }

                            if (AppData.MemberPaymentType == 4)
                            {
                                if (AppData.CanIRemitFee != null)
                                {
                                    if (AppData.CanIRemitFee == 1)
                                    {
                                        foreach (var data in sourcePaymentTypeList.Where(c => c.isIremit == true))
                                        {
                                            paymentTypeList.Add(new PickerItem<int>() { Key = data.key, Value = data.value });
                                        }
                                    }
                                }
                            }
                            else if (AppData.MemberPaymentType == 5)
                            {
                                if (AppData.CanIRemitFee != null)
                                {
                                    if (AppData.CanIRemitFee == 1)
                                    {
                                        foreach (var data in sourcePaymentTypeList.Where(c => c.isIremit == true))
                                        {
                                            paymentTypeList.Add(new PickerItem<int>() { Key = data.key, Value = data.value });
                                        }
                                    }
                                }
                            }
                            else if (AppData.MemberPaymentType == 6)
                            {
                                if (AppData.CanIRemitFee != null)
                                {
                                    if (AppData.CanIRemitFee == 1)
                                    {
                                        foreach (var data in sourcePaymentTypeList.Where(c => c.isIremit == true))
                                        {
                                            paymentTypeList.Add(new PickerItem<int>() { Key = data.key, Value = data.value });
                                        }
                                    }
                                }
                            }

                            // PaymentTypeList is only ever built from sourcePaymentTypeList, so
                            // any type the user picks has a matching entry in the cache.
                            PaymentTypeList = new ObservableCollection<PickerItem<int>>(paymentTypeList);
                        }
                    }
                }
            }
            // Runs whatever the fetch returned, so the picker area appears and loading stops even
            // when the list is empty or null.
            IsShowPaymentType = true;
            IsShowLoading = false;
        }

        private async void OnBack()
        {
            // A relative navigation, so the existing navigation stack is kept.
            await NavigationService.NavigateAsync("PHPMainPage");
        }

        private async void Logout()
        {
            // The call waits for the user's confirmation; nothing is cleared if they decline.
            var isYes = await DisplayAlertAsync("1", "127", "128", "129");
            if (isYes)
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                // The leading slash makes this an absolute Prism navigation, which replaces the
                // navigation stack with the login page.
                await NavigationService.NavigateAsync("/LoginPage");
            }
        }

        /// <summary>
        /// Works like this: with PaymentType.Key 4 it sets MaxLangth 10 and IDText "SSS Number",
        /// shows IsShow2 and IsShow4, hides IsShow1 and IsShow3, and fills PaymentLevel1List from
        /// the level1 entries of type 4. It then always rebuilds PaymentModeList from that type.
        /// </summary>
        private void OnPicker1Command()
        {
            if (PaymentType == null)
                return;

            List<PickerItem<int>> paymentLevel1List = new List<PickerItem<int>>();

            // Key 1 only turns IsShow1 on. The other flags and lists keep their earlier values.
            if (PaymentType.Key == 1)
            {
                IsShow1 = true;
            }
            else if (PaymentType.Key == 4)
            {
                MaxLangth = 10;
                IsShow1 = false;
                IsShow2 = true;
                IsShow4 = true;
                foreach (var data in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var pl1 in data.app_payment_level1)
                    {
                        paymentLevel1List.Add(new PickerItem<int>() { Key = pl1.key, Value = pl1.value });
                    }
                }
                PaymentLevel1List = new ObservableCollection<PickerItem<int>>(paymentLevel1List);

                IDText = "SSS Number";
                IsShow3 = false;
                // Level 2 is cleared because a new type makes the old second-level choice invalid,
                // while the level1 list has just been replaced.
                PaymentLevel2 = null;
            }
            else if (PaymentType.Key == 5)
            {
                MaxLangth = 12;
                IsShow1 = false;
                IsShow2 = true;
                IsShow4 = true;
                foreach (var data in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var pl1 in data.app_payment_level1)
                    {
                        paymentLevel1List.Add(new PickerItem<int>() { Key = pl1.key, Value = pl1.value });
                    }
                }
                PaymentLevel1List = new ObservableCollection<PickerItem<int>>(paymentLevel1List);

                IDText = "Pag-lbig Number";
                IsShow3 = false;
                PaymentLevel2 = null;
            }
            else if (PaymentType.Key == 6)
            {
                // Key 6 has no level pickers, so both level lists and both selections are cleared
                // and only the ID field (IsShow4) stays visible.
                MaxLangth = 12;
                IDText = "Philhealth Number";
                IsShow1 = false;
                IsShow2 = false;
                IsShow3 = false;
                IsShow4 = true;

                PaymentLevel1List = null;
                PaymentLevel2List = null;
                PaymentLevel1 = null;
                PaymentLevel2 = null;
            }
            else
            {
                // Any unknown key hides every section and also clears PaymentMode, which no other
                // branch does.
                IsShow1 = false;
                IsShow2 = false;
                IsShow3 = false;
                IsShow4 = false;

                PaymentLevel1List = null;
                PaymentLevel2List = null;
                PaymentMode = null;
                PaymentLevel1 = null;
                PaymentLevel2 = null;
            }

            // Runs for every key, including 1, 6 and unknown keys, so PaymentModeList always shows
            // the modes of the selected type. It is empty if that type has no modes.
            List<PickerItem<int>> paymentModeList = new List<PickerItem<int>>();
            foreach (var data in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
            {
                foreach (var pml in data.app_payment_mode)
                {
                    paymentModeList.Add(new PickerItem<int>() { Key = pml.key, Value = pml.value });
                }
            }
            PaymentModeList = new ObservableCollection<PickerItem<int>>(paymentModeList);
        }

        /// <summary>
        /// Works like this: level1 key 2 shows IsShow3 and IsShow5 and lists its app_payment_level2
        /// entries. Key 5 shows IsShow3 and lists its entries but leaves IsShow5 as it was. Any
        /// other key hides both and clears level 2.
        /// </summary>
        private void OnPicker3Command()
        {
            if (PaymentLevel1 == null)
                return;

            List<PickerItem<int>> paymentLevel2List = new List<PickerItem<int>>();
            if (PaymentLevel1.Key == 2)
            {
                IsShow3 = true;
                IsShow5 = true;
                // Both the current type and level1 key are matched, so the same level1 key under a
                // different type gives a different list.
                foreach (var data in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var pl1 in data.app_payment_level1.Where(c => c.key == PaymentLevel1.Key))
                    {
                        foreach (var pl2 in pl1.app_payment_level2)
                        {
                            paymentLevel2List.Add(new PickerItem<int>() { Key = pl2.key, Value = pl2.value });
                        }
                    }
                }
                PaymentLevel2List = new ObservableCollection<PickerItem<int>>(paymentLevel2List);
            }
            else if (paymentLevel1.Key == 5)
            {
                IsShow3 = true;

                foreach (var data in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var pl1 in data.app_payment_level1.Where(c => c.key == PaymentLevel1.Key))
                    {
                        foreach (var pl2 in pl1.app_payment_level2)
                        {
                            paymentLevel2List.Add(new PickerItem<int>() { Key = pl2.key, Value = pl2.value });
                        }
                    }
                }
                PaymentLevel2List = new ObservableCollection<PickerItem<int>>(paymentLevel2List);
            }
            else
            {
                IsShow3 = false;
                IsShow5 = false;

                PaymentLevel2List = null;
                PaymentLevel2 = null;
            }
        }

        async void OnNavigateBackCommandExecuted()
        {
            try
            {
                // Set before validation, so the currency is stored even when no type is chosen.
                AppData.Currency = "PHP";

                if (PaymentType == null)
                {
                    await DisplayAlertAsync(Language.Warning, "Please Select PaymentType");
                    return;
                }


                // Only the type key is written to AppData here. PaymentMode and the level values
                // in AppData keep the zeros set in the constructor.
                AppData.PaymentType = PaymentType.Key;
                await NavigationService.NavigateAsync("PHPRecipientPage");
            }
            catch (Exception e)
            {
                // Any exception from the alert or the navigation is shown as a "Failed" notice
                // with the exception message instead of propagating.
                await ErrorNotice.Notice(DialogService, "Failed", e.Message, NavigationService);
            }
        }
    }
}
