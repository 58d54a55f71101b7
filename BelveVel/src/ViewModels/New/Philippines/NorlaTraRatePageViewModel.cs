/*
 * Turns the period total that the date view model stored in AppData.NorlaTraAmount into a local
 * Amount. It then works out the service charge, discount and total, and builds AppData.Order for
 * the recipient page. The constructor starts LoadData, which fetches the rate, limits, server
 * messages and promo and then calls Sum. Next checks the amount and points, confirms the login
 * status through DataService and asks the user to agree; only after that does it write
 * AppData.Order and navigate. Logout clears the order and login data and returns to the login
 * page.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class NorlaTraRatePageViewModel : ViewModelBase
    {
        #region Property

        private string rate;
        public string Rate
        {
            get => rate;
            set => SetProperty(ref rate, value);
        }

        /// <summary>
        /// Stays true unless a member discount or a server promo applies.
        /// </summary>
        private bool isPromo = true;
        public bool IsPromo
        {
            get => isPromo;
            set => SetProperty(ref isPromo, value);
        }

        private int serviceCharge;
        public int ServiceCharge
        {
            get => serviceCharge;
            set => SetProperty(ref serviceCharge, value);
        }

        private int totalAmount;
        public int TotalAmount
        {
            get => totalAmount;
            set => SetProperty(ref totalAmount, value);
        }

        private double transferAmount;
        public double TransferAmount
        {
            get => transferAmount;
            set => SetProperty(ref transferAmount, value);
        }

        private string recipientName;
        public string RecipientName
        {
            get => recipientName;
            set => SetProperty(ref recipientName, value);
        }

        private string bankAccount;
        public string BankAccount
        {
            get => bankAccount;
            set => SetProperty(ref bankAccount, value);
        }

        private string bankNameItem;
        public string BankNameItem
        {
            get => bankNameItem;
            set => SetProperty(ref bankNameItem, value);
        }

        private int amount;
        public int Amount
        {
            get => amount;
            set => SetProperty(ref amount, value);
        }

        private string promo;
        public string Promo
        {
            get => promo;
            set => SetProperty(ref promo, value);
        }

        /// <summary>
        /// Set to false only when a member discount is in effect.
        /// </summary>
        private bool canPromoEdit = true;
        public bool CanPromoEdit
        {
            get => canPromoEdit;
            set => SetProperty(ref canPromoEdit, value);
        }

        /// <summary>
        /// Points the user applies to the order. Next accepts a nonzero value only if it is no more
        /// than AppData.Point and equals the discounted ServiceCharge.
        /// </summary>
        private int point;
        public int Point
        {
            get => point;
            set => SetProperty(ref point, value);
        }

        private string currency = "PHP";
        public string Currency
        {
            get => currency;
            set => SetProperty(ref currency, value);
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public Entry entry1 { get; set; }

        public Entry entry2 { get; set; }

        /// <summary>
        /// The discount taken off the fee. LoadData sets it from the member discount or the server
        /// promo, and Sum caps it at the fee.
        /// </summary>
        private int promo_price { get; set; } = 0;

        private bool IsCreate { get; set; }

        private bool IsInput { get; set; }

        private bool IsLoad { get; set; }

        #endregion Property

        #region Command

        public DelegateCommand<string> TextChangedCommand { get; set; }

        public DelegateCommand<string> Text2ChangedCommand { get; set; }

        public DelegateCommand<string> PointChangedCommand { get; set; }

        public DelegateCommand NextCommand { get; set; }

        public DelegateCommand LogoutCommand { get; set; }

        #endregion Command

        public NorlaTraRatePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // LoadData is not awaited, so the page and its commands can be used before the fetched
            // values arrive. Until then Amount stays 0, and Next rejects it as below 50.
            IsLoad = false;
            LoadData();
            NextCommand = new DelegateCommand(Next);
            PointChangedCommand = new DelegateCommand<string>(PointChanged);
            LogoutCommand = new DelegateCommand(Logout);
            IsCreate = false;
            IsInput = false;
        }

        private void Sum()
        {
            // Starts from the fee that ServiceChargeModel gives for the current payment type,
            // currency and Amount.
            ServiceCharge = ServiceChargeModel.GetPrice(AppData.PaymentType, AppData.Currency, Amount);
            // Caps the discount at the fee. A fee of 150 with a promo of 200 lowers promo_price to
            // 150, so the fee becomes 0 and the total equals Amount. With a promo of 50, the fee
            // becomes 100 and the total is Amount + 100.
            if (ServiceCharge < promo_price)
            {
                promo_price = serviceCharge;
            }
            ServiceCharge -= promo_price;
            TotalAmount = ServiceCharge + Amount;
        }

        private void PointChanged(string p)
        {
            // Only empty text resets Point to 0. Any other text leaves Point at its current value.
            if (string.IsNullOrEmpty(p))
            {
                Point = 0;
            }
        }

        private async void Next()
        {
            try
            {
                // Amounts below 50 are rejected before any network call.
                if (Amount < 50)
                {
                    await DisplayAlertAsync("2", "143");
                    return;
                }
                // When points are used, they must not exceed the balance and must exactly equal
                // the discounted fee. So points cover all of the fee or none of it.
                if (Point > 0)
                {
                    if (Point > AppData.Point)
                    {
                        await DisplayAlertAsync("1", "168");
                        return;
                    }
                    else if (Point != ServiceCharge)
                    {
                        await DisplayAlertAsync("1", "169");
                        return;
                    }
                }

                // The loading indicator stays up until the end of this block. That includes the
                // confirmation dialog and the navigation.
                using (var dialog = UserDialogs.Instance.Loading("Loading...."))
                {
                    DataService dataService = new DataService();
                    var checkStatus = await dataService.CheckStatusAsync(AppData.MemberID, AppData.LoginToken);
                    // Only code "0000" continues. Any other code shows the server's message, and a
                    // null result shows a fixed error. In neither case is an order created.
                    if (checkStatus != null)
                    {
                        if (checkStatus.code == "0000")
                        {
                            // The default message is replaced by English text when CountryId
                            // matches the PHP language type.
                            var msg = $"Tổng số tiền là {Amount} NT, bạn có chắc không?";
                            if (AppData.CountryId == (int)Models.Language.Types.PHP)
                            {
                                msg = $"You are sure that the remittance amount is {Amount} NT.";
                            }
                            var r = await DisplayAlertAsync("1", msg, "128", "129");
                            if (r)
                            {
                                // The send amount is recomputed from the rate only for payment
                                // types up to 3. For other types it keeps the NorlaTraAmount value
                                // set in LoadData.
                                if (AppData.PaymentType <= 3)
                                {
                                    // For example, Amount 2456 at rate 1.8 gives
                                    // Math.Floor(4420.8) = 4420.
                                    TransferAmount = Math.Floor(Amount * AppData.Rate);
                                }
                                // The limit applies only to payment type 1. It is checked after
                                // TransferAmount has changed but before AppData.Order is written,
                                // so a rejected attempt leaves any earlier order in place.
                                if (AppData.PaymentType == 1 && Amount > AppData.MaxLimitPrice)
                                {
                                    await DisplayAlertAsync("1", string.Format("You have exceeded to the maximum limit, please try other amount({0})", AppData.MaxLimitPrice));
                                    return;
                                }
                                // ServiceCharge + promo_price is the fee before the discount, and
                                // Discount holds the discount, so the order carries both.
                                // TotalAmount is already net of the discount. IRemitPrice carries
                                // the period total from the date step.
                                AppData.Order = new Order
                                {
                                    Amount = Amount,
                                    Rate = AppData.Rate,
                                    ServiceCharge = ServiceCharge + promo_price,
                                    Currency = AppData.Currency,
                                    TransferAmount = TransferAmount,
                                    OrderNo = "",
                                    TotalAmount = TotalAmount,
                                    login_token = AppData.LoginToken,
                                    Promo = Promo,
                                    PaymentType = AppData.PaymentType,
                                    PaymentMode = AppData.PaymentMode,
                                    Country_id = AppData.Language,
                                    Point = Point,
                                    PaymentLevel1 = AppData.PaymentLevel1,
                                    PaymentLevel2 = AppData.PaymentLevel2,
                                    NorlaTraID = AppData.NorlaTraID,
                                    NorlaTraStartDate = AppData.NorlaTraStartDate,
                                    NorlaTraEndDate = AppData.NorlaTraEndDate,
                                    IRemitPrice = AppData.NorlaTraAmount,
                                    IRemitPRN = AppData.NorlaTraPRN,
                                    MemberDiscountID = AppData.MemberDiscountID,
                                    Discount = promo_price
                                };
                                // On iOS major version 12, the page is pushed. On other iOS
                                // versions, the leading "/" navigates absolutely and replaces the
                                // stack. Other platforms push.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync("PHPRecipientPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync($"/PHPRecipientPage");
                                    }
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("PHPRecipientPage");
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Fail", checkStatus.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Fail", "System Error 1001");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the checks, the status call or the navigation is reported
                // through ErrorNotice with its message.
                await ErrorNotice.Notice(this.DialogService, "Fail", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// On confirmation, clears the order, login token and login status. Unlike Next, non-iOS
        /// platforms also navigate absolutely here, so their stack is replaced; only iOS major
        /// version 12 pushes.
        /// </summary>
        private async void Logout()
        {
            var result = await DisplayAlertAsync("1", "127", "128", "129");
            if (result)
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                    {
                        await NavigationService.NavigateAsync($"PHPLoginPage");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync($"/PHPLoginPage");
                    }
                }
                else
                {
                    await NavigationService.NavigateAsync($"/PHPLoginPage");
                }
            }
        }

        private async void LoadData()
        {
            // The loading indicator covers the whole fetch, including the server messages shown
            // below.
            using (var dialog = UserDialogs.Instance.Loading("Loading...."))
            {
                try
                {
                    Data3Service dataService = new Data3Service();
                    var result = await dataService.LoadInfo2Async(AppData.MemberID, AppData.Currency);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var info = result.data as JObject;
                            // These conversions throw if a field is missing or has the wrong type.
                            // The catch below reports such failures through ErrorNotice.
                            AppData.Rate = (double)info["Rate"];
                            AppData.ServiceCharge = (int)info["ServiceCharge"];
                            AppData.MaxAmountByOrder = (int)info["MaxAmountByOrder"];
                            // A member status of -1 forces the per-order maximum to 0, and the
                            // Rate text below then shows 0.
                            if (AppData.MemberStatus == -1)
                            {
                                AppData.MaxAmountByOrder = 0;
                            }
                            JArray messages = info["Messages"] as JArray;

                            // Each message is awaited in turn, so setting the promo, Amount and
                            // the total waits until every alert is dismissed. A missing Messages
                            // field is skipped.
                            if(messages != null)
                            {
                                foreach (var item in messages)
                                {
                                    string title = item["Title"]?.ToString();
                                    string content = item["Content"]?.ToString();
                                    await DisplayAlertAsync(title, content);
                                }
                            }

                            // A member discount takes priority over the server promo. Its code is
                            // shown, and promo editing is locked.
                            if (AppData.MemberDiscountID != null && AppData.MemberDiscountPrice != null)
                            {
                                promo_price = AppData.MemberDiscountPrice.Value;
                                IsPromo = false;
                                CanPromoEdit = false;
                                Promo = AppData.MemberDiscountCode;
                            }
                            else
                            {
                                // Without a member discount, the server promo sets the discount.
                                // If no promo is returned, there is no discount and IsPromo
                                // becomes true.
                                JObject promoJson = info["Promo"] as JObject;
                                if (promoJson != null)
                                {
                                    promo_price = (int)promoJson["promo_price"];
                                    IsPromo = false;
                                }
                                else
                                {
                                    promo_price = 0;
                                    IsPromo = true;
                                }
                            }

                            IsEnabled = false;
                            TransferAmount = AppData.NorlaTraAmount;
                            // Rounds the local amount up. A total of 4420 at rate 1.8 gives
                            // 2455.56, which becomes 2456, so Amount * Rate (4420.8) is not below
                            // the stored total. Sum then computes the fee and total from this
                            // Amount.
                            Amount = (int)Math.Ceiling((TransferAmount / AppData.Rate));
                            Sum();
                            Rate = string.Format("*NTD(Total money transfers cannot be more than (NTD){0})", AppData.MaxAmountByOrder);
                            // Becomes true only when this load succeeds. Any failure path leaves
                            // it false.
                            IsLoad = true;
                        }
                        else
                        {
                            await DisplayAlertAsync("Fail", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Fail", "System Error");
                    }
                }
                catch (Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                }
            }
        }

        /// <summary>
        /// Adds nothing to the base handling. Loading is started by the constructor.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
    }
}
