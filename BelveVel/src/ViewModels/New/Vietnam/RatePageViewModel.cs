/*
 * Keeps two entries in step through the exchange rate: editing the send amount recomputes the
 * converted amount, and editing the converted amount recomputes the send amount, each capped at
 * the per-order limit. OnNavigatedTo must run first. It loads the rate, fee and limit into
 * AppData, sets the promo discount and seeds both amounts while guard flags keep the two
 * text-change handlers idle. Each recompute ends in Sum, which sets the fee, discount, total and
 * remaining headroom. Next validates the form, builds an Order into AppData.Order and moves on to
 * recipient selection.
 */
using System;
using System.Globalization;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using Xamarin.Forms;
using BelveVel.Service;
using BelveVel.Views.New.Vietnam;
using Newtonsoft.Json.Linq;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class RatePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds display text showing the per-order limit, set in OnNavigatedTo; the numeric
        /// exchange rate itself lives in AppData.Rate.
        /// </summary>
        private string rate;
        /// <summary>
        /// Fee after Sum has taken the discount off; Next adds the discount back when it fills the
        /// Order.
        /// </summary>
        private int serviceCharge;
        private int totalAmount;
        /// <summary>
        /// Converted amount; it is a double because the capped USD case keeps two decimals.
        /// </summary>
        private double transferAmount;
        private string recipientName;
        private string bankAccount;
        private string bankNameItem;
        /// <summary>
        /// Send amount in whole units; when it is derived from the converted amount it is rounded
        /// up with Math.Ceiling.
        /// </summary>
        private int amount;
        /// <summary>
        /// Per-order limit minus the current fee, recomputed by Sum.
        /// </summary>
        private int maxAmount;
        private string promo;
        /// <summary>
        /// Points offered by the user; Next accepts a positive value only when it equals the
        /// discounted fee and does not exceed AppData.Point.
        /// </summary>
        private int point;
        private string eventName1 = "Completed";
        private string eventName2 = "Completed";
        /// <summary>
        /// Cleared whenever a discount applies, whether it comes from a member discount or from the
        /// server's promo.
        /// </summary>
        private bool isPromo = true;
        /// <summary>
        /// Set to false when a member discount is in use, so the promo code cannot be changed.
        /// </summary>
        private bool canPromoEdit = true;
        /// <summary>
        /// The constructor replaces this default with a label that carries the active currency
        /// code.
        /// </summary>
        private string currency = "Số tiền chuyển đổi (VND)";
        public string EventName1
        {
            get
            {
                return eventName1;
            }
            set
            {
                SetProperty(ref eventName1, value);
            }
        }
        public string EventName2
        {
            get
            {
                return eventName2;
            }
            set
            {
                SetProperty(ref eventName2, value);
            }
        }
        public string Rate
        {
            get { return rate; }
            set { SetProperty(ref rate, value); }
        }
        public bool IsPromo
        {
            get
            {
                return isPromo;
            }
            set
            {
                SetProperty(ref isPromo, value);
            }
        }
        public bool CanPromoEdit
        {
            get
            {
                return canPromoEdit;
            }
            set
            {
                SetProperty(ref canPromoEdit, value);
            }
        }
        public int ServiceCharge
        {
            get { return serviceCharge; }
            set { SetProperty(ref serviceCharge, value); }
        }
        public int TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }
        public double TransferAmount
        {
            get { return transferAmount; }
            set { SetProperty(ref transferAmount, value); }
        }
        public string RecipientName
        {
            get { return recipientName; }
            set { SetProperty(ref recipientName, value); }
        }
        public string BankAccount
        {
            get { return bankAccount; }
            set { SetProperty(ref bankAccount, value); }
        }
        public string BankNameItem
        {
            get { return bankNameItem; }
            set { SetProperty(ref bankNameItem, value); }
        }
        public int Amount
        {
            get
            {
                return amount;
            }
            set
            {
                SetProperty(ref amount, value);
            }
        }
        public int MaxAmount
        {
            get
            {
                return maxAmount;
            }
            set
            {
                SetProperty(ref maxAmount, value);
            }
        }
        public string Promo
        {
            get
            {
                return promo;
            }
            set
            {
                SetProperty(ref promo, value);
            }
        }
        public int Point
        {
            get
            {
                return point;
            }
            set
            {
                SetProperty(ref point, value);
            }
        }
        public string Currency
        {
            get
            {
                return currency;
            }
            set
            {
                SetProperty(ref currency, value);
            }
        }
        /// <summary>
        /// Assigned by the RatePage code-behind. TextChanged reads entry2.IsFocused and
        /// TextChanged2 reads entry1.IsFocused, so both entries must be set before either handler
        /// runs.
        /// </summary>
        public Entry entry1 { get; set; }
        public Entry entry2 { get; set; }
        /// <summary>
        /// Full size of the available discount, taken from the member discount or the server's
        /// promo; 0 when there is none.
        /// </summary>
        private int promo_price { get; set; }
        /// <summary>
        /// Discount actually applied by the latest Sum, never above that fee; Next copies it into
        /// the Order.
        /// </summary>
        private int discount { get; set; }

        /// <summary>
        /// True while OnNavigatedTo loads, so writes made during setup are not treated as user
        /// edits.
        /// </summary>
        private bool IsCreate { get; set; }
        /// <summary>
        /// Set while a handler writes back to the bound properties. The other entry's change event,
        /// fired by that write, then returns at once instead of recomputing in a loop.
        /// </summary>
        private bool IsInput { get; set; }
        /// <summary>
        /// Copy of the per-order limit, taken after the member-status override; Sum uses it for
        /// MaxAmount.
        /// </summary>
        private int maxAmountByOrder { get; set; }

        public DelegateCommand<string> TextChangedCommand { get; }
        public DelegateCommand<string> Text2ChangedCommand { get; }
        public DelegateCommand<string> PointChangedCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand BackCommand { get; }
        public RatePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
               : base(navigationService, dialogService)
        {
            // Forces en-US on the current thread, so int.TryParse and double.TryParse read '.' as
            // the decimal separator, which matches the trailing-dot check in TextChanged2.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            NextCommand = new DelegateCommand(Next);
            TextChangedCommand = new DelegateCommand<string>(TextChanged);
            Text2ChangedCommand = new DelegateCommand<string>(TextChanged2);
            PointChangedCommand = new DelegateCommand<string>(PointChanged);
            LogoutCommand = new DelegateCommand(Logout);

            // Overwrites the field default so the label names AppData.Currency.
            Currency = "*Số tiền chuyển đổi (" + AppData.Currency + ")";
            EventName1 = "Completed";
            EventName2 = "Completed";

            BackCommand = new DelegateCommand(OnBack);
        }
        private async void OnBack()
        {
            await NavigationService.NavigateAsync("VNDPaymentTypePage");
        }
        /// <summary>
        /// Handles edits to the send amount. It returns early while entry2 has focus, during setup,
        /// or during another handler's write-back. Example in non-USD mode with Rate 800 and limit
        /// 50000: typing 1000 gives TransferAmount 800000, and typing 60000 caps Amount at 50000
        /// and gives 40000000. Empty or non-numeric text zeroes both amounts.
        /// </summary>
        private void TextChanged(string p)
        {
            
            if (entry2.IsFocused || IsCreate || IsInput)
            {
                return;
            }
            IsInput = true;
            // Clearing EventName2 likely detaches entry2's text-changed trigger while
            // TransferAmount is written back; the trigger is restored at the end.
            EventName2 = "";
            int a = 0;
            if (int.TryParse(p, out a))
            {
                if (a > AppData.MaxAmountByOrder)
                {
                    a = AppData.MaxAmountByOrder;
                    Amount = AppData.MaxAmountByOrder;
                }
                // In USD mode the amount is divided by the rate and floored to whole units: 1000
                // with Rate 30 gives 33.33, floored to 33.
                if (AppData.Currency == "USD")
                {
                    double v = System.Math.Floor(a / AppData.Rate);
                    TransferAmount = v;
                }
                else
                {
                    // Other currencies multiply by the rate, and the result is not rounded.
                    TransferAmount = AppData.Rate * a;
                }
                
            }
            else
            {
                TransferAmount = 0;
                Amount = 0;
            }
            
            // Sum runs even when parsing failed, so the fee and total follow Amount = 0.
            Sum();
            EventName2 = "TextChanged";
            IsInput = false;
        }
        /// <summary>
        /// Handles edits to the converted amount and derives Amount by rounding up, so the send
        /// amount covers the typed value. Text ending in '.' is skipped so that a decimal can be
        /// typed without being parsed halfway through.
        /// </summary>
        private void TextChanged2(string p)
        {
            if (entry1.IsFocused || IsCreate || IsInput || p.EndsWith(".", StringComparison.Ordinal))
            {
                return;
            }
            IsInput = true;
            EventName1 = "";
            double a = 0;
            if (double.TryParse(p, out a))
            {
                if (AppData.Currency == "USD")
                {
                    // USD example: Rate 30 with 33.5 typed gives ceil(1005) = 1005.
                    Amount = (int)Math.Ceiling(AppData.Rate * a);
                }
                else {
                    // Other currencies: 800500 typed with Rate 800 gives ceil(1000.625) = 1001.
                    Amount = (int)Math.Ceiling(a / AppData.Rate);
                }
                

                // Only when the amount exceeds the limit is TransferAmount recalculated from the
                // limit. Amount is capped at the limit as well.
                if (Amount > AppData.MaxAmountByOrder)
                {
                    a = (double)AppData.MaxAmountByOrder;
                    Amount = AppData.MaxAmountByOrder;
                    if (AppData.Currency == "USD")
                    {
                        // Floors to two decimals: limit 50000 with Rate 30 gives 1666.666…; times
                        // 100 and floored that is 166666, so the result is 1666.66.
                        TransferAmount = Math.Floor(a / AppData.Rate * 100) / 100;
                    }
                    else {
                        TransferAmount = AppData.Rate * a;
                    }
                }
            }
            else
            {
                // When parsing fails only Amount is reset, and TransferAmount keeps its last
                // value.
                Amount = 0;
            }
            Sum();
            EventName1 = "TextChanged";
            IsInput = false;
        }

        /// <summary>
        /// Recomputes the fee, discount, total and headroom from the current Amount, so callers
        /// must set Amount first. Example: fee 100, promo_price 30, Amount 1000 and limit 50000
        /// give ServiceCharge 70, TotalAmount 1070 and MaxAmount 49930.
        /// </summary>
        void Sum()
        {
            ServiceCharge = ServiceChargeModel.GetPrice(AppData.PaymentType, AppData.Currency, Amount);
            // The discount is capped at the fee so the fee never goes negative. The cap is
            // worked out afresh each time, so a later, larger fee gets the full discount back.
            // Example: fee 80, discount 100 gives discount 80 and fee 0.
            discount = promo_price;
            if (ServiceCharge < discount)
            {
                discount = serviceCharge;
            }
            ServiceCharge -= discount;
            TotalAmount = ServiceCharge + Amount;
            MaxAmount = maxAmountByOrder - ServiceCharge;

        }
        /// <summary>
        /// Acts only on null or empty text, resetting Point to 0; any other text is ignored here.
        /// </summary>
        private void PointChanged(string p)
        {
            if (string.IsNullOrEmpty(p))
            {
                Point = 0;
            }
        }
        /// <summary>
        /// Validates the form, asks for confirmation and checks the account status with the server.
        /// Only on code "0000" does it store a new Order in AppData.Order for the recipient step to
        /// fill in. Any exception is routed to ErrorNotice.
        /// </summary>
        private async void Next()
        {
            try
            {
                // Amounts under 50 are rejected before anything else is checked.
                if (Amount < 50)
                {
                    await DisplayAlertAsync("2", "143");
                    return;
                }
                // Points are optional. When used, they must be covered by AppData.Point and must
                // pay exactly the discounted fee; for example, a fee of 70 needs exactly 70
                // points.
                if (Point > 0)
                {
                    if (Point > AppData.Point)
                    {
                        await DisplayAlertAsync("1", "168");
                        return;
                    }
                    if (Point != ServiceCharge)
                    {
                        await DisplayAlertAsync("1", "169");
                        return;
                    }
                }
                string msg = $"Tổng số tiền là {Amount} NT, bạn có chắc không?";
                bool a = await DisplayAlertAsync("1", msg, "128", "129");
                if (a)
                {
                    // The loading indicator is disposed when the using block ends, including when
                    // an exception leaves it.
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                    {
                        DataService dataService = new DataService();
                        int mid = AppData.MemberID;
                        string loginToken = AppData.LoginToken;
                        var data = await dataService.CheckStatusAsync(mid, loginToken);
                        if (data != null)
                        {
                            if (data.code == "0000")
                            {
                                // ServiceCharge holds the fee after the discount, so the Order
                                // gets the full fee back by adding discount, and the discount is
                                // recorded separately. Token is a fresh GUID for each Order built.
                                Order order = new Order
                                {
                                    Amount = Amount,
                                    Rate = AppData.Rate,
                                    ServiceCharge = ServiceCharge + discount,
                                    Currency = AppData.Currency,
                                    TransferAmount = TransferAmount,                                   
                                    OrderNo = "",
                                    TotalAmount = TotalAmount,
                                    login_token = AppData.LoginToken,
                                    Promo = Promo,
                                    PaymentType = AppData.PaymentType,
                                    Country_id = AppData.Language,
                                    Point = Point,
                                    MemberDiscountID = AppData.MemberDiscountID,
                                    Discount = discount,
                                    Token = Guid.NewGuid().ToString()                                    
                                };
                                AppData.Order = order;
                                // On iOS versions other than major version 12 the path has a
                                // leading slash, which Prism treats as absolute and so replaces
                                // the navigation stack; otherwise the page is pushed onto the
                                // stack.
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync("VNDRecipientPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/VNDRecipientPage");
                                    }
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("VNDRecipientPage");
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("Thất bại", data.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("2", "System Error 1001");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
            }
        }
        /// <summary>
        /// After confirmation it clears the pending order, token and login status, then navigates
        /// with an absolute path so the login page replaces the stack.
        /// </summary>
        private async void Logout()
        {
            bool a = await DisplayAlertAsync("1", "127", "128", "129");
            if (a)
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                await NavigationService.NavigateAsync("/LoginPage");
            }
        }
        /// <summary>
        /// Loads the rate, fee, per-order limit, notice messages and promo for the current member,
        /// currency and payment type, then seeds the form. The guards are raised and both event
        /// names cleared first, so seeding Amount and TransferAmount runs neither text-change
        /// handler.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            string cul = AppData.CurrentCulture;
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service dataService = new Data3Service();
                try
                {
                    IsCreate = true;
                    IsInput = true;
                    EventName1 = "";
                    EventName2 = "";
                    var data = await dataService.LoadInfo2Async(AppData.MemberID, AppData.Currency, AppData.PaymentType);
                    if (data != null)
                    {
                        if (data.code == "0000")
                        {
                            var info = data.data as JObject;


                            // These casts throw if a key is missing or not numeric, and the catch
                            // below reports the error.
                            AppData.Rate = (double)info["Rate"];
                            AppData.ServiceCharge = (int)info["ServiceCharge"];
                            AppData.MaxAmountByOrder = (int)info["MaxAmountByOrder"];
                            // A MemberStatus of -1 forces the limit to 0, so any positive typed
                            // amount is capped to 0 and Next then rejects it as under 50.
                            if (AppData.MemberStatus == -1)
                            {
                                AppData.MaxAmountByOrder = 0;
                            }
                            maxAmountByOrder = AppData.MaxAmountByOrder;

                            // Each server message is shown as its own alert and awaited, so the
                            // messages appear one after another before the form is seeded.
                            var messages = info["Messages"] as JArray;
                            if (messages != null)
                            {
                                foreach (var me in messages)
                                {
                                    var title = me["Title"]?.ToString();
                                    var content = me["Content"]?.ToString();
                                    await DisplayAlertAsync(title, content);
                                }
                            }



                            // A member discount, when both its ID and price are set, takes
                            // precedence over the server promo and locks the promo code field.
                            if (AppData.MemberDiscountID != null && AppData.MemberDiscountPrice != null)
                            {
                                promo_price = AppData.MemberDiscountPrice.Value;
                                IsPromo = false;
                                CanPromoEdit = false;
                                Promo = AppData.MemberDiscountCode;
                            }
                            else {
                                CanPromoEdit = true;
                                // Without a member discount, promo_price comes from the server's
                                // Promo object, or is 0 when that object is absent.
                                var promo = info["Promo"] as JObject;
                                if (promo != null)
                                {
                                    promo_price = (int)promo["promo_price"];
                                    IsPromo = false;
                                }
                                else
                                {
                                    promo_price = 0;
                                    IsPromo = true;
                                }
                            }

                            // Seeds one unit of the converted currency. In USD mode Amount is the
                            // rate rounded up (Rate 30.2 gives 31) against TransferAmount 1;
                            // otherwise Amount is 1 against TransferAmount equal to the rate.
                            if (AppData.Currency == "USD")
                            {
                                Amount = (int)Math.Ceiling(AppData.Rate);
                                TransferAmount = 1;
                            }
                            else
                            {
                                Amount = 1;
                                TransferAmount = AppData.Rate;
                                TotalAmount = Amount + ServiceCharge;
                            }
                            Sum();
                            // The display text uses the limit after any member-status override.
                            Rate = "Tổng số tiền chuyển không vượt quá (NTD) " + AppData.MaxAmountByOrder;
                            // The guards drop and the event names are restored last, once all
                            // seeded values are in place, so later edits recompute normally.
                            IsCreate = false;
                            IsInput = false;
                            EventName1 = "TextChanged";
                            EventName2 = "TextChanged";
                            return;
                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", data.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Thất bại", "System Error");
                    }
                }
                catch (Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
                }
            }
        }
    }
}
