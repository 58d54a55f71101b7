/*
 * Lets the user enter a transfer amount in either of two linked fields and works out the fee,
 * discount and total before building an order. OnNavigatedTo loads the rate, fee and per-order
 * limit from the service into AppData and shows any server messages. It then sets promo_price from
 * a member discount or a server promo and calls Sum. The two text-changed commands convert between
 * Amount and TransferAmount using AppData.Rate. Each one ignores input while the other entry has
 * focus or while IsInput is set, so the property updates they trigger do not re-enter. Sum
 * recomputes fee, discount, total and MaxAmount after each change, and Next validates, confirms
 * and stores AppData.Order before the recipient page.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class RatePageViewModel : ViewModelBase
    {
        private string _rate;
        public string Rate
        {
            get { return _rate; }
            set { SetProperty(ref _rate, value); }
        }


        /// <summary>
        /// Starts true. OnNavigatedTo sets it false when a member discount or a server promo is
        /// found.
        /// </summary>
        private bool _isPromo = true;
        public bool IsPromo
        {
            get { return _isPromo; }
            set { SetProperty(ref _isPromo, value); }
        }

        /// <summary>
        /// Becomes false only for a member discount, which also fills Promo with the member's code.
        /// </summary>
        private bool _canPromoEdit = true;
        public bool CanPromoEdit
        {
            get { return _canPromoEdit; }
            set { SetProperty(ref _canPromoEdit, value); }
        }

        /// <summary>
        /// Holds the fee after the discount as left by Sum. Next adds discount back when it builds
        /// the order.
        /// </summary>
        private int _serviceCharge;
        public int ServiceCharge
        {
            get { return _serviceCharge; }
            set { SetProperty(ref _serviceCharge, value); }
        }

        private int _totalAmount;
        public int TotalAmount
        {
            get { return _totalAmount; }
            set { SetProperty(ref _totalAmount, value); }
        }

        /// <summary>
        /// A double because the conversion can produce fractions. The USD path rounds down to two
        /// decimals.
        /// </summary>
        private double _transferAmount;
        public double TransferAmount
        {
            get { return _transferAmount; }
            set { SetProperty(ref _transferAmount, value); }
        }
        private string _recipientName;
        public string RecipientName
        {
            get { return _recipientName; }
            set { SetProperty(ref _recipientName, value); }
        }
        private string _bankAccount;
        public string BankAccount
        {
            get { return _bankAccount; }
            set { SetProperty(ref _bankAccount, value); }
        }
        private string _bankNameItem;
        public string BankNameItem
        {
            get { return _bankNameItem; }
            set { SetProperty(ref _bankNameItem, value); }
        }

        /// <summary>
        /// Clamped to AppData.MaxAmountByOrder by both text handlers.
        /// </summary>
        private int _Amount;
        public int Amount
        {
            get { return _Amount; }
            set { SetProperty(ref _Amount, value); }
        }

        private int _maxAmount;
        public int MaxAmount
        {
            get { return _maxAmount; }
            set { SetProperty(ref _maxAmount, value); }
        }


        private string _promo;
        public string Promo
        {
            get { return _promo; }
            set { SetProperty(ref _promo, value); }
        }

        /// <summary>
        /// Next requires a non-zero Point to be no more than AppData.Point and exactly equal to
        /// ServiceCharge.
        /// </summary>
        private int _point;
        public int Point
        {
            get { return _point; }
            set
            {
                SetProperty(ref _point, value);
            }
        }
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }



        /// <summary>
        /// Both text handlers read IsFocused on these entries, so the view must assign both before
        /// either command runs.
        /// </summary>
        public Entry entry1 { get; set; }
        public Entry entry2 { get; set; }


        /// <summary>
        /// The discount before capping. Sum copies it into discount and lowers it to the fee when
        /// the fee is smaller.
        /// </summary>
        private int promo_price { get; set; }

        private int discount { get; set; }
        /// <summary>
        /// While true, both text handlers ignore input. OnNavigatedTo resets it to false.
        /// </summary>
        private bool IsCreate { get; set; }

        /// <summary>
        /// Re-entry guard. Setting Amount or TransferAmount updates the bound entries, whose change
        /// events call the other handler, and this flag makes those calls return at once.
        /// </summary>
        private bool IsInput { get; set; }
        /// <summary>
        /// Copy of the per-order limit taken in OnNavigatedTo after the MemberStatus adjustment.
        /// Sum uses it for MaxAmount.
        /// </summary>
        private int maxAmountByOrder { get; set; }


        public DelegateCommand<string> TextChangedCommand { get; }
        public DelegateCommand<string> Text2ChangedCommand { get; }
        public DelegateCommand<string> PointChangedCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand BackCommand { get; }


        private string currency = "IDR";

        public RatePageViewModel(INavigationService navigationService,
                                 IPageDialogService dialogService): base(navigationService, dialogService)
        {
            Title = "Kembali";

            NextCommand = new DelegateCommand(Next);

            TextChangedCommand = new DelegateCommand<string>(TextChanged);
            Text2ChangedCommand = new DelegateCommand<string>(TextChanged2);
            PointChangedCommand = new DelegateCommand<string>(PointChanged);

            LogoutCommand = new DelegateCommand(Logout);

            BackCommand = new DelegateCommand(Back);

        }

        private async void Back()
        {
            await NavigationService.NavigateAsync("IDRMainPage");
        }

        /// <summary>
        /// Converts the typed amount into TransferAmount. Example: with a non-USD rate of 15000,
        /// input "100" gives 1500000. With USD at a rate of 30, 100/30*100 = 333.33, which floors
        /// to 333 and gives 3.33. Input above the limit is clamped to it, and unparsable input such
        /// as "" sets both values to 0.
        /// </summary>
        private void TextChanged(string p)
        {
            if (entry2.IsFocused || IsCreate || IsInput)
            {
                return;
            }
            IsInput = true;
            if (int.TryParse(p, out int value1))
            {
                if (value1 > AppData.MaxAmountByOrder)
                {
                    value1 = AppData.MaxAmountByOrder;
                    Amount = AppData.MaxAmountByOrder;
                }

                if (AppData.Currency == "USD")
                {
                    TransferAmount = Math.Floor(value1 / AppData.Rate * 100) / 100;
                }
                else
                {
                    TransferAmount = AppData.Rate * value1;
                }
            }
            else
            {
                TransferAmount = 0;
                Amount = 0;
            }
            Sum();
            IsInput = false;
        }

        /// <summary>
        /// The reverse conversion. A trailing "." is ignored so the user can keep typing decimals.
        /// Amount is rounded up, for example USD rate 30 with 3.33 gives 99.9, which becomes 100.
        /// If the result exceeds the limit, both values are recomputed from the limit.
        /// </summary>
        private void TextChanged2(string p)
        {
            if (entry1.IsFocused || IsCreate || IsInput || p.EndsWith("."))
            {
                return;
            }

            IsInput = true;

            if (double.TryParse(p, out double value1))
            {
                if (AppData.Currency == "USD")
                {
                    Amount = (int)Math.Ceiling(AppData.Rate * value1);
                }
                else
                {
                    Amount = (int)Math.Ceiling(value1 / AppData.Rate);
                }

                if (Amount > AppData.MaxAmountByOrder)
                {
                    value1 = AppData.MaxAmountByOrder;
                    Amount = AppData.MaxAmountByOrder;
                    if (AppData.Currency == "USD")
                    {
                        TransferAmount = Math.Floor(value1 / AppData.Rate * 100) / 100;
                    }
                    else
                    {
                        TransferAmount = AppData.Rate * value1;
                    }
                }
            }
            else
            {
                Amount = 0;
            }
            Sum();
            IsInput = false;
        }

        private void Sum()
        {
            // Recomputed from scratch on each call, so repeated calls never subtract the discount
            // twice.
            ServiceCharge = ServiceChargeModel.GetPrice(AppData.PaymentType, AppData.Currency, Amount);

            // Limits the discount to the fee so the fee never goes negative. The limited value is
            // kept in discount, which also becomes the order's Discount.
            discount = promo_price;
            if(ServiceCharge < discount)
            {
                discount = _serviceCharge;
            }

            ServiceCharge -= discount;
            // Example: fee 60 and promo_price 20 give discount 20 and ServiceCharge 40. Amount
            // 1000 then gives TotalAmount 1040, and with maxAmountByOrder 5000 MaxAmount is 4960.
            TotalAmount = ServiceCharge + Amount;

            MaxAmount = maxAmountByOrder - ServiceCharge;
        }

        /// <summary>
        /// Only empty input is handled here, by resetting Point to 0. Other values reach Point
        /// through its binding.
        /// </summary>
        private void PointChanged(string p)
        {
            if (string.IsNullOrEmpty(p))
            {
                Point = 0;
            }
        }

        private async void Next()
        {
            try
            {
                // Amounts below 50 are rejected before any point or server check.
                if (Amount < 50)
                {
                    await DisplayAlertAsync("2", "143");
                    return;
                }

                // Points are checked only when used. They may not exceed the balance in
                // AppData.Point and must match the discounted ServiceCharge exactly.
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

                string message = string.Format("Total pembayaran {0} NT, anda yakin?", Amount);
                // With two button labels, DisplayAlertAsync returns true only for the accept
                // button, and false ends the flow here.
                if (!await DisplayAlertAsync("1", message, "128", "129")) return;

                // The loading dialog is disposed when the using block ends, including when an
                // exception leaves it.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var service = new DataService();
                    // The order is built only when the status call returns code "0000". Any other
                    // code shows the server message, and a null result shows a fixed error.
                    var result = await service.CheckStatusAsync(AppData.MemberID, AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {

                            // The order stores the fee before the discount (ServiceCharge +
                            // discount), with the discount kept separately. The Guid gives each
                            // submitted order its own token.
                            AppData.Order = new Order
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
                                PaymentType = 2,
                                Country_id = AppData.Language,
                                Point = Point,
                                MemberDiscountID = AppData.MemberDiscountID,
                                Discount = discount,
                                Token = Guid.NewGuid().ToString()
                            };

                            // On iOS versions other than major version 12, the leading slash makes
                            // Prism navigate absolutely and replace the stack. iOS 12 and other
                            // platforms push the page instead.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                {
                                    await NavigationService.NavigateAsync("IDRRecipientPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("/IDRRecipientPage");
                                }
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("IDRRecipientPage");
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Gagal", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Gagal", "System Error 1001");
                    }
                }

                }
            catch (Exception ex)
            {
                // Exceptions from any step, including the server call, are reported through
                // ErrorNotice with their message.
                await ErrorNotice.Notice(DialogService, "Gagal", ex.Message, NavigationService);
            }

        }

        /// <summary>
        /// After confirmation it clears the order, token and login status before leaving. The
        /// navigation is absolute on every platform except iOS major version 12.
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
                        await NavigationService.NavigateAsync("IDRLoginPage");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/IDRLoginPage");
                    }
                }
                else
                {
                    await NavigationService.NavigateAsync("/IDRLoginPage");
                }
            }
        }

        /// <summary>
        /// Runs on each arrival at the page and reloads everything. Casting a missing or
        /// non-numeric Rate, ServiceCharge or MaxAmountByOrder throws, and the catch below reports
        /// it.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            using (UserDialogs.Instance.Loading("Loading...."))
            {
                var service = new Data3Service();
                try
                {
                    IsCreate = false;
                    IsInput = false;
                    var result = await service.LoadInfo2Async(AppData.MemberID, AppData.Currency);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var info = result.data as JObject;

                            AppData.Rate = (double)info["Rate"];
                            AppData.ServiceCharge = (int)info["ServiceCharge"];
                            AppData.MaxAmountByOrder = (int)info["MaxAmountByOrder"];
                            
                            AppData.PaymentType = 2;
                            // A MemberStatus of -1 sets the limit to 0. The text handlers then
                            // clamp any amount to 0, and Next rejects it as below 50.
                            if(AppData.MemberStatus == -1)
                            {
                                AppData.MaxAmountByOrder = 0;
                            }
                            maxAmountByOrder = AppData.MaxAmountByOrder;

                            var messages = info["Messages"] as JArray;
                            if (messages != null)
                            {
                                foreach (var item in messages)
                                {
                                    var title = item["Title"]?.ToString();
                                    var content = item["Content"]?.ToString();
                                    // Each server message is awaited, so they are shown one after
                                    // another.
                                    await DisplayAlertAsync(title, content);
                                }
                            }

                           
                            // A member discount takes precedence over a server promo. Both its ID
                            // and price must be non-null for it to apply.
                            if(AppData.MemberDiscountID != null &&
                                AppData.MemberDiscountPrice != null)
                            {
                                promo_price = (int)AppData.MemberDiscountPrice;
                                IsPromo = false;
                                CanPromoEdit = false;
                                Promo = AppData.MemberDiscountCode;
                            }
                            else
                            {
                                JObject promo = info["Promo"] as JObject;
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
                            
                           

                            // TransferAmount starts equal to AppData.Rate whatever Amount is,
                            // until a text handler replaces it.
                            TransferAmount = AppData.Rate;
                            TotalAmount = Amount + ServiceCharge;

                            Sum();
                            // Shows the limit after the MemberStatus adjustment, so a blocked
                            // member sees 0.
                            Rate = $"*NTD(tidak boleh lebih dari{AppData.MaxAmountByOrder})";
                            
                            IsCreate = false;
                            IsInput = false;
                        }
                        else
                        {
                            await DisplayAlertAsync("Gagal", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Gagal", "System Error");
                    }
                }
                catch(Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Gagal", ex.Message, NavigationService);
                }
                
            }
        }
    }
}
