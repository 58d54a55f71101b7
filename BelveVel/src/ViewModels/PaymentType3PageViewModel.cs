/*
 * A view model for a form of cascading payment pickers that ends by storing the chosen payment
 * details in AppData and moving on to the next page. The constructor clears the payment fields in
 * AppData and fills the type and mode lists. Each of Picker1Command, Picker2Command and
 * Picker3Command reads the selection just made, shows or hides the next picker through the IsShow
 * flags and rebuilds or clears the lists and selections below it. BackCommand then checks the
 * selections and the entered ID, may confirm the ID through Data3Service, writes the results into
 * AppData and navigates to NorlaTraDatePage. Type key 1 instead goes straight to Currency2Page.
 */
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace BelveVel.ViewModels
{
    public class PaymentType3PageViewModel : ChildViewModelBase
    {
        /// <summary>
        /// The Text properties are label strings read from Language once, when the view model is
        /// built. Setting one later raises change notification but does not read Language again.
        /// </summary>
        private string text142 = Language.GetString("142");
        public string Text142
        {
            get { return text142; }
            set { SetProperty(ref text142, value); }
        }

        private string text153 = Language.GetString("153");
        public string Text153
        {
            get { return text153; }
            set { SetProperty(ref text153, value); }
        }

        private string text154 = Language.GetString("154");
        public string Text154
        {
            get { return text154; }
            set { SetProperty(ref text154, value); }
        }

        private string text155 = Language.GetString("155");
        public string Text155
        {
            get { return text155; }
            set { SetProperty(ref text155, value); }
        }


        /// <summary>
        /// IDText is the label for the ID entry. OnPicker2Command sets it to the number name that
        /// matches the chosen mode.
        /// </summary>
        private string idText;
        public string IDText
        {
            get { return idText; }
            set { SetProperty(ref idText, value); }
        }
        /// <summary>
        /// ID holds the entered account number. The submit handler checks its length against the
        /// chosen mode.
        /// </summary>
        private string id;
        public string ID
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// IsShow1 turns on when type key 2 is chosen. IsShow2 turns on for mode keys 4 and 5,
        /// IsShow3 when the level 1 entry has a second-level list, and IsShow4 whenever a mode is
        /// handled. Each flag is cleared again when a picker higher up changes.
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

        /// <summary>
        /// The default of 12 matches the exact length required for mode keys 5 and 6.
        /// OnPicker2Command drops it to 10 for mode key 4, whose ID must be 10 characters long.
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
        /// These four selections form a chain: the mode depends on the type, level 1 on the mode
        /// and level 2 on level 1. Any of them can be null while its picker is unused or after a
        /// picker above it is cleared.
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

        public DelegateCommand BackCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand Picker1Command { get; }
        public DelegateCommand Picker2Command { get; }
        public DelegateCommand Picker3Command { get; }

        /// <summary>
        /// The AppData payment fields are reset here so that values from an earlier pass through
        /// the flow do not reach later pages if this form is left before it is submitted.
        /// </summary>
        public PaymentType3PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            AppData.PaymentType = 0;
            AppData.PaymentMode = 0;
            AppData.PaymentLevel1 = 0;
            AppData.PaymentLevel2 = 0;
            AppData.NorlaTraID = "";
            AppData.NorlaTraAmount = 0;

            BackCommand = new DelegateCommand(OnNavigateBackCommandExecuted);
            LogoutCommand = new DelegateCommand(Logout);
            Picker1Command = new DelegateCommand(OnPicker1Command);
            Picker2Command = new DelegateCommand(OnPicker2Command);
            Picker3Command = new DelegateCommand(OnPicker3Command);

            // Type key 1 sends the submit handler to Currency2Page. Key 2 opens the mode picker
            // and the ID checks.
            List<PickerItem<int>> paymentType = new List<PickerItem<int>>();
            paymentType.Add(new PickerItem<int> { Key = 1, Value = "Bank, Cash pick up" });
            paymentType.Add(new PickerItem<int> { Key = 2, Value = "SSS, Pag-lbig, Philhealth" });
            PaymentTypeList = new ObservableCollection<PickerItem<int>>(paymentType);

            // Mode keys 4, 5 and 6 select the ID length rules and the level 1 list used later.
            List<PickerItem<int>> PickerItem = new List<PickerItem<int>>();
            PickerItem.Add(new PickerItem<int> { Key = 4, Value = "SSS" });
            PickerItem.Add(new PickerItem<int> { Key = 5, Value = "Pag-Ibig" });
            PickerItem.Add(new PickerItem<int> { Key = 6, Value = "Philhealth" });
            PaymentModeList = new ObservableCollection<PickerItem<int>>(PickerItem);
        }

        /// <summary>
        /// The alert arguments are resource keys. Only a confirmed dialog clears the order, the
        /// token and the login status. The leading slash in "/LoginPage" makes Prism navigate
        /// absolutely, which replaces the navigation stack.
        /// </summary>
        private async void Logout()
        {
            var isOk = await DisplayAlertAsync("1", "127", "128", "129");
            if (isOk)
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                await NavigationService.NavigateAsync("/LoginPage");
            }
        }


        /// <summary>
        /// Returns without changing anything when no type is selected. For any key other than 2,
        /// every dependent flag, list and selection is cleared, so a later type 1 submit carries
        /// nothing over from the type 2 path.
        /// </summary>
        private void OnPicker1Command()
        {
            if (PaymentType == null)
            {
                return;
            }
            // Comparing the string form of the key gives the same result as comparing Key with 2.
            string v = PaymentType.Key.ToString();
            if (v == "2")
            {
                IsShow1 = true;
            }
            else
            {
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
        }

        /// <summary>
        /// Each branch sets the ID length limit, the ID label and the level 1 list for its mode.
        /// Mode 4 uses level 1 keys 1 and 2, while mode 5 uses keys 3, 4 and 5. Because these keys
        /// differ, OnPicker3Command and the submit handler can tell the lists apart by key alone.
        /// For example, level 1 key 5 can only come from mode 5.
        /// </summary>
        private void OnPicker2Command()
        {
            if (PaymentMode == null)
            {
                return;
            }

            // A new list is built on each call. PaymentLevel2 is cleared because the level 1 list
            // it depended on has just been replaced.
            List<PickerItem<int>> PickerItem = new List<PickerItem<int>>();
            string v = PaymentMode.Key.ToString();
            if (v == "4")
            {
                MaxLangth = 10;
                IsShow2 = true;
                IsShow4 = true;
                PickerItem.Add(new PickerItem<int> { Key = 1, Value = "contribution" });
                PickerItem.Add(new PickerItem<int> { Key = 2, Value = "Short-term loan" });
                PaymentLevel1List = new ObservableCollection<PickerItem<int>>(PickerItem);
                IDText = "SSS Number";
                IsShow3 = false;
                PaymentLevel2 = null;
            }
            else if (v == "5")
            {
                MaxLangth = 12;
                IsShow2 = true;
                IsShow4 = true;
                PickerItem.Add(new PickerItem<int> { Key = 3, Value = "contribution" });
                PickerItem.Add(new PickerItem<int> { Key = 4, Value = "Short-term loan" });
                PickerItem.Add(new PickerItem<int> { Key = 5, Value = "Housing Loan" });
                PaymentLevel1List = new ObservableCollection<PickerItem<int>>(PickerItem);
                IDText = "Pag-lbig Number";
                IsShow3 = false;
                PaymentLevel2 = null;
            }
            else
            {
                // Mode key 6, and any other key, has no level pickers, so both level lists and
                // both level selections are cleared and only the ID entry stays visible.
                MaxLangth = 12;
                IDText = "Philhealth Number";
                IsShow2 = false;
                IsShow3 = false;
                IsShow4 = true;
                PaymentLevel1List = null;
                PaymentLevel2List = null;
                PaymentLevel1 = null;
                PaymentLevel2 = null;
            }
        }

        /// <summary>
        /// Level 1 key 2 opens second-level keys 1 to 4, and key 5 opens keys 5 to 7. Keys 1, 3 and
        /// 4 hide the second picker and clear its list and selection.
        /// </summary>
        private void OnPicker3Command()
        {
            if (PaymentLevel1 == null)
            {
                return;
            }
            List<PickerItem<int>> PickerItem = new List<PickerItem<int>>();
            string v = PaymentLevel1.Key.ToString();
            if (v == "2")
            {
                IsShow3 = true;
                PickerItem.Add(new PickerItem<int> { Key = 1, Value = "Salary Loan" });
                PickerItem.Add(new PickerItem<int> { Key = 2, Value = "Calamity Loan" });
                PickerItem.Add(new PickerItem<int> { Key = 3, Value = "Emergency Loan" });
                PickerItem.Add(new PickerItem<int> { Key = 4, Value = "Educational Loan" });
                PaymentLevel2List = new ObservableCollection<PickerItem<int>>(PickerItem);
            }
            else if(paymentLevel1.Key == 5)
            {
                IsShow3 = true;
                PickerItem.Add(new PickerItem<int> { Key = 5, Value = "Principal" });
                PickerItem.Add(new PickerItem<int> { Key = 6, Value = "Amortization" });
                PickerItem.Add(new PickerItem<int> { Key = 7, Value = "Full Payment" });
                PaymentLevel2List = new ObservableCollection<PickerItem<int>>(PickerItem);
            }
            else
            {
                IsShow3 = false;
                PaymentLevel2List = null;
                PaymentLevel2 = null;
            }
        }
        /// <summary>
        /// Checks the form and navigates forward. Each failed check shows a warning and returns
        /// before AppData is written. For type 2, the checks run in this order: ID not empty, ID
        /// length for the mode, mode selected, level 1 and level 2 selected where needed, then the
        /// remote ID check. For example, with mode 5, "123456789012" passes the length rule, while
        /// "223456789012" fails because its first character is not '1'.
        /// </summary>
        private async void OnNavigateBackCommandExecuted()
        {
            try
            {
                // The currency is set before any check runs, so it stays set even when a check
                // later fails.
                AppData.Currency = "PHP";

                if (PaymentType == null)
                {
                    await DisplayAlertAsync(Language.Warning, "Please Select PaymentType");
                    return;
                }
                string v = PaymentType.Key.ToString();
                if (v == "1")
                {
                    await NavigationService.NavigateAsync("Currency2Page");
                }
                else
                {
                    if (string.IsNullOrEmpty(ID))
                    {
                        await DisplayAlertAsync(Language.Warning, "Please Input your account number");
                        return;
                    }
                    // When no mode is selected, PaymentMode?.Key is null and all three length
                    // checks are skipped. The missing mode is then reported by the null check
                    // further down.
                    if (PaymentMode?.Key == 4)
                    {
                        if (ID.Length != 10)
                        {
                            await DisplayAlertAsync(Language.Warning, "SSS Number Erro");
                            return;
                        }
                    }
                    if (PaymentMode?.Key == 5)
                    {
                        if (ID.Length != 12 || ID[0] != '1')
                        {
                            await DisplayAlertAsync(Language.Warning, "Pag-Ibig Number Erro");
                            return;
                        }
                    }
                    if (PaymentMode?.Key == 6)
                    {
                        if (ID.Length != 12)
                        {
                            await DisplayAlertAsync(Language.Warning, "Philhealth Number Erro");
                            return;
                        }
                    }
                    // The levels stay 0 for mode 6 and for level 1 entries that have no second
                    // level. These zeros are what AppData receives in those cases.
                    int level1 = 0;
                    int level2 = 0;
                    if (PaymentMode == null)
                    {
                        await DisplayAlertAsync(Language.Warning, "Please Select Payment Option");
                        return;
                    }
                    string k = PaymentMode.Key.ToString();
                    if (k == "4" || k == "5")
                    {
                        if (PaymentLevel1 == null)
                        {
                            await DisplayAlertAsync(Language.Warning, "Please Select Method for Payment");
                            return;
                        }
                        level1 = PaymentLevel1.Key;
                        string level1Key = PaymentLevel1.Key.ToString();
                        if (level1Key == "2" || level1Key == "5")
                        {
                            if (PaymentLevel2 == null)
                            {
                                await DisplayAlertAsync(Language.Warning, "Please Select Classify");
                                return;
                            }
                            level2 = PaymentLevel2.Key;
                        }
                    }
                    // Only modes 4 and 5 are checked remotely, using the mode key, the ID and the
                    // level 1 key. The flow stops here only when the response has code "0000" and
                    // a status other than "valid". The status is read from the JObject held in
                    // data.data.
                    bool rent = true;
                    if (k == "4" || k == "5")
                    {
                        Data3Service service = new Data3Service();
                        Result data = await service.CheckIRemitIDAsync(PaymentMode.Key, ID, PaymentLevel1.Key);
                        if (data != null)
                        {
                            if (data.code == "0000")
                            {
                                JObject j = data.data as JObject;
                                string status = j["status"]?.ToString();
                                if (status != "valid")
                                {
                                    await DisplayAlertAsync(Language.Warning, "ID invalid");
                                    return;
                                }
                            }
                        }
                    }
                    // AppData.PaymentType receives the mode key (4, 5 or 6), not the type key. The
                    // level keys and the ID are stored alongside it, and then the date page is
                    // pushed with relative navigation.
                    if (rent)
                    {
                        AppData.PaymentType = PaymentMode.Key;
                        AppData.PaymentLevel1 = level1;
                        AppData.PaymentLevel2 = level2;
                        AppData.NorlaTraID = ID;
                        await NavigationService.NavigateAsync("NorlaTraDatePage");
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("Gagal", ex.Message, "Ok");
            }
        }
    }
}
