/*
 * Drives the Philippines payment-type selection page: it loads the available payment types from
 * the server, narrows them by the member's settings, and shows dependent pickers for mode, level 1
 * and level 2 as the user chooses. The full server list is kept in sourcePaymentTypeList, so the
 * picker handlers can read its nested mode and level lists without another request. When the user
 * moves on, NextCommand validates the choices, may call Data3Service to check the account ID and
 * PRN, writes the results into static AppData and navigates to the rate, recipient or iRemit date
 * page. AppData is the only channel by which this page hands its selections to later pages.
 */
namespace BelveVel.ViewModels.New.Philippines
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Prism.Commands;
    using Prism.Navigation;
    using Prism.Services;
    using BelveVel.Models;
    using BelveVel.Service;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class PaymentTypePageViewModel : ViewModelBase
    {
        #region Fields

        private string idText;
        private string id;
        private string prn;
        /// <summary>
        /// Visibility flags for the dependent inputs. IsShow1 through IsShow5 are switched by
        /// OnPicker1Command and OnPicker3Command whenever the selected type or level 1 changes.
        /// </summary>
        private bool isShow1;
        private bool isShow2;
        private bool isShow3;
        private bool isShow4;
        private bool isShow5;
        private bool isShow6;
        private bool isShowPaymentType;
        /// <summary>
        /// Starts true so the loading indicator shows from construction until InitializeAsync
        /// finishes, whether or not the fetch succeeds.
        /// </summary>
        private bool isShowLoading = true;
        /// <summary>
        /// Exposed as MaxLangth and kept equal to the ID length that NextCommand checks: 10 for
        /// ViaSSS, 12 for ViaPagibig and ViaPhilhealth.
        /// </summary>
        private int maxLangth = 12;

        private string currency;
        /// <summary>
        /// Current picker selections. Each stays null until the user picks, and NextCommand treats
        /// null as "not chosen".
        /// </summary>
        private PickerItem<int> paymentType;
        private PickerItem<int> paymentMode;
        private PickerItem<int> paymentLevel1;
        private PickerItem<int> paymentLevel2;

        private ObservableCollection<PickerItem<int>> paymentTypeList;
        private ObservableCollection<PickerItem<int>> paymentModeList;
        private ObservableCollection<PickerItem<int>> paymentLevel1List;
        private ObservableCollection<PickerItem<int>> paymentLevel2List;

        #endregion Fields

        #region Property

        public string IDText { get => idText; set => SetProperty(ref idText, value); }
        public string ID { get => id; set => SetProperty(ref id, value); }
        public string PRN { get => prn; set => SetProperty(ref prn, value); }

        public bool IsShow1 { get => isShow1; set => SetProperty(ref isShow1, value); }

        public bool IsShow2 { get => isShow2; set => SetProperty(ref isShow2, value); }

        public bool IsShow3 { get => isShow3; set => SetProperty(ref isShow3, value); }

        public bool IsShow4 { get => isShow4; set => SetProperty(ref isShow4, value); }

        public bool IsShow5 { get => isShow5; set => SetProperty(ref isShow5, value); }

        public bool IsShow6 { get => isShow6; set => SetProperty(ref isShow6, value); }

        public bool IsShowPaymentType { get => isShowPaymentType; set => SetProperty(ref isShowPaymentType, value); }
        public bool IsShowLoading { get => isShowLoading; set => SetProperty(ref isShowLoading, value); }
        public int MaxLangth { get => maxLangth; set => SetProperty(ref maxLangth, value); }
        public string Currency { get => currency; set => SetProperty(ref currency, value); }
        public PickerItem<int> PaymentType { get => paymentType; set => SetProperty(ref paymentType, value); }
        public PickerItem<int> PaymentMode { get => paymentMode; set => SetProperty(ref paymentMode, value); }
        public PickerItem<int> PaymentLevel1 { get => paymentLevel1; set => SetProperty(ref paymentLevel1, value); }
        public PickerItem<int> PaymentLevel2 { get => paymentLevel2; set => SetProperty(ref paymentLevel2, value); }

        public ObservableCollection<PickerItem<int>> PaymentTypeList { get => paymentTypeList; set => SetProperty(ref paymentTypeList, value); }
        public ObservableCollection<PickerItem<int>> PaymentModeList { get => paymentModeList; set => SetProperty(ref paymentModeList, value); }
        public ObservableCollection<PickerItem<int>> PaymentLevel1List { get => paymentLevel1List; set => SetProperty(ref paymentLevel1List, value); }
        public ObservableCollection<PickerItem<int>> PaymentLevel2List { get => paymentLevel2List; set => SetProperty(ref paymentLevel2List, value); }

        /// <summary>
        /// Full deserialized server list, including the nested app_payment_mode, app_payment_level1
        /// and app_payment_level2 collections. It is null until InitializeAsync succeeds, so the
        /// picker handlers depend on that load having completed.
        /// </summary>
        public List<AppPaymentType> sourcePaymentTypeList { get; set; }

        #endregion Property

        #region Command

        public DelegateCommand BackCommand { get; }

        public DelegateCommand NextCommand { get; }

        public DelegateCommand LogoutCommand { get; }

        /// <summary>
        /// Raised when the payment-type picker changes; it rebuilds the mode and level-1 options
        /// for the new type.
        /// </summary>
        public DelegateCommand Picker1Command { get; }

        /// <summary>
        /// Raised when the level-1 picker changes; it rebuilds the level-2 options.
        /// </summary>
        public DelegateCommand Picker3Command { get; }

        #endregion Command

        #region Constructor

        public PaymentTypePageViewModel(
            INavigationService navigationService
            , IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // InitializeAsync is async void and is not awaited, so the AppData resets and command
            // setup below run while the request is still pending.
            this.InitializeAsync();
            // Clears selections left in AppData by an earlier visit, so values from a different
            // payment type cannot reach the next page.
            AppData.PaymentType = 0;
            AppData.PaymentMode = 0;
            AppData.PaymentLevel1 = 0;
            AppData.PaymentLevel2 = 0;
            AppData.NorlaTraID = "";
            AppData.NorlaTraAmount = 0;

            this.BackCommand = new DelegateCommand(OnBack);
            this.LogoutCommand = new DelegateCommand(Logout);
            this.Picker1Command = new DelegateCommand(OnPicker1Command);
            // Despite the handler's name, NextCommand runs the full validation and then navigates
            // forward.
            this.NextCommand = new DelegateCommand(OnNavigateBackCommandExecuted);
            this.Picker3Command = new DelegateCommand(OnPicker3Command);
            // Default limit. NextCommand raises it to 50000 for BagoApp cash modes and for PNoy.
            AppData.MaxLimitPrice = 30000;
        }

        /// <summary>
        /// Fetches payment types for the current language, then builds the type picker list from
        /// the entries that pass the member filters. Success requires a non-null result whose code
        /// is "0000" and which has data. On any other result PaymentTypeList keeps its previous
        /// value, which starts null.
        /// </summary>
        private async void InitializeAsync()
        {
            DataService dataService = new DataService();
            Result result = await dataService.GetPaymetnType(AppData.Language);
            if (result != null && result.code == "0000" && result.data != null)
            {
                sourcePaymentTypeList = JsonConvert.DeserializeObject<List<AppPaymentType>>(result.data?.ToString());
                if (sourcePaymentTypeList != null)
                {
                    var l = new List<PickerItem<int>>();
                    // Entries not flagged isIremit always go in first.
                    foreach (var d in sourcePaymentTypeList.Where(c => !c.isIremit))
                        l.Add(new PickerItem<int> { Key = d.key, Value = d.value, Group = d.group, Alert = d.alert });

                    //CanIRemitFee
                    if (AppData.CanIRemitFee != null && AppData.CanIRemitFee == 1)
                    {
                        foreach (var d in sourcePaymentTypeList.Where(c => c.isIremit))
                            l.Add(new PickerItem<int> { Key = d.key, Value = d.value, Group = d.group, Alert = d.alert });
                    }

                    //MemberPaymentType
                    if (AppData.MemberPaymentType == 4 && AppData.CanIRemitFee != null && AppData.CanIRemitFee == 1)
                    {
                        foreach (var d in sourcePaymentTypeList.Where(c => c.isIremit))
                            l.Add(new PickerItem<int> { Key = d.key, Value = d.value, Group = d.group, Alert = d.alert });
                    }
                    else if (AppData.MemberPaymentType == 5 && AppData.CanIRemitFee != null && AppData.CanIRemitFee == 1)
                    {
                        foreach (var d in sourcePaymentTypeList.Where(c => c.isIremit))
                            l.Add(new PickerItem<int> { Key = d.key, Value = d.value, Group = d.group, Alert = d.alert });
                    }
                    else if (AppData.MemberPaymentType == 6 && AppData.CanIRemitFee != null && AppData.CanIRemitFee == 1)
                    {
                        foreach (var d in sourcePaymentTypeList.Where(c => c.isIremit))
                            l.Add(new PickerItem<int> { Key = d.key, Value = d.value, Group = d.group, Alert = d.alert });
                    }

                    //Filter
                    if (AppData.MemberPaymentGroup != null && AppData.MemberPaymentGroup != 0)
                    {
                        l = l.Where(c => c.Group == AppData.MemberPaymentGroup).ToList();
                    }
                    else if (AppData.MemberPaymentType != 0)
                    {
                        if (AppData.MemberPaymentType != null)
                        {
                            l = l.Where(c => c.Key == AppData.MemberPaymentType).ToList();
                        }
                    }
                    PaymentTypeList = new ObservableCollection<PickerItem<int>>(l);
                }
            }

            // Runs after both success and failure, so the picker is always revealed (possibly
            // empty) and the loading indicator always hidden.
            IsShowPaymentType = true;
            IsShowLoading = false;
        }

        /// <summary>
        /// Ignores its Result argument and navigates to PHPMainPage.
        /// </summary>
        private async void load(Result result)
        {
            await this.NavigationService.NavigateAsync("PHPMainPage");
        }

        #endregion Constructor

        #region Method

        /// <summary>
        /// Back goes to PHPMainPage through a NavigateAsync call rather than a back navigation.
        /// </summary>
        private async void OnBack()
        {
            await this.NavigationService.NavigateAsync("PHPMainPage");
        }

        /// <summary>
        /// Asks for confirmation first. On Yes it clears the order, token and login status, then
        /// uses the absolute "/LoginPage" URI, which in Prism resets the navigation stack.
        /// </summary>
        private async void Logout()
        {
            var result = await DisplayAlertAsync(Language.Warning, Language.LogoutPaymentWarning, Language.Yes, Language.No);
            if (result)
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                await NavigationService.NavigateAsync("/LoginPage");
            }
        }

        /// <summary>
        /// Validates the selections in order and stops at the first failure with a warning. The
        /// branch is chosen by PaymentType.Key: Bago types and PNoy go to PHPRatePage, and every
        /// other type needs an account ID and, for ViaSSS and ViaPagibig, a server check before
        /// going to PHPIRamitDatePage.
        /// </summary>
        private async void OnNavigateBackCommandExecuted()
        {
            try
            {
                // Set before any validation, so it is already "PHP" even when validation later
                // fails.
                AppData.Currency = "PHP";

                if (PaymentType == null)
                {
                    await DisplayAlertAsync(Language.Warning, "Please Select PaymentType");
                    return;
                }
                else
                {
                    // When arriving to update a recipient, only the type is stored and every other
                    // check on this page is skipped.
                    if (AppData.From == "UpdateRecipientFromMain")
                    {
                        AppData.PaymentType = PaymentType.Key;
                        await NavigationService.NavigateAsync("PHPRecipientPage");
                        return;
                    }

                    // The Bago types need no account ID. BagoApp also requires a payment mode;
                    // BagoPickup does not.
                    if (PaymentType.Key == (int)PaymentTypeEnum.BagoApp || PaymentType.Key == (int)PaymentTypeEnum.BagoPickup)
                    {
                        AppData.PaymentType = PaymentType.Key;
                        if (PaymentType.Key == (int)PaymentTypeEnum.BagoApp)
                        {
                            if (PaymentMode == null)
                            {
                                await DisplayAlertAsync(Language.Warning, "Please Select PaymentMode");
                                return;
                            }
                            else
                            {
                                // Cash and Cash_At_Home lift the limit to 50000. Any other mode
                                // sets it back to 30000, so switching modes before pressing Next
                                // gives the right limit.
                                if (PaymentMode.Key == (int)BagoMode.Cash || PaymentMode.Key == (int)BagoMode.Cash_At_Home)
                                {
                                    AppData.MaxLimitPrice = 50000;
                                }
                                else
                                {
                                    AppData.MaxLimitPrice = 30000;
                                }

                                AppData.PaymentType = PaymentType.Key;
                                AppData.PaymentMode = PaymentMode.Key;

                                // The type's alert is shown before navigating, and navigation
                                // waits until the dialog is dismissed.
                                if (!string.IsNullOrEmpty(PaymentType.Alert))
                                {
                                    await DisplayAlertAsync(Language.Warning, PaymentType.Alert);
                                }

                                await NavigationService.NavigateAsync("PHPRatePage");
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(PaymentType.Alert))
                            {
                                await DisplayAlertAsync(Language.Warning, PaymentType.Alert);
                            }
                            await NavigationService.NavigateAsync("PHPRatePage");
                        }
                    }
                    else if (PaymentType.Key == (int)PaymentTypeEnum.PNoy)
                    {
                        // PNoy needs no ID or mode and always gets the 50000 limit.
                        AppData.PaymentType = PaymentType.Key;
                        AppData.MaxLimitPrice = 50000;

                        if (!string.IsNullOrEmpty(PaymentType.Alert))
                        {
                            await DisplayAlertAsync(Language.Warning, PaymentType.Alert);
                        }
                        await NavigationService.NavigateAsync("PHPRatePage");
                    }
                    else
                    {
                        // 检查身份ID信息
                        if (string.IsNullOrEmpty(ID))
                        {
                            // Every remaining type needs a non-empty account number before the
                            // type-specific checks below.
                            await DisplayAlertAsync(Language.Warning, "Please Input your account number");
                            return;
                        }

                        //SSS
                        if (PaymentType.Key == (int)PaymentTypeEnum.ViaSSS && ID.Length != 10)
                        {
                            await DisplayAlertAsync(Language.Warning, "SSS Number Error");
                            return;
                        }

                        //Pag-IBIG Fund
                        if (PaymentType.Key == (int)PaymentTypeEnum.ViaPagibig && ID.Length != 12)
                        {
                            await DisplayAlertAsync(Language.Warning, "Pag-Ibig Number Error");
                            return;
                        }

                        //PhilHealth
                        if (PaymentType.Key == (int)PaymentTypeEnum.ViaPhilhealth && ID.Length != 12)
                        {
                            await DisplayAlertAsync(Language.Warning, "Philhealth Number Error");
                            return;
                        }

                        //检查类型
                        int level1 = 0;
                        int level2 = 0;
                        if (PaymentType.Key == (int)PaymentTypeEnum.ViaSSS || PaymentType.Key == (int)PaymentTypeEnum.ViaPagibig)
                        {
                            if (PaymentLevel1 == null)
                            {
                                await DisplayAlertAsync(Language.Warning, "Please Select Method for Payment");
                                return;
                            }

                            level1 = PaymentLevel1.Key;
                            // A level-2 choice is required only under LoansPrograms or
                            // AppraisalFees. For other level-1 choices level2 stays 0.
                            if (PaymentLevel1.Key == (int)I_RemitPaymentLevel1Enum.LoansPrograms || PaymentLevel1.Key == (int)I_RemitPaymentLevel1Enum.AppraisalFees)
                            {
                                if (PaymentLevel2 == null)
                                {
                                    await DisplayAlertAsync(Language.Warning, "Please Select Classify");
                                    return;
                                }
                                level2 = PaymentLevel2.Key;
                            }
                        }

                        bool rent = true;
                        // norlaTra 中转接口
                        if (PaymentType.Key == (int)PaymentTypeEnum.ViaSSS || PaymentType.Key == (int)PaymentTypeEnum.ViaPagibig)
                        {
                            // Only ViaSSS and ViaPagibig go through the remote account check. By
                            // this point PaymentLevel1 is known to be non-null, so its Key can be
                            // passed.
                            var service = new Data3Service();

                            //第一步 先验证账号信息
                            Result result = await service.CheckIRemitIDAsync(PaymentType.Key, ID, PaymentLevel1.Key);

                            // 检查返回数据
                            if (result != null)
                            {
                                if (result.code == "0000")
                                {
                                    JObject data = result.data as JObject;
                                    // A missing status reads as null, which is not "valid", so an
                                    // absent field is rejected the same way as an explicit invalid
                                    // status.
                                    if (data["status"]?.ToString() != "valid")
                                    {
                                        await DisplayAlertAsync(Language.Warning, "ID invalid");
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync(Language.Warning, "System Error");
                                return;
                            }

                            // 检查PRN 并取出金额给 AppData.NorlaTraAmount
                            if (PaymentLevel2 != null && PaymentLevel2.Key == (int)I_RemitPaymentLevel2Enum.SSS)
                            {
                                // Default amount used when a successful response carries no
                                // amount. For example, a response with amount 2500 stores 2500,
                                // and one without it keeps 1000.
                                AppData.NorlaTraAmount = 1000;
                                // 第二步 查询PRN金额
                                result = await service.GetPRNAmountAsync(PRN);
                                if (result != null)
                                {
                                    if (result.code == "0000")
                                    {
                                        JObject data = result.data as JObject;
                                        if (data["amount"] != null)
                                        {
                                            // Convert.ToInt32 throws if the token is not numeric.
                                            // The outer catch then reports the failure and no
                                            // navigation happens.
                                            AppData.NorlaTraAmount = Convert.ToInt32(data["amount"]);
                                        }
                                    }
                                    else
                                    {
                                        // A non-"0000" response from the PRN lookup stops the flow
                                        // before anything is stored.
                                        await DisplayAlertAsync(Language.Warning, "System Error");
                                        return;
                                    }
                                }
                                else
                                {
                                    await DisplayAlertAsync(Language.Warning, "System Error");
                                    return;
                                }
                            }
                        }

                        if (rent)
                        {
                            // These AppData values carry the validated selections to
                            // PHPIRamitDatePage and later pages.
                            AppData.PaymentType = PaymentType.Key;
                            AppData.PaymentLevel1 = level1;
                            AppData.PaymentLevel2 = level2;
                            AppData.NorlaTraID = ID;
                            AppData.NorlaTraPRN = PRN;

                            if (!string.IsNullOrEmpty(PaymentType.Alert))
                            {
                                await DisplayAlertAsync(Language.Warning, PaymentType.Alert);
                            }
                            await NavigationService.NavigateAsync("PHPIRamitDatePage");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown during validation, the service calls or navigation is
                // reported through ErrorNotice with the exception message under the title "Fail".
                await ErrorNotice.Notice(this.DialogService, "Fail", ex.Message, this.NavigationService);
            }
        }

        /// <summary>
        /// Reconfigures the page for the newly selected payment type: visibility flags, ID label
        /// and length, the level-1 list, and stale selections. The mode list is then rebuilt for
        /// every type.
        /// </summary>
        private void OnPicker1Command()
        {
            // With no type selected nothing changes, including the mode list.
            if (PaymentType == null) return;

            var l = new List<PickerItem<int>>();

            if (PaymentType.Key == (int)PaymentTypeEnum.BagoApp)
            {
                // Only IsShow1 is switched on here. The other flags and lists keep whatever the
                // previous type left.
                IsShow1 = true;
            }
            else if (PaymentType.Key == (int)PaymentTypeEnum.ViaSSS)
            {
                // Matches the 10-character ViaSSS check in NextCommand.
                MaxLangth = 10;
                IsShow1 = false;
                IsShow2 = true;
                IsShow4 = true;

                // Level-1 options come from the nested app_payment_level1 of the source entries
                // whose key matches the selected type.
                foreach (var item in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var item1 in item.app_payment_level1)
                    {
                        l.Add(new PickerItem<int> { Key = item1.key, Value = item1.value });
                    }
                }

                PaymentLevel1List = new ObservableCollection<PickerItem<int>>(l);
                IDText = "SSS Number";

                // A new level-1 list invalidates any level-2 choice, so level 2 is hidden and
                // cleared.
                IsShow3 = false;
                PaymentLevel2 = null;
            }
            else if (PaymentType.Key == (int)PaymentTypeEnum.ViaPagibig)
            {
                MaxLangth = 12;
                IsShow1 = false;
                IsShow2 = true;
                IsShow4 = true;

                foreach (var item in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var item1 in item.app_payment_level1)
                    {
                        l.Add(new PickerItem<int> { Key = item1.key, Value = item1.value });
                    }
                }
                PaymentLevel1List = new ObservableCollection<PickerItem<int>>(l);
                IDText = "Pag-lbig Number";

                IsShow3 = false;
                PaymentLevel2 = null;
            }
            else if (PaymentType.Key == (int)PaymentTypeEnum.ViaPhilhealth)
            {
                // ViaPhilhealth has no levels. Clearing the lists and selections keeps NextCommand
                // from sending stale level keys.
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
                // Any other type hides every dependent input and clears the mode and level
                // selections.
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

            // Runs for every type, so a type without modes leaves PaymentModeList empty rather
            // than null.
            var levels = new List<PickerItem<int>>();
            foreach (var item in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
            {
                foreach (var item1 in item.app_payment_mode)
                {
                    levels.Add(new PickerItem<int> { Key = item1.key, Value = item1.value });
                }
            }
            PaymentModeList = new ObservableCollection<PickerItem<int>>(levels);
        }

        /// <summary>
        /// Rebuilds the level-2 options for the chosen level 1. Level-1 keys 2 and 5 show a level-2
        /// picker; any other key hides and clears it.
        /// </summary>
        private void OnPicker3Command()
        {
            if (PaymentLevel1 == null) return;

            var l = new List<PickerItem<int>>();

            // Key 2 turns on both IsShow3 and IsShow5, while key 5 below turns on only IsShow3 and
            // leaves IsShow5 as it was.
            if (PaymentLevel1.Key == 2)
            {
                IsShow3 = true;
                IsShow5 = true;

                // Level-2 options are read from the source entry for the current type and, inside
                // it, from the level-1 entry matching the selected key.
                foreach (var item in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var item1 in item.app_payment_level1.Where(c => c.key == PaymentLevel1.Key))
                    {
                        foreach (var item2 in item1.app_payment_level2)
                        {
                            l.Add(new PickerItem<int> { Key = item2.key, Value = item2.value });
                        }
                    }
                }

                PaymentLevel2List = new ObservableCollection<PickerItem<int>>(l);
            }
            else if (paymentLevel1.Key == 5)
            {
                IsShow3 = true;
                foreach (var item in sourcePaymentTypeList.Where(c => c.key == PaymentType.Key))
                {
                    foreach (var item1 in item.app_payment_level1.Where(c => c.key == PaymentLevel1.Key))
                    {
                        foreach (var item2 in item1.app_payment_level2)
                        {
                            l.Add(new PickerItem<int> { Key = item2.key, Value = item2.value });
                        }
                    }
                }

                PaymentLevel2List = new ObservableCollection<PickerItem<int>>(l);
            }
            else
            {
                // Clearing PaymentLevel2 here means NextCommand sends 0 for level 2 with this
                // level-1 choice.
                IsShow3 = false;
                IsShow5 = false;
                PaymentLevel2List = null;
                PaymentLevel2 = null;
            }
        }
        #endregion Method
    }
}
