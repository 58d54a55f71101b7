/*
 * Shows the confirmation screen for the order held in AppData.Order and submits it. On navigation
 * it asks Data3Service for promotion data, settles the discount, the total and possibly the rate,
 * copies the figures into bindable properties, and sets visibility flags from the payment mode and
 * AppData.PaymentType. Ok asks the user to confirm, creates the order, writes the returned pin
 * code, order number and ATM details back into AppData.Order, clears the member discount state and
 * moves to the market page. Cancel discards AppData.Order and returns to the main page. Because
 * order and AppData.Order are the same object, the values settled on navigation are the ones Ok
 * sends.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;

namespace BelveVel.ViewModels.New.Philippines
{
    public class OrderPageViewModel : ViewModelBase
    {
        private string paymentMode;
        private string password;
        private int totalAmount;
        private double kurs;
        private double transferAmount;
        private string recipientName;
        private string bankAccount;
        private string bankName;
        private int serviceCharge;
        private int discount;
        private int rate;
        private int amount;
        private string address;
        private bool isVisible1;
        private bool isVisible2;
        private bool isVisible3;
        private bool isVisible4;
        private string currency;
        private string recipientId;
        private string paymentType;
        private string adress;
        /// <summary>
        /// Public guard checked by Ok, which refuses to submit while it is true. It returns to
        /// false only when the user declines the confirmation or the server answers with a code
        /// other than "0000". A success, a null result or an exception leaves further submits
        /// blocked on this instance.
        /// </summary>
        public bool SendOrder = false;
        /// <summary>
        /// Set from AppData.Order in OnNavigatedTo. Changes made through it reach AppData.Order
        /// because both refer to the same object.
        /// </summary>
        private Order order { get; set; }

        public string PaymentMode
        {
            get => paymentMode;
            set
            {
                SetProperty(ref paymentMode, value);
            }
        }

        public string Password
        {
            get => password;
            set
            {
                SetProperty(ref password, value);
            }
        }

        public int TotalAmount
        {
            get => totalAmount;
            set
            {
                SetProperty(ref totalAmount, value);
            }
        }

        public double Kurs
        {
            get => kurs;
            set
            {
                SetProperty(ref kurs, value);
            }
        }

        public double TransferAmount
        {
            get => transferAmount;
            set
            {
                SetProperty(ref transferAmount, value);
            }
        }

        public string RecipientName
        {
            get => recipientName;
            set
            {
                SetProperty(ref recipientName, value);
            }
        }

        public string BankAccount
        {
            get => bankAccount;
            set
            {
                SetProperty(ref bankAccount, value);
            }
        }

        public string BankName
        {
            get => bankName;
            set
            {
                SetProperty(ref bankName, value);
            }
        }

        public int ServiceCharge
        {
            get => serviceCharge;
            set
            {
                SetProperty(ref serviceCharge, value);
            }
        }

        public int Discount
        {
            get => discount;
            set
            {
                SetProperty(ref discount, value);
            }
        }

        public int Rate
        {
            get => rate;
            set
            {
                SetProperty(ref rate, value);
            }
        }

        public int Amount
        {
            get => amount;
            set
            {
                SetProperty(ref amount, value);
            }
        }

        public string Address
        {
            get => address;
            set
            {
                SetProperty(ref address, value);
            }
        }

        public bool IsVisible1 
        {
            get => isVisible1;
            set
            {
                SetProperty(ref isVisible1, value);
            }
        }

        public bool IsVisible2
        {
            get => isVisible2;
            set
            {
                SetProperty(ref isVisible2, value);
            }
        }

        public bool IsVisible3
        {
            get => isVisible3;
            set
            {
                SetProperty(ref isVisible3, value);
            }
        }

        public bool IsVisible4
        {
            get => isVisible4;
            set
            {
                SetProperty(ref isVisible4, value);
            }
        }

        public string Currency
        {
            get => currency;
            set
            {
                SetProperty(ref currency, value);
            }
        }

        public string RecipientId
        {
            get => recipientId;
            set
            {
                SetProperty(ref recipientId, value);
            }
        }

        public string PaymentType
        {
            get => paymentType;
            set
            {
                SetProperty(ref paymentType, value);
            }
        }

        /// <summary>
        /// Separate from Address. OnNavigatedTo fills only Address and never assigns this property.
        /// </summary>
        public string Adress
        {
            get => adress;
            set
            {
                SetProperty(ref adress, value);
            }
        }

        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand BackCommand { get; }

        /// <summary>
        /// The title text comes from the Language table.
        /// </summary>
        public OrderPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = Language.GetString("144");
            OkCommand = new DelegateCommand(Ok);
            CancelCommand = new DelegateCommand(Cancel);
            BackCommand = new DelegateCommand(OnBack);
        }

        /// <summary>
        /// Relative navigation back to the recipient page.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.NavigateAsync("PHPRecipientPage");
        }

        /// <summary>
        /// Submits AppData.Order once per confirmation. SendOrder is set before the dialog so a
        /// second tap cannot start another request.
        /// </summary>
        private async void Ok()
        {
            if (SendOrder)
            {
                await DialogService.DisplayAlertAsync(Language.Warning, "Because you exceeded the time for making a transaction order, please exit the APP and make a transaction order again. ALREREN thank you for your cooperation.", Language.Ok);
                return;
            }
            SendOrder = true;
            try
            {
                Data3Service dataService = new Data3Service();
                // Only a true result from the confirmation dialog continues. Declining clears
                // SendOrder so the button can be used again.
                if (await DisplayAlertAsync("1", "145", "128", "129"))
                {
                    using (UserDialogs.Instance.Loading("Transaction order is processing, please do not close an App"))
                    {
                        Result result = await dataService.CreateOrderAsync(AppData.Order);
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
					            // The success payload is a semicolon-separated string. Element 0
					            // is the pin code and element 1 the order number; element 2 is
					            // skipped, and elements 3 to 5 are the bank code, account and
					            // expiry. With fewer than six parts the ATM values stay empty: for
					            // example, "P1;N9" gives pin P1, order N9 and empty ATM fields.
					            // Fewer than two parts throw IndexOutOfRangeException, which the
					            // catch reports.
					            var strs = result.data.ToString();
					            string pinCode = strs.Split(';')[0];
					            string orderNo = strs.Split(';')[1];

					            var bankCode = "";
					            var account = "";
					            var expireTime = "";
					            if (strs.Split(';').Count() > 5)
					            {
						            bankCode = strs.Split(';')[3];
						            account = strs.Split(';')[4];
						            expireTime = strs.Split(';')[5];
					            }

					            // The ATM bank name is a fixed literal. ATMExpireDate and
					            // ExpireDate both receive the same expiry text.
					            AppData.Order.PinCode = pinCode;
					            AppData.Order.OrderNo = orderNo;
					            AppData.Order.ATMBankName = "台新銀行";
					            AppData.Order.ATMBankCode = bankCode;
					            AppData.Order.ATMBankAccount = account;
					            AppData.Order.ATMExpireDate = expireTime;
					            AppData.Order.ExpireDate = expireTime;
					            // Member discount state is cleared so it does not carry over into
					            // the next order.
					            AppData.MemberDiscountID = null;
					            AppData.MemberDiscountPrice = null;
					            AppData.MemberDiscountCode = null;
					            AppData.MemberPaymentGroup = null;
					            AppData.MemberPaymentType = null;
					            await DisplayAlertAsync("1", "This is your original phone number " + AppData.Phone + ", if you change the phone number, please renew it immediately");
					            // Same pattern as Cancel: absolute navigation on iOS versions
					            // other than 12, relative navigation elsewhere.
					            if (Device.RuntimePlatform == "iOS")
					            {
						            if (DeviceInfo.Version.Major == 12)
						            {
							            await NavigationService.NavigateAsync("PHPMarketPage");
						            }
						            else
						            {
							            await NavigationService.NavigateAsync("/PHPMarketPage");
						            }
					            }
					            else
					            {
						            await NavigationService.NavigateAsync("PHPMarketPage");
					            }
				            }
				            else
				            {
					            SendOrder = false;
					            await DialogService.DisplayAlertAsync(Language.Warning, result.message, Language.Ok);
				            }
			            }
			            else
			            {
				            // A null result shows the timeout message and leaves SendOrder true,
				            // so this instance accepts no further submits.
				            await DialogService.DisplayAlertAsync(Language.Warning, "Because you exceeded the time for making a transaction order, please exit the APP and make a transaction order again. ALREREN thank you for your cooperation.", Language.Ok);
			            }
                    }
                }
                else
                    SendOrder = false;
            }
            catch (Exception ex)
            {
                // An exception also leaves SendOrder true.
                await ErrorNotice.Notice(DialogService, "Fail", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// After confirmation, drops AppData.Order. On iOS it navigates to PHPMainPage by name,
        /// absolutely except on major version 12. Other platforms pop back to the root page
        /// instead.
        /// </summary>
        private async void Cancel()
        {
            if (await DisplayAlertAsync("1", "34", "128", "129"))
            {
                AppData.Order = null;
				if (Device.RuntimePlatform == "iOS")
				{
					if (DeviceInfo.Version.Major == 12)
					{
						await NavigationService.NavigateAsync("PHPMainPage");
					}
					else
					{
						await NavigationService.NavigateAsync("/PHPMainPage");
					}
				}
				else
				{
					await NavigationService.GoBackToRootAsync();
				}
            }
        }

        /// <summary>
        /// Reading order.Promo throws when AppData.Order is null, and the catch reports it. The
        /// loading overlay is disposed on every exit from the using block, including the return at
        /// its end.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                using (UserDialogs.Instance.Loading("計算中...."))
                {
                    order = AppData.Order;
                    Data3Service dataService = new Data3Service();
                    // The rate starts as AppData.Rate and is replaced by the promo's Rate only
                    // when the check succeeds.
                    Result result = await dataService.LoadCheckAsync(AppData.MemberID, order.Promo, AppData.Currency);
                    double rate = AppData.Rate;
                    if (result != null && result.code == "0000")
                    {
                        JObject promo = result.data as JObject;
                        rate = (double)promo["Rate"];
                        // An existing nonzero discount is kept. Otherwise the promo discount
                        // applies only when the promo has one and Point is 0; in every other case
                        // the points become the discount. For example, Point 50 gives Discount 50
                        // even when the promo offers 30, and no promo with Point 0 gives 0.
                        if (order.Discount == 0)
                        {
                            if (promo["discount"] != null && order.Point == 0)
                                order.Discount = (int)promo["discount"];
                            else
                                order.Discount = order.Point;
						}
                    }

                    string bank = order.BankName;

                    // A positive PaymentMode shows the payment-mode section with the password.
                    // Modes above 3 display "Landbank" instead of order.BankName; this changes
                    // only the displayed bank, not the order.
                    if (order.PaymentMode.HasValue && order.PaymentMode.Value > 0)
                    {
                        PaymentMode = order.PaymentModeString;
                        Password = order.Password;
                        IsVisible2 = true;
                        if (order.PaymentMode.Value > 3)
                            bank = "Landbank";
                    }
                    else
                        IsVisible2 = false;

                    // Total is service charge plus amount minus discount, for example 100 + 5000 −
                    // 30 = 5070.
                    order.TotalAmount = order.ServiceCharge + order.Amount - order.Discount;
                    // The transfer amount is recomputed only for country 1, and only when the rate
                    // changed. For example, a rate of 2.5 × 5000 gives 12500.
                    if (AppData.CountryId == (int)Models.Language.Types.IDR && Math.Abs(AppData.Rate - rate) > 0.0)
                    {
                        AppData.Rate = rate;
                        order.TransferAmount = AppData.Rate * (double)order.Amount;
                    }
                    // The bindable properties are copied only after the order's values are
                    // settled.
                    TotalAmount = order.TotalAmount;
                    TransferAmount = order.TransferAmount;
                    RecipientName = order.RecipientName;
                    BankName = bank;
                    BankAccount = order.BankAccount;
                    // Kurs shows AppData.Rate after any update above, not necessarily the rate
                    // returned by the check.
                    Kurs = AppData.Rate;
                    // The displayed service charge is net of the discount, for example 100 − 30 =
                    // 70. order.ServiceCharge itself stays gross.
                    ServiceCharge = order.ServiceCharge - order.Discount;
                    Discount = order.Discount;
                    Amount = order.Amount;
                    Address = order.Address;
                    // Payment types 1, 4, 5, 6 and 7 hide section 3; every other type shows it.
                    if (AppData.PaymentType == 1 || AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6 || AppData.PaymentType == 7)
                        IsVisible3 = false;
                    else
                        IsVisible3 = true;
                    // Only payment type 7 shows section 4.
                    if (AppData.PaymentType == 7)
                        IsVisible4 = true;
                    else
                        IsVisible4 = false;
                    // Writes the final rate back onto the shared order so that Ok sends it with
                    // the order.
                    AppData.Order.Rate = AppData.Rate;
                    // IsVisible1 is always hidden after a successful load.
                    IsVisible1 = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Fail", ex.Message, NavigationService);
            }
        }
    }
}
