/*
 * Drives a money-transfer amount page: on arrival it loads the rate, fee and per-order cap into
 * the shared AppData, and picks a discount. Two text-changed handlers convert between the entered
 * Amount and the TransferAmount in opposite directions. Both clamp to the cap and call Sum, which
 * recomputes the discounted fee, the total and the remaining allowance. Next validates the amount
 * and any points, checks the login status, applies extra per-payment-type limits for one country,
 * and stores an Order in AppData before navigating on. Most inputs and outputs pass through the
 * static AppData, so OnNavigatedTo must run before the handlers and Sum give meaningful values.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    /// <summary>
    /// Page state is exposed as bindable properties through SetProperty, so each assignment below
    /// raises a change notification.
    /// </summary>
    public class RatePageViewModel : ViewModelBase
    {
        private string rate;

        /// <summary>
        /// Display text; OnNavigatedTo fills it with a message that includes the per-order cap.
        /// </summary>
        public string Rate
        {
            get { return rate; }
            set { SetProperty(ref rate, value); }
        }

        /// <summary>
        /// Set false whenever a member discount or server promo is found on load, and true only
        /// when neither exists.
        /// </summary>
        private bool isPromo = true;
        public bool IsPromo
        {
            get { return isPromo; }
            set { SetProperty(ref isPromo, value); }
        }

        /// <summary>
        /// Only cleared when a member discount is applied, which locks the promo code shown in
        /// Promo.
        /// </summary>
        private bool canPromoEdit = true;
        public bool CanPromoEdit
        {
            get { return canPromoEdit; }
            set { SetProperty(ref canPromoEdit, value); }
        }


        /// <summary>
        /// Fee after the discount, as left by Sum; Next adds appliedDiscount back when building the
        /// Order.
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
        /// Both entries must be assigned before either text-changed command runs, since each
        /// handler reads the other entry's IsFocused.
        /// </summary>
        public Entry entry1 { get; set; }
        public Entry entry2 { get; set; }
        /// <summary>
        /// Discount amount taken from the member discount or the server promo on load; zero when
        /// neither exists.
        /// </summary>
        private int promo_price { get; set; }
        /// <summary>
        /// The part of promo_price actually subtracted by the last Sum, never more than the fee.
        /// </summary>
        private int appliedDiscount;
        /// <summary>
        /// Checked as a guard in both handlers; OnNavigatedTo resets it to false.
        /// </summary>
        private bool IsCreate { get; set; }
        /// <summary>
        /// Re-entrancy flag: while a handler is updating Amount or TransferAmount it is true, so a
        /// text change raised by those updates returns at once instead of converting back again.
        /// </summary>
        private bool IsInput { get; set; }

        /// <summary>
        /// Converted amount on the other side of the rate; USD results are floored to two decimals.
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
        /// Source amount whose fee Sum computes; Next requires it to be at least 50.
        /// </summary>
        private int amount;

        public int Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }

        /// <summary>
        /// Remaining allowance: the loaded cap minus the current net fee.
        /// </summary>
        private int maxAmount;
        public int MaxAmount
        {
            get { return maxAmount; }
            set { SetProperty(ref maxAmount, value); }
        }
        private string promo;
        public string Promo
        {
            get { return promo; }
            set { SetProperty(ref promo, value); }
        }

        /// <summary>
        /// Points to redeem; Next accepts a positive value only when it equals the net fee and does
        /// not exceed AppData.Point.
        /// </summary>
        private int point;
        public int Point
        {
            get { return point; }
            set { SetProperty(ref point, value); }
        }

        /// <summary>
        /// Copy of the cap taken in OnNavigatedTo; zero until then, so MaxAmount is negative or
        /// zero if Sum runs earlier.
        /// </summary>
        private int maxAmountByOrder { get; set; }


        private string text1;
        public string Text1
        {
            get { return text1; }
            set { SetProperty(ref text1, value); }
        }

        /// <summary>
        /// Each TextNN property holds the string Language.GetString returns for the key in its
        /// name, read once when the view model is built.
        /// </summary>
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


        /**  App Data */
        private string currency = "PHP";
        /// <summary>
        /// Display only; the handlers, Sum and Next read AppData.Currency instead of this property.
        /// </summary>
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }



        public DelegateCommand<string> TextChangedCommand { get; }
        public DelegateCommand<string> Text2ChangedCommand { get; }
        public DelegateCommand<string> PointChangedCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        /// <summary>
        /// Binds each command to its private handler; the text-changed commands receive the entry's
        /// new text as their string argument.
        /// </summary>
        public RatePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
           : base(navigationService, dialogService)
        {
            this.NextCommand = new DelegateCommand(this.Next);
            this.TextChangedCommand = new DelegateCommand<string>(TextChanged);
            this.Text2ChangedCommand = new DelegateCommand<string>(TextChanged2);

            this.PointChangedCommand = new DelegateCommand<string>(this.PointChanged);
            this.LogoutCommand = new DelegateCommand(this.Logout);
            BackCommand = new DelegateCommand(this.OnBack);
        }
        /// <summary>
        /// Navigates relatively to the payment type page, keeping the current stack.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.NavigateAsync("PHPPaymentTypePage");
        }
        /// <summary>
        /// Converts the typed Amount into TransferAmount, ignoring changes while the other entry
        /// has focus.
        /// </summary>
        private void TextChanged(string p)
        {

            if (this.entry2.IsFocused || this.IsCreate || this.IsInput)
            {
                return;
            }

            this.IsInput = true;
            int result = 0;


            /** US */
            if (int.TryParse(p, out result))
            {

                // The cap may be zero, for example when OnNavigatedTo found MemberStatus -1, in
                // which case any positive entry becomes 0 and Next later rejects it. Below the cap
                // this handler leaves Amount as it is, and Sum uses whatever Amount holds.
                if (result > AppData.MaxAmountByOrder)
                {
                    result = AppData.MaxAmountByOrder;
                    this.Amount = AppData.MaxAmountByOrder;

                }

                // USD divides and floors to cents: 1000 at rate 30 gives 1000/30*100 = 3333.33,
                // floored to 3333, so 33.33.
                if (AppData.Currency == "USD")
                {
                    this.TransferAmount = System.Math.Floor(result / AppData.Rate * 100) / 100;

                }
                else
                {
                    // Other currencies multiply: 1000 at rate 1.8 gives 1800.
                    this.TransferAmount = AppData.Rate * result;
                }

            }
            else
            {
                // Unparsable or empty input sets the converted value and Amount to 0.
                this.TransferAmount = 0;
                this.Amount = 0;
            }

            this.Sum();
            this.IsInput = false;
        }

        /// <summary>
        /// Reverse conversion: derives Amount from a typed TransferAmount, ignoring changes while
        /// the first entry has focus.
        /// </summary>
        private void TextChanged2(string p)
        {

            // Text ending in a dot is skipped so a half-typed decimal such as "12." is not parsed
            // and rewritten mid-entry.
            if (this.entry1.IsFocused || this.IsCreate || this.IsInput || p.EndsWith(".", StringComparison.Ordinal))
            {
                return;
            }

            this.IsInput = true;

            /** US */
            double result = 0;
            if (double.TryParse(p, out result))
            {
                if (AppData.Currency == "USD")
                {
                    // Rounds up: 33.33 at rate 30 gives 999.9, so Amount becomes 1000.
                    this.Amount = (int)System.Math.Ceiling(AppData.Rate * result);
                }
                else
                {
                    // Rounds up: 1800 at rate 1.8 gives exactly 1000, while 1801 gives 1000.55 and
                    // so 1001.
                    this.Amount = (int)System.Math.Ceiling(result / AppData.Rate);
                }

                // If the back-computed Amount goes over the cap, Amount is clamped to the cap and
                // TransferAmount is recomputed from it.
                if (this.Amount > AppData.MaxAmountByOrder)
                {
                    // result is reused as the capped Amount so TransferAmount follows the same
                    // formulas as the forward handler.
                    result = AppData.MaxAmountByOrder;
                    this.Amount = AppData.MaxAmountByOrder;

                    if (AppData.Currency == "USD")
                    {
                        this.TransferAmount = System.Math.Floor(result / AppData.Rate * 100) / 100;
                    }
                    else
                    {
                        this.TransferAmount = AppData.Rate * result;
                    }
                }

            }
            else
            {
                // TransferAmount is left unchanged here; only Amount drops to 0.
                this.Amount = 0;
            }

            this.Sum();
            this.IsInput = false;
        }

        /// <summary>
        /// Recomputes the fee, the total and the remaining allowance from Amount, the payment type
        /// and the currency; both handlers and OnNavigatedTo call it last.
        /// </summary>
        private void Sum()
        {

            this.ServiceCharge = ServiceChargeModel.GetPrice(AppData.PaymentType, AppData.Currency, this.Amount);

            // The discount is capped at the fee, so the fee never goes negative. promo_price itself
            // is kept, so the full discount applies again once the fee rises.
            this.appliedDiscount = Math.Min(this.ServiceCharge, this.promo_price);

            this.ServiceCharge = this.ServiceCharge - this.appliedDiscount;

            // Example: fee 150, promo_price 100 gives applied 100 and net fee 50, so Amount 1000
            // totals 1050; with promo_price 200 the applied discount is 150 and the net fee is 0.
            this.TotalAmount = this.ServiceCharge + this.Amount;

            // With a cap of 50000 and a net fee of 50, MaxAmount is 49950.
            this.MaxAmount = maxAmountByOrder - ServiceCharge;

        }

        /// <summary>
        /// Only empty or null text changes Point, resetting it to 0; other values are left to
        /// whatever Point already holds.
        /// </summary>
        private void PointChanged(string p)
        {
            if (string.IsNullOrEmpty(p))
            {
                Point = 0;
            }
        }

        /// <summary>
        /// Asks for confirmation; only a true result clears the session.
        /// </summary>
        private async void Logout()
        {
            var result = await DisplayAlertAsync("1", "127", "128", "129");

            if (result)
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                // The leading slash makes Prism reset the navigation stack, so the user cannot go
                // back into the signed-in pages.
                await NavigationService.NavigateAsync("/LoginPage");
            }

        }
        /// <summary>
        /// Checks run in order and each failure shows an alert and returns, before any network call
        /// for the first three checks.
        /// </summary>
        private async void Next()
        {
            try
            {
                if (Amount < 50)
                {
                    await DisplayAlertAsync("2", "143");
                    return;
                }

                if (Point > 0)
                {
                    if (Point > AppData.Point)
                    {
                        await DisplayAlertAsync("1", "168");
                        return;
                    }

                    // Points must cover the whole net fee exactly; partial redemption is rejected.
                    if (Point != ServiceCharge)
                    {
                        await DisplayAlertAsync("1", "169");
                        return;
                    }
                }

                var confirmText = string.Format("You are sure that the remittance amount is {0} NT.", Amount);

                if (!(await DisplayAlertAsync("1", confirmText, "128", "129")))
                {
                    return;

                }
                // The loading dialog is disposed when this block exits, including on the early
                // returns inside it.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var data = new DataService();
                    var r = await data.CheckStatusAsync(AppData.MemberID, AppData.LoginToken);

                    if (r != null)
                    {
                        // "0000" is the success code; any other code shows the server message and
                        // stops.
                        if (r.code == "0000")
                        {
                            #region 菲律賓特別檢查


                            if (AppData.CountryId == (int)Models.Language.Types.PHP)
                            {
                                // Recomputed from Amount and floored to whole units regardless of
                                // currency, replacing what the handlers computed.
                                TransferAmount = Math.Floor(Amount * AppData.Rate);

                                // Payment type 1 uses the loaded AppData.MaxLimitPrice, type 7 a
                                // fixed 50000; type 2 above 50000 only warns and still continues.
                                if (AppData.PaymentType == 1 && TransferAmount > AppData.MaxLimitPrice)
                                {
                                    await DisplayAlertAsync("1", string.Format("You have exceeded to the maximum limit, please try other amount(PHP{0})", AppData.MaxLimitPrice));
                                    return;
                                }
                                if (AppData.PaymentType == 7 && TransferAmount > 50000)
                                {
                                    await DisplayAlertAsync("1", string.Format("You have exceeded to the maximum limit, please try other amount(PHP{0})", 50000));
                                    return;
                                }
                                if (AppData.PaymentType == 2 && TransferAmount > 50000)
                                {
                                    await DisplayAlertAsync("1", "Remit amount over 50,000 peso will be credited in 2 working days.");
                                }
                            }
                            #endregion

                            // ServiceCharge stores the fee before the discount (net fee plus
                            // the applied discount). Discount is stored separately, so the server receives
                            // both. Token is a new GUID each time the order is built.
                            AppData.Order = new Order()
                            {
                                Amount = this.Amount,
                                Rate = AppData.Rate,
                                ServiceCharge = this.ServiceCharge + appliedDiscount,
                                Currency = AppData.Currency,
                                TransferAmount = this.TransferAmount,
                                OrderNo = "",
                                TotalAmount = this.TotalAmount,
                                login_token = AppData.LoginToken,
                                Promo = Promo,
                                PaymentType = AppData.PaymentType,
                                Country_id = AppData.Language,
                                Point = this.Point,
                                PaymentLevel1 = AppData.PaymentLevel1,
                                PaymentLevel2 = AppData.PaymentLevel2,
                                NorlaTraID = AppData.NorlaTraID,
                                NorlaTraStartDate = AppData.NorlaTraStartDate,
                                NorlaTraEndDate = AppData.NorlaTraEndDate,
                                MemberDiscountID = AppData.MemberDiscountID,
                                Discount = appliedDiscount,
                                Token = System.Guid.NewGuid().ToString()
                            };

                            // On iOS major version 12 the navigation is relative; other iOS
                            // versions use an absolute path, which resets the stack; other
                            // platforms navigate relatively.
                            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                            {
                                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                {
                                    await NavigationService.NavigateAsync("PHPRecipientPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("/PHPRecipientPage");
                                }
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("PHPRecipientPage");
                            }

                        }
                        else
                        {
                            await DisplayAlertAsync("Fail", r.message);
                        }

                    }
                    else
                    {
                        await DisplayAlertAsync("Fail", "System Error 1001");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in the flow, including from the status call, is reported through
                // ErrorNotice with the exception message.
                await ErrorNotice.Notice(DialogService, "Fail", ex.Message, NavigationService);
            }
        }



        /// <summary>
        /// Loads rate, fee, cap, messages and discount each time the page is shown, then sets a
        /// default amount and runs Sum.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            using (UserDialogs.Instance.Loading("Loading...."))
            {
                var data = new Data3Service();

                try
                {
                    // Clears both guards so the text-changed handlers respond after reloading.
                    IsCreate = false;
                    IsInput = false;


                    var result = await data.LoadInfo2Async(AppData.MemberID, AppData.Currency);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var info = result.data as JObject;
                            // These casts throw if a field is missing or of the wrong type; the
                            // catch below ends the load with no alert.
                            AppData.Rate = (double)((double)info["Rate"]);
                            AppData.ServiceCharge = (int)info["ServiceCharge"];
                            AppData.MaxAmountByOrder = (int)info["MaxAmountByOrder"];

                            // Members with status -1 get a cap of 0, which clamps any entry to 0.
                            if (AppData.MemberStatus == -1)
                            {
                                AppData.MaxAmountByOrder = 0;
                            }
                            this.maxAmountByOrder = AppData.MaxAmountByOrder;
                            // Each message is shown in its own alert, one after another, before
                            // the discount is chosen.
                            if ((info["Messages"] as JArray) is JArray messages)
                            {
                                foreach (var item in messages)
                                {
                                    string title = item["Title"]?.ToString();
                                    string content = item["Content"]?.ToString();
                                    await this.DisplayAlertAsync(title, content);
                                }

                            }

                            // Member discount wins over a server promo and also locks the promo
                            // field; without either the discount is 0.
                            if (AppData.MemberDiscountID != null && AppData.MemberDiscountPrice != null)
                            {
                                this.promo_price = (int)AppData.MemberDiscountPrice;
                                this.IsPromo = false;
                                this.CanPromoEdit = false;
                                this.Promo = AppData.MemberDiscountCode;
                            }
                            else if ((info["Promo"] as JObject) is JObject promo)
                            {
                                this.promo_price = (int)promo["promo_price"];
                                this.IsPromo = false;
                            }
                            else
                            {
                                this.promo_price = 0;
                                this.IsPromo = true;
                            }

                            // Only PHP gets a default Amount of 1000; other currencies keep the
                            // current Amount and show the rate itself as TransferAmount.
                            if (AppData.Currency == "PHP")
                            {
                                this.Amount = 1000;

                                this.TransferAmount = AppData.Rate * 1000;
                                this.TotalAmount = this.Amount + ServiceCharge;
                            }
                            else
                            {
                                this.TransferAmount = AppData.Rate;
                                this.TotalAmount = this.Amount + ServiceCharge;
                            }
                            // Sum overwrites the TotalAmount just set, applying the fee and
                            // discount for the current Amount.
                            Sum();

                            this.Rate = string.Format("*NTD(Total money transfers cannot be more than (NTD){0})", AppData.MaxAmountByOrder);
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
                catch (System.Exception)
                {

                }
            }

        }
    }
}
