/*
 * Loads the rate, limit and promotion, and then derives the sent Amount from the fixed received
 * amount by rounding up. It then sets the fee and total, applying the promotion discount only in
 * LoadData and not in Sum. The constructor starts LoadData before it assigns the commands. Because
 * LoadData is async void, it runs until its first await and then finishes later on its own. Next
 * makes the same checks as the other amount screen and stores an Order in AppData. It always
 * navigates to Recipient3Page. All rates, limits and login data are read from and written to the
 * static AppData.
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
    /// <summary>
    /// Amount screen for a fixed received amount: TransferAmount comes from AppData.NorlaTraAmount
    /// and the entries are disabled, so no text-changed commands are created.
    /// </summary>
    public class Rate3PageViewModel : ViewModelBase
    {
        /// <summary>
        /// True when LoadData found no Promo object and false when it found one; it starts true
        /// until the load succeeds.
        /// </summary>
        private bool isPromo = true;

        public bool IsPromo
        {
            get { return isPromo; }
            set { SetProperty(ref isPromo, value); }
        }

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
        /// LoadData sets it to AppData.NorlaTraAmount; for PaymentType 3 or lower, Next replaces it
        /// with floor(Amount * Rate).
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
        /// Derived in LoadData as the received amount divided by the rate, rounded up.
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
        /// Next accepts a positive value only within AppData.Point and equal to ServiceCharge.
        /// </summary>
        private int point;

        public int Point
        {
            get { return point; }
            set { SetProperty(ref point, value); }
        }

        /// <summary>
        /// The text for language key "54" with the limit after the discounted fee, written once
        /// LoadData succeeds.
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
        /// The constructor leaves this default in place; the fee table and the loaded rate use
        /// AppData.Currency instead.
        /// </summary>
        private string currency = "PHP";
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        public Entry entry1 { get; set; }
        public Entry entry2 { get; set; }

        /// <summary>
        /// Discount from the loaded Promo object, taken off the fee in LoadData right after Sum.
        /// </summary>
        int promo_price { get; set; }
        bool IsCreate { get; set; }
        bool IsInput { get; set; }
        /// <summary>
        /// False until LoadData reaches its success path.
        /// </summary>
        bool IsLoad { get; set; }
        public DelegateCommand<string> TextChangedCommand { get; set; }
        public DelegateCommand<string> Text2ChangedCommand { get; set; }
        public DelegateCommand<string> PointChangedCommand { get; set; }
        public DelegateCommand NextCommand { get; set; }
        public DelegateCommand LogoutCommand { get; set; }
        /// <summary>
        /// LoadData starts first and awaits its service call, so the commands below are assigned
        /// before the load completes. The load's exceptions are handled inside it.
        /// </summary>
        public Rate3PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            IsLoad = false;
            LoadData();

            this.NextCommand = new DelegateCommand(Next);
			this.PointChangedCommand = new DelegateCommand<string>(PointChanged);
            this.LogoutCommand = new DelegateCommand(Logout);
            IsCreate = false;
            IsInput = false;
        }

        /// <summary>
        /// Gives the table fee with no discount. Sum is called only from LoadData, which subtracts
        /// promo_price right after it.
        /// </summary>
        void Sum()
		{
			this.ServiceCharge = ServiceChargeModel.GetPrice(AppData.PaymentType, AppData.Currency, Amount);
			this.TotalAmount = this.ServiceCharge + this.Amount;
		}
		/// <summary>
		/// Only empty text is handled, and it resets Point to 0; other text is not parsed.
		/// </summary>
		void PointChanged(string p)
        {
            if (string.IsNullOrEmpty(p))
            {
                Point = 0;
            }
        }

        /// <summary>
        /// Checks run in this order: minimum Amount, points, login status, confirmation, then the
        /// payment-type-1 limit. Any failed check shows an alert and returns without storing an
        /// Order.
        /// </summary>
        async void Next()
        {
            try
            {
				// Amounts below 50 are rejected before any network call.
				if (this.Amount < 50)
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
                    // Points must equal the discounted fee exactly, e.g. ServiceCharge 100 accepts
                    // only Point 100.
                    if (Point != ServiceCharge)
                    {
                        await DisplayAlertAsync("1", "169");//與手續費不同
                        return;
                    }
                }
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var service = new DataService();
                    var memberId = AppData.MemberID;
                    var login_token = AppData.LoginToken;
                    // A null result leads to the "System Error 1001" alert; a code other than
                    // "0000" shows the server message.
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
                            // Continues only when the confirmation returns true.
                            if (await DisplayAlertAsync("1", message, "128", "129"))
                            {
                                
                                // Overrides the loaded received amount with Amount times the rate
                                // rounded down, which can be below NorlaTraAmount because Amount was
                                // rounded up from it.
                                if(AppData.PaymentType <= 3)
                                {
                                    TransferAmount = Math.Floor(Amount * AppData.Rate);
                                }
                                    
                                // For payment type 1 this compares the sent Amount with
                                // MaxLimitPrice, whatever the CountryId.
                                if (AppData.PaymentType == 1 && Amount > AppData.MaxLimitPrice)
                                {
                                    await DisplayAlertAsync("1", $"You have exceeded to the maximum limit, please try other amount({AppData.MaxLimitPrice})");
                                    return;
                                }
                                // IRemitPrice keeps the loaded NorlaTraAmount even when
                                // TransferAmount was recomputed just above.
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

                                // Every confirmed order goes to Recipient3Page.
                                await NavigationService.NavigateAsync("Recipient3Page");

                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("Gagal", r.message, "Ok");
                        }
                        // Returning here means the 1001 alert below appears only for a null
                        // result.
                        return;
                    }
                    await DialogService.DisplayAlertAsync("Gagal", "System Error 1001", "Ok");
                }
            }
            catch (Exception e)
            {
                // Exceptions from the checks, the service call or navigation are shown by message.
                await DialogService.DisplayAlertAsync("Gagal", e.Message, "Ok");
            }
        }

        /// <summary>
        /// Only a true answer clears the order, the token and the login status. The absolute
        /// "/LoginPage" path makes Prism reset the navigation stack.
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
        /// The loading dialog covers the whole load, including the message alerts, until the using
        /// block ends on any path.
        /// </summary>
        async void LoadData()
        {
            using (UserDialogs.Instance.Loading("Loading...."))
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
                            // throw into the catch below.
                            AppData.Rate = (double)info["Rate"];
                            AppData.ServiceCharge = (int)info["ServiceCharge"];
                            // Reloaded on each call, so the later fee subtraction does not build
                            // up.
                            AppData.MaxAmountByOrder = (int)info["MaxAmountByOrder"];

                            if (AppData.MemberStatus == -1)
                            {
                                // Members with status -1 get a limit of 0 before the fee is
                                // subtracted.
                                AppData.MaxAmountByOrder = 0;
                            }
                            var messages = info["Messages"] as Newtonsoft.Json.Linq.JArray;
                            if (messages != null)
                            {
                                foreach (var m in messages)
                                {
                                    var title = m["Title"]?.ToString();
                                    var content = m["Content"]?.ToString();
                                    // Each alert is awaited while the loading dialog is still
                                    // open.
                                    await DisplayAlertAsync(title, content);
                                }
                            }
                            var promo = info["Promo"] as Newtonsoft.Json.Linq.JObject;
                            if (promo != null)
                            {
                                this.promo_price = (int)promo["promo_price"];
                                IsPromo = false;
                            }
                            else
                            {
                                this.promo_price = 0;
                                IsPromo = true;
                            }

                            // The amounts are fixed by AppData.NorlaTraAmount, so the inputs stay
                            // disabled.
                            IsEnabled = false;
                            TransferAmount = AppData.NorlaTraAmount;
                            // For example, a received amount of 2000 at rate 1.95 gives 1025.64,
                            // so Amount is 1026.
                            Amount =(int)Math.Ceiling(TransferAmount / AppData.Rate);
                            Sum();
                            // The discount is applied after Sum, and TotalAmount is then
                            // recomputed from the discounted fee plus Amount.
                            this.ServiceCharge -= promo_price;
                            this.TotalAmount = this.ServiceCharge + this.Amount;

                            // For example, a limit of 50000 with a table fee of 150 and a discount
                            // of 50 leaves a fee of 100 and a limit of 49900.
                            AppData.MaxAmountByOrder -= this.ServiceCharge;
                            Text1 = $"{Language.GetString("54")}{AppData.MaxAmountByOrder}";
                            // Reached only after every value above has been set.
                            IsLoad = true;
                            return;
                        }
                        // A response with a code other than "0000" shows the server message, and
                        // IsLoad stays false.
                        await DialogService.DisplayAlertAsync("Gagal", r.message, "Ok");
                        return;
                    }
                    await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
                }
                catch (Exception e)
                {

                    // Exceptions from the service call or from reading the JSON are shown here,
                    // inside the loading dialog.
                    await DialogService.DisplayAlertAsync("錯誤", e.Message, "確認");
                }
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
    }
}
