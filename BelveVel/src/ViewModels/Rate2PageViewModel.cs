/*
 * Drives an amount screen where the sent whole-number Amount and the received TransferAmount are
 * converted into each other through AppData.Rate, capped at AppData.MaxAmountByOrder. After each
 * change, Sum recomputes ServiceCharge and TotalAmount. The constructor seeds a one-unit
 * conversion and starts LoadData without awaiting it. When LoadData answers, it replaces the rate,
 * limit, promotion discount and starting amounts. The two text handlers use entry focus and the
 * IsInput flag so that one side's programmatic update does not recompute the other. Next checks
 * the minimum, the points and the login status, asks for confirmation, stores an Order in the
 * static AppData and opens a recipient page chosen by CountryId.
 */
using System;
using System.Text;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class Rate2PageViewModel : ViewModelBase
    {
        /// <summary>
        /// True when LoadData found no Promo object in the response and false when it found one; it
        /// stays true until LoadData succeeds.
        /// </summary>
        private bool isPromo = true;

        public bool IsPromo
        {
            get { return isPromo; }
            set { SetProperty(ref isPromo, value); }
        }

        /// <summary>
        /// Set only through Sum: the fee-table price for the current Amount minus promo_price.
        /// </summary>
        private int serviceCharge;

        public int ServiceCharge
        {
            get { return serviceCharge; }
            set { SetProperty(ref serviceCharge, value); }
        }

        private int totalAmount;

        public int TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        /// <summary>
        /// The received side. For USD it is rounded down to two decimals, and for other currencies
        /// it is Rate times Amount without rounding.
        /// </summary>
        private double transferAmount;

        public double TransferAmount
        {
            get { return transferAmount; }
            set { SetProperty(ref transferAmount, value); }
        }

        private string recipientName;

        public string RecipientName
        {
            get { return recipientName; }
            set { SetProperty(ref recipientName, value); }
        }

        private string bankAccount;

        public string BankAccount
        {
            get { return bankAccount; }
            set { SetProperty(ref bankAccount, value); }
        }

        private string bankNameItem;

        public string BankNameItem
        {
            get { return bankNameItem; }
            set { SetProperty(ref bankNameItem, value); }
        }
        /// <summary>
        /// Whole units on the sent side; both text handlers cap it at AppData.MaxAmountByOrder.
        /// </summary>
        private int amount;

        public int Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }
        private string promo;

        public string Promo
        {
            get { return promo; }
            set { SetProperty(ref promo, value); }
        }

        /// <summary>
        /// Points the user offers; Next accepts a positive value only if it is within AppData.Point
        /// and equals ServiceCharge exactly.
        /// </summary>
        private int point;

        public int Point
        {
            get { return point; }
            set { SetProperty(ref point, value); }
        }

        /// <summary>
        /// The text for language key "54" followed by the per-order limit; LoadData rebuilds it
        /// after taking the fee off the limit.
        /// </summary>
        private string text1;

        public string Text1
        {
            get { return text1; }
            set { SetProperty(ref text1, value); }
        }

        private string text58 = Language.GetString("58");

        public string Text58
        {
            get { return text58; }
            set { SetProperty(ref text58, value); }
        }
        private string text59 = Language.GetString("59");

        public string Text59
        {
            get { return text59; }
            set { SetProperty(ref text59, value); }
        }
        private string text60 = Language.GetString("60");

        public string Text60
        {
            get { return text60; }
            set { SetProperty(ref text60, value); }
        }
        private string text61 = Language.GetString("61");

        public string Text61
        {
            get { return text61; }
            set { SetProperty(ref text61, value); }
        }

        private string text62 = Language.GetString("62");

        public string Text62
        {
            get { return text62; }
            set { SetProperty(ref text62, value); }
        }

        private string text63 = Language.GetString("63");

        public string Text63
        {
            get { return text63; }
            set { SetProperty(ref text63, value); }
        }

        private string text64 = Language.GetString("64");

        public string Text64
        {
            get { return text64; }
            set { SetProperty(ref text64, value); }
        }
        private string text142 = Language.GetString("142");

        public string Text142
        {
            get { return text142; }
            set { SetProperty(ref text142, value); }
        }
        /// <summary>
        /// Replaced in the constructor by AppData.Currency, so this default only shows before
        /// construction finishes.
        /// </summary>
        private string currency = "VND";
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        /// <summary>
        /// Assigned by the view; both text handlers read IsFocused on the opposite entry, so both
        /// entries must be set before either text-changed command runs.
        /// </summary>
        public Entry entry1 { get; set; }
        public Entry entry2 { get; set; }

        /// <summary>
        /// Discount from the loaded Promo object; it is zero until LoadData succeeds, and Sum
        /// subtracts it from every fee.
        /// </summary>
        int promo_price { get; set; }
        bool IsCreate { get; set; }
        /// <summary>
        /// Reentrancy guard; it is raised while a handler writes Amount or TransferAmount, so the
        /// change event fired by the other entry returns at once.
        /// </summary>
        bool IsInput { get; set; }

        public DelegateCommand<string> TextChangedCommand { get; }
        public DelegateCommand<string> Text2ChangedCommand { get; }
        public DelegateCommand<string> PointChangedCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand LogoutCommand { get; }

        /// <summary>
        /// The conversion direction depends on currency: for USD Amount is Rate times
        /// TransferAmount, otherwise TransferAmount is Rate times Amount.
        /// </summary>
        public Rate2PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            this.NextCommand = new DelegateCommand(Next);
            this.TextChangedCommand = new DelegateCommand<string>(TextChanged);
            this.Text2ChangedCommand = new DelegateCommand<string>(TextChanged2);
            this.PointChangedCommand = new DelegateCommand<string>(PointChanged);
            this.LogoutCommand = new DelegateCommand(Logout);
            // For USD the starting pair is one received unit against the rate truncated to int,
            // e.g. rate 30.5 gives Amount 30; otherwise Amount 1 against TransferAmount equal to
            // the rate.
            if(AppData.Currency == "USD")
            {
                this.Amount = (int)AppData.Rate;
                TransferAmount = 1;
            } else {
                this.Amount = 1;
                TransferAmount = AppData.Rate;
            }
            
            TotalAmount = Amount + ServiceCharge;

            // Built from the limit before LoadData has loaded it and taken the fee off; LoadData
            // overwrites it on success.
            Text1 = $"{Language.GetString("54")}{AppData.MaxAmountByOrder}";
            this.Currency = AppData.Currency;
            Sum();
            IsCreate = false;
            IsInput = false;
            // LoadData is async void and not awaited, so the constructor returns first and the
            // loaded values arrive later, overwriting the seeded ones.
            LoadData();
        }

        /// <summary>
        /// Reacts to text in the sent-amount entry. For USD, rate 30 and input "100" give
        /// floor(333.33) / 100 = 3.33. For other currencies, rate 700 and input "100" give 70000.
        /// </summary>
        void TextChanged(string p)
        {
            // Returns when the received entry has focus, because then this event comes from
            // TextChanged2 writing Amount and not from the user.
            if (entry2.IsFocused || IsCreate || IsInput)
            {
                return;
            }
            IsInput = true;
            if (Int32.TryParse(p, out int v))
            {
                // A typed value over the limit is capped, e.g. limit 49850 and input 60000 set
                // both v and Amount to 49850, and TransferAmount is then computed from the cap.
                if (v > AppData.MaxAmountByOrder)
                {
                    v = AppData.MaxAmountByOrder;
                    this.Amount = AppData.MaxAmountByOrder;
                }
                if (AppData.Currency == "USD")
                {
                    TransferAmount = Math.Floor((v / AppData.Rate)*100)/100;
                } else {
                    TransferAmount = AppData.Rate * v;
                }
            }
            else
            {
                // Text that is not a whole number (empty, "12.5", overflow) zeroes both the
                // received side and Amount.
                TransferAmount = 0;
                this.Amount = 0;
            }
            Sum();
            IsInput = false;
        }

        /// <summary>
        /// Reacts to text in the received-amount entry. Text ending in "." is skipped so that the
        /// user can go on typing decimals before the value is parsed.
        /// </summary>
        void TextChanged2(string p)
        {
            if (entry1.IsFocused || IsCreate || IsInput || p.EndsWith(".", StringComparison.Ordinal))
            {
                return;
            }
            IsInput = true;
            if (Double.TryParse(p, out double v))
            {
                if(AppData.Currency == "USD")
                {
                    // Rounded up, so Amount converted back never falls short: USD rate 30.2 and v
                    // 3.5 give 105.7, so Amount is 106; a non-USD rate of 700 and v 70500 give
                    // 100.71, so Amount is 101.
                    Amount = (int)Math.Ceiling(AppData.Rate * v);
                    
                } else {
                    Amount = (int)Math.Ceiling(v / AppData.Rate);
                    
                }
                // When the derived Amount is over the limit, Amount is set to the limit and
                // TransferAmount is recalculated from it.
                if (Amount > AppData.MaxAmountByOrder)
                {
                    // v is reused as the capped Amount so that TransferAmount follows the same
                    // formulas as in TextChanged.
                    v = AppData.MaxAmountByOrder;
                    Amount = AppData.MaxAmountByOrder;
                    if (AppData.Currency == "USD")
                    {
                        TransferAmount = Math.Floor((v / AppData.Rate)*100)/100;
                        
                    }
                    else
                    {
                        TransferAmount = AppData.Rate * v;
                    }
                }
            }
            else
            {
                // Unlike TextChanged, unparsable text here zeroes only Amount; TransferAmount
                // keeps its last value.
                Amount = 0;
            }
            Sum();
            IsInput = false;
        }

        /// <summary>
        /// ServiceCharge comes from the fee table for the current payment type, currency and
        /// Amount, less any promotion; TotalAmount is always fee plus Amount after this call.
        /// </summary>
        void Sum()
        {
            // For example, a table fee of 150, promo_price 50 and Amount 10000 give ServiceCharge
            // 100 and TotalAmount 10100.
            this.ServiceCharge = ServiceChargeModel.GetPrice(AppData.PaymentType, AppData.Currency, Amount) - promo_price;
            this.TotalAmount = this.ServiceCharge + this.Amount;
        }
        /// <summary>
        /// Only empty text is handled, and it resets Point to 0; non-empty text is not parsed here.
        /// </summary>
        void PointChanged(string p)
        {
            if (string.IsNullOrEmpty(p))
            {
                Point = 0;
            }
        }

        /// <summary>
        /// Checks run in this order: minimum Amount, points, login status, user confirmation, then
        /// the PHP limit. Any failed check shows an alert and returns without storing an Order.
        /// </summary>
        async void Next()
        {
            try
            {
                // Amounts below 50 are rejected before any network call.
                if(this.Amount < 50)
                {
                    await DisplayAlertAsync("2", "143");
                    return;
                }
                if (Point > 0)
                {
                    if (Point > AppData.Point)
                    {
                        await DisplayAlertAsync("1", "168");//積分不足
                        return;
                    }
                    // Points must cover the fee exactly, e.g. ServiceCharge 100 accepts only Point
                    // 100.
                    if (Point != ServiceCharge)
                    {
                        await DisplayAlertAsync("1", "169");//與手續費不同
                        return;
                    }
                }
                // The loading dialog is disposed when the using block ends, on every return inside
                // it and before an exception reaches the catch.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var service = new DataService();
                    var memberId = AppData.MemberID;
                    var login_token = AppData.LoginToken;
                    // A null result falls through to the "System Error 1001" alert; a result with
                    // a code other than "0000" shows its own message.
                    var r = await service.CheckStatusAsync(memberId, login_token);
                    if (r != null)
                    {
                        if (r.code == "0000")
                        {
                            var message = $"Tổng số tiền là {Amount} NT, bạn có chắc không?";
                            if (AppData.CountryId == (int)Models.Language.Types.PHP)
                            {
                                message = $"You are sure that the remittance amount is {Amount} NT.";
                            }
                            // Continues only when the alert returns true; a false answer leaves
                            // the screen unchanged.
                            if (await DisplayAlertAsync("1", message, "128", "129"))
                            {
                                

                                if (AppData.CountryId == (int)Models.Language.Types.PHP)
                                {
                                    // For PHP with PaymentType 3 or lower, TransferAmount is
                                    // recomputed from Amount and rounded down, e.g. Amount 1001 at
                                    // rate 1.95 gives floor(1951.95) = 1951.
                                    if(AppData.PaymentType <= 3)
                                    {
                                        TransferAmount = Math.Floor(Amount * AppData.Rate);
                                    }
                                        
                                    // For payment type 1 the limit is checked against the received
                                    // TransferAmount.
                                    if (AppData.PaymentType == 1 && TransferAmount > AppData.MaxLimitPrice)
                                    {
                                        await DisplayAlertAsync("1", $"You have exceeded to the maximum limit, please try other amount({AppData.MaxLimitPrice})");
                                        return;
                                    }
                                }
                                // Takes a snapshot of the current values and AppData settings for
                                // the recipient pages; OrderNo stays empty at this stage.
                                AppData.Order = new Order
                                {
                                    Amount = Amount,
                                    Rate = AppData.Rate,
                                    ServiceCharge = ServiceCharge,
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
                                    IRemitPrice = AppData.NorlaTraAmount
                                };
                                // CountryId VND opens Recipient2Page; every other country opens
                                // Recipient3Page.
                                if (AppData.CountryId == (int)Models.Language.Types.VND)
                                {
                                    await NavigationService.NavigateAsync("Recipient2Page");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("Recipient3Page");
                                }

                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("Gagal", r.message, "Ok");
                        }
                        // Returning here means the 1001 alert below appears only when
                        // CheckStatusAsync returned null.
                        return;
                    }
                    await DialogService.DisplayAlertAsync("Gagal", "System Error 1001", "Ok");
                }
            }
            catch (Exception e)
            {
                // Any exception from the checks, the service call or navigation ends here, and its
                // message is shown.
                await DialogService.DisplayAlertAsync("Gagal", e.Message, "Ok");
            }
        }

        /// <summary>
        /// Only a true answer from the confirmation clears the order, the token and the login
        /// status. The absolute "/LoginPage" path makes Prism reset the navigation stack.
        /// </summary>
        async void Logout()
        {
            var r = await DisplayAlertAsync("1", "127", "128", "129");
            if (r)
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                await NavigationService.NavigateAsync("/LoginPage");
            }
        }

        /// <summary>
        /// Loads rate, default fee, per-order limit, messages and promotion, and then resets the
        /// starting amounts for the current currency. Unlike Next, it shows no loading dialog.
        /// </summary>
        async void LoadData()
        {
            try
            {
                var data = new Data3Service();
                var r = await data.LoadInfo2Async(AppData.MemberID, AppData.Currency);
                if (r != null)
                {
                    if (r.code == "0000")
                    {
                        var info = r.data as Newtonsoft.Json.Linq.JObject;

                        // A missing key, or data that is not a JSON object, makes these reads
                        // throw, and the catch below reports the exception.
                        AppData.Rate = (double)info["Rate"];
                        AppData.ServiceCharge = (int)info["ServiceCharge"];
                        // The limit is reloaded from the server on each call, so the fee
                        // subtraction further down does not build up over repeated loads.
                        AppData.MaxAmountByOrder = (int)info["MaxAmountByOrder"];

                        if (AppData.MemberStatus == -1)
                        {
                            // Members with status -1 get a limit of 0, and the fee is still
                            // subtracted from it below.
                            AppData.MaxAmountByOrder = 0;
                        }
                        var messages = info["Messages"] as Newtonsoft.Json.Linq.JArray;
                        if (messages != null)
                        {
                            foreach (var m in messages)
                            {
                                var title = m["Title"]?.ToString();
                                var content = m["Content"]?.ToString();
                                // Each alert is awaited in turn, so the messages appear one after
                                // another before the amounts are reset.
                                await DisplayAlertAsync(title, content);
                            }
                        }
                        var promo = info["Promo"] as Newtonsoft.Json.Linq.JObject;
                        if (promo != null)
                        {
                            this.promo_price = (int)promo["promo_price"];
                            IsPromo = false;
                        }
                        else {
                            this.promo_price = 0;
							IsPromo = true;
                        }
                        // USD rounds the rate up here, while the constructor truncated it, e.g.
                        // rate 30.5 gives Amount 31. PHP starts at a fixed Amount of 1000. Other
                        // currencies keep the current Amount and set TransferAmount to the rate.
                        if (AppData.Currency == "USD")
                        {
                            Amount = (int)Math.Ceiling(AppData.Rate);
                            TransferAmount = 1;
                           
                        }
                        else if (AppData.Currency == "PHP")
                        {
                            Amount = 1000;
                            TransferAmount = AppData.Rate * 1000;
                            TotalAmount = Amount + ServiceCharge;
                        }
                        else
                        {
                            TransferAmount = AppData.Rate;
                           
                            TotalAmount = Amount + ServiceCharge;
                        }
                        // Sum takes the promotion off the fee, and TotalAmount follows it.
                        Sum();

                        // The displayed per-order limit leaves room for the fee, e.g. a limit of
                        // 50000 and a fee of 150 show 49850.
                        AppData.MaxAmountByOrder -= this.ServiceCharge;
                        // Rebuilt so that the label shows the limit after the fee has been
                        // subtracted.
                        Text1 = $"{Language.GetString("54")}{AppData.MaxAmountByOrder}";
                        return;
                    }
                    // A response with a code other than "0000" shows the server message and leaves
                    // the loaded values unchanged.
                    await DialogService.DisplayAlertAsync("Gagal", r.message, "Ok");
                    return;
                }
                // Reached only when LoadInfo2Async returned null.
                await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
            }
            catch (Exception e)
            {

                await DialogService.DisplayAlertAsync("錯誤", e.Message, "確認");
            }
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            await DisplayAlertAsync("test", "test");
        }
    }
}
