/*
 * Lets the user enter a transfer amount in either of two linked fields and turns it into an order.
 * Each field's change command recomputes the other value from AppData.Rate, caps it at
 * AppData.MaxAmountByOrder and calls Sum to refresh the service charge and total. The IsInput and
 * IsCreate flags make those handlers ignore changes made while another update, the constructor or
 * a submission is running. When the page becomes active, rate, charge and limit are loaded from
 * the server. Next validates the amount and points, checks login status, confirms with the user,
 * stores a new Order in AppData.Order and navigates to a recipient page chosen by
 * AppData.Language.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class RatePageViewModel : ChildViewModelBase
    {
        /// <summary>
        /// Starts true; the info load sets it false when the response carries a promo object and
        /// true when it does not.
        /// </summary>
        private bool isPromo = true;

        public bool IsPromo
        {
            get => isPromo;
            set => this.SetProperty(ref isPromo, value, "IsPromo");
        }

        /// <summary>
        /// Each Text property is filled once from Language.GetString when the view model is built,
        /// and changes after that only if its setter is called.
        /// </summary>
        private string text58 = Language.GetString("58");
        public string Text58
        {
            get => text58;
            set => this.SetProperty(ref text58, value, nameof(Text58));
        }

        private string text59 = Language.GetString("59");
        public string Text59
        {
            get => text59;
            set => this.SetProperty(ref text59, value, nameof(Text59));
        }

        private string text60 = Language.GetString("60");
        public string Text60
        {
            get => text60;
            set => this.SetProperty(ref text60, value, nameof(Text60));
        }

        private string text61 = Language.GetString("61");
        public string Text61
        {
            get => text61;
            set => this.SetProperty(ref text61, value, nameof(Text61));
        }

        private string text62 = Language.GetString("62");
        public string Text62
        {
            get => text62;
            set => this.SetProperty(ref text62, value, nameof(Text62));
        }

        private string text63 = Language.GetString("63");
        public string Text63
        {
            get => text63;
            set => this.SetProperty(ref text63, value, nameof(Text63));
        }

        private string text64 = Language.GetString("64");
        public string Text64
        {
            get => text64;
            set => this.SetProperty(ref text64, value, nameof(Text64));
        }


        private string text142 = Language.GetString("142");
        public string Text142
        {
            get => text142;
            set => this.SetProperty(ref text142, value, nameof(Text142));
        }




        /// <summary>
        /// Replaced in the constructor by AppData.Currency.
        /// </summary>
        private string currency = "RP";
        public string Currency
        {
            get => currency;
            set => this.SetProperty(ref currency, value, nameof(Currency));
        }

        private int serviceCharge;
        public int ServiceCharge
        {
            get => serviceCharge;
            set => this.SetProperty(ref serviceCharge, value, nameof(ServiceCharge));
        }


        private int totalAmount;
        public int TotalAmount
        {
            get => totalAmount;
            set => this.SetProperty(ref totalAmount, value, nameof(TotalAmount));
        }

        private double transferAmount;
        public double TransferAmount
        {
            get => transferAmount;
            set => this.SetProperty(ref transferAmount, value, nameof(TransferAmount));
        }


        private string recipientName;
        public string RecipientName
        {
            get => recipientName;
            set => this.SetProperty(ref recipientName, value, nameof(RecipientName));
        }

        private string bankAccount;
        public string BankAccount
        {
            get => bankAccount;
            set => this.SetProperty(ref bankAccount, value, nameof(BankAccount));
        }

        private string bankNameItem;
        public string BankNameItem
        {
            get => bankNameItem;
            set => this.SetProperty(ref bankNameItem, value, nameof(BankNameItem));
        }

        private int amount;
        public int Amount
        {
            get => amount;
            set => this.SetProperty(ref amount, value, nameof(Amount));
        }

        private string promo;
        public string Promo
        {
            get => promo;
            set => this.SetProperty(ref promo, value, nameof(Promo));
        }

        /// <summary>
        /// Discount taken off the service charge; set by the info load, 0 when there is no promo,
        /// and subtracted in both Sum and HandleIsActiveTrue.
        /// </summary>
        private int promo_price { get; set; }
        /// <summary>
        /// In Next, a positive Point must not exceed AppData.Point and must equal ServiceCharge, or
        /// the order is refused.
        /// </summary>
        private int point;
        public int Point
        {
            get=>point;
            set => this.SetProperty(ref point, value, nameof(Point)); 
        }

        private string text1;
        public string Text1
        {
            get => text1;
            set => this.SetProperty(ref text1, value, nameof(Text1));
        }


        /// <summary>
        /// Both text handlers read these without a null check, so they must be assigned before
        /// either change command fires; the other entry's focus decides which handler acts.
        /// </summary>
        public Entry entry1 { get; set; }
        public Entry entry2 { get; set; }
        /// <summary>
        /// True while Next is submitting; together with IsInput it makes both text handlers return
        /// without doing anything.
        /// </summary>
        private bool IsCreate { get; set; } 
        private bool IsInput { get; set; }
        public DelegateCommand<string> TextChangedCommand { get; }
        public DelegateCommand<string> Text2ChangedCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand LogoutCommand { get; }


        public RatePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // Set so that change commands fired by the starting assignments below return at once;
            // cleared at the end of the constructor.
            IsInput = true;
            NextCommand = new DelegateCommand(Next);
            TextChangedCommand = new DelegateCommand<string>(TextChanged);
            Text2ChangedCommand = new DelegateCommand<string>(TextChanged2);
            LogoutCommand = new DelegateCommand(Logout);
            // Both handlers are removed again in Destroy.
            IsActiveChanged += HandleIsActiveTrue;
            IsActiveChanged += HandleIsActiveFalse;
            // The starting pair uses AppData.Currency as it stands before the lines below
            // overwrite it. Example: USD at Rate 30.7 gives Amount 30 and TransferAmount 1; THB at
            // Rate 0.5 gives Amount 100 and TransferAmount 50; any other currency at Rate 500
            // gives Amount 1 and TransferAmount 500.
            if (AppData.Currency == "USD")
            {
                Amount = (int)AppData.Rate;
                TransferAmount = 1;
            }
            else if (AppData.Currency == "THB")
            {
                Amount = 100;
                TransferAmount = AppData.Rate*100;
                TotalAmount = Amount + ServiceCharge;
            }
            else
            {
                Amount = 1;
                TransferAmount = AppData.Rate;
            }

            if (AppData.Language == (int)Models.Language.Types.VND)
            {
                Currency = AppData.Currency;
            }

            // Language value 4 selects THB and every other language selects IDR, replacing the
            // currency that the starting amounts above were computed with.
            if (AppData.Language == 4)
            {
                AppData.Currency = "THB";
            }
            else
            {
                AppData.Currency = "IDR";
            }

            Currency = AppData.Currency;
            // Returns at once unless IsActive; because it is async void, a load that does start
            // can finish after the constructor has already cleared IsCreate and IsInput.
            HandleIsActiveTrue(null, null);
            IsCreate = false;
            IsInput = false;
        }

        /// <summary>
        /// Handles edits to the amount field: parses whole numbers, caps them at the order maximum,
        /// derives TransferAmount from the rate and then refreshes the charge and total through
        /// Sum.
        /// </summary>
        private void TextChanged(string p)
        {
            // Acts only when the transfer field is not focused and no other update or submission
            // is running.
            if (entry2.IsFocused || IsCreate || IsInput) return;
            // While this is true, a change command fired by the TransferAmount assignment below
            // returns at once instead of recomputing Amount.
            IsInput = true;
            int value;
            if (int.TryParse(p, out value))
            {
                // Example: with a maximum of 20000, typing 25000 sets both value and Amount to
                // 20000. Below the maximum, Amount is not assigned here.
                if (value > AppData.MaxAmountByOrder)
                {
                    value = AppData.MaxAmountByOrder;
                    Amount = AppData.MaxAmountByOrder;
                }

                // USD divides and rounds down to cents. Example: 100 / 30 = 3.333..., times 100 is
                // 333.33, floored to 333, divided by 100 gives 3.33. Other currencies multiply, so
                // Rate 500 and value 3 give 1500.
                if (AppData.Currency == "USD")
                {
                    TransferAmount = Math.Floor(value / AppData.Rate * 100) / 100;
                   
                }
                else
                {
                    TransferAmount = AppData.Rate  * value;
                }

   
            }
            else
            {
                // Unparsable or empty text zeroes both Amount and the transfer value.
                TransferAmount = 0;
                Amount = 0;
            }

            // Runs in both branches, so a zero amount also refreshes ServiceCharge and
            // TotalAmount.
            Sum();
            IsInput = false;
        }

        /// <summary>
        /// Handles edits to the transfer field: parses a decimal, derives Amount from the rate
        /// rounded up to a whole number, caps it at the maximum, then calls Sum.
        /// </summary>
        private void TextChanged2(string p)
        {
            // Text ending in "." (for example "12.") is not parsed until more digits follow it.
            if (entry1.IsFocused || IsCreate || IsInput || p.EndsWith(".", StringComparison.Ordinal))
            {
                return;
            }
            IsInput = true;
            double value;
            if (double.TryParse(p, out value))
            {
                // For USD, Rate 30 and value 3.5 give ceil(105) = 105. For other currencies, Rate
                // 500 and value 1200 give 2.4, rounded up to 3.
                if (AppData.Currency == "USD")
                {
                    Amount = (int)Math.Ceiling(AppData.Rate * value); 
                    
                }
                else
                {
                    Amount = (int)Math.Ceiling(value / AppData.Rate);
                }

                // When the derived amount is over the maximum, Amount is capped at the maximum
                // and the transfer value is recomputed from it.
                if (Amount > AppData.MaxAmountByOrder)
                {
                    value = AppData.MaxAmountByOrder;
                    Amount = AppData.MaxAmountByOrder;
                    if (AppData.Currency == "USD")
                    {
                        TransferAmount = Math.Floor( value / AppData.Rate*100)/100;
                      
                    }
                    else
                    {
                        TransferAmount = AppData.Rate  * value;
                    }
                }

            }
            else
            {
                // Only Amount is zeroed here; TransferAmount keeps whatever value it had.
                Amount = 0;
            }

            Sum();
            IsInput = false;
        }

        /// <summary>
        /// Recomputes the charge from the payment type, currency and amount, minus the promo
        /// discount. Example: a price of 60 with promo_price 10 gives ServiceCharge 50, and Amount
        /// 1000 gives TotalAmount 1050.
        /// </summary>
        private void Sum()
        {
            {
                ServiceCharge = ServiceChargeModel.GetPrice(AppData.PaymentType, AppData.Currency, Amount);
                ServiceCharge = ServiceCharge - promo_price;
                TotalAmount = ServiceCharge + Amount;
                // For that country, Text1 shows 30000 minus the charge; with ServiceCharge 50 the
                // number shown is 29950.
                if (AppData.CountryId == (int)Models.Language.Types.VND)
                {
                    Text1 = string.Format("{0}{1}", Language.GetString("54"), 30_000-ServiceCharge);
                }
            }
        }

        /// <summary>
        /// Submits the entered amount. Checks run in this order: minimum amount, then points, then
        /// server login status, then user confirmation. Only after all of them pass is
        /// AppData.Order built and the recipient page opened.
        /// </summary>
        async void Next()
        {
            try
            {
                // Any amount under 50, including 0 from unparsable input, stops here before any
                // network call.
                if (Amount < 50)
                {
                    await DisplayAlertAsync("2", "143");
                    return;
                }

                // Points are checked only when some are entered: they may not exceed the member's
                // balance and must match the charge exactly.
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

                // Disposing the loading dialog at the end of the using block hides it on every
                // return path and when an exception is thrown.
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {
                    // Cleared in the finally block, so the text handlers ignore changes for the
                    // whole submission, including the confirmation and navigation awaits.
                    IsCreate = true;
                    var dataService = new DataService();
                    int memberId = AppData.MemberID;
                    string loginToken = AppData.LoginToken;
                    // Code "0000" continues the order. Any other code shows result.message, and a
                    // null result shows a system error; neither builds an order.
                    Result result = await dataService.CheckStatusAsync(memberId, loginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // CountryId selects the wording of the confirmation text. If the user
                            // declines, Next ends without creating an order.
                            string text = $"Total amount is NT {Amount}, are you sure?";
                            if (AppData.CountryId == (int)Models.Language.Types.IDR)
                            {
                                text = $"Total pembayaran {Amount} NT, anda yakin?";
                            }
                            else if (AppData.CountryId == (int)Models.Language.Types.VND)
                            {
                                text = $"Tổng số tiền là {Amount} NT, bạn có chắc không?";
                            }
                            else if (AppData.CountryId == 4)
                            {
                                text = $"การชำระเงินรวมทั้งหมด {Amount}NT คุณแน่ใจหรือไม่";
                            }

                            if (!await DisplayAlertAsync("1", text, "128", "129"))
                            {
                                return;
                            }

                            // For country 4, TransferAmount is recomputed as Amount times Rate
                            // rounded down. Example: Amount 1000 at Rate 0.9345 gives 934.5,
                            // floored to 934.
                            if (AppData.CountryId == 4)
                            {
                                TransferAmount = Math.Floor(Amount * AppData.Rate);
                            }

                            // The recipient pages later fill the recipient fields of this shared
                            // order. PaymentType is fixed at 2, OrderNo is left empty and
                            // Country_id comes from AppData.Language.
                            AppData.Order = new Order
                            {
                                Amount =Amount,
                                Rate = AppData.Rate,
                                ServiceCharge = ServiceCharge,
                                Currency = AppData.Currency,
                                TransferAmount = TransferAmount,
                                OrderNo = "",
                                TotalAmount = TotalAmount,
                                login_token = AppData.LoginToken,
                                Promo = Promo,
                                PaymentType = 2,
                                Country_id = AppData.Language,
                                Point = Point
                            };
                            // The destination page is chosen by AppData.Language; any value other
                            // than the four handled here returns without navigating.
                            if (AppData.Language == (int)Models.Language.Types.IDR)
                            {
                                await NavigationService.NavigateAsync("RecipientPage");
                                return;
                            }

                            if (AppData.Language == (int)Models.Language.Types.VND)
                            {
                                await NavigationService.NavigateAsync("Recipient2Page");
                                return;
                            }

                            if (AppData.Language == (int)Models.Language.Types.PHP)
                            {
                                await NavigationService.NavigateAsync("Recipient3Page");
                                return;
                            }

                            if (AppData.Language == 4)
                            {
                                await NavigationService.NavigateAsync("Recipient4Page");
                            }

                            return;
                        }

                        await DialogService.DisplayAlertAsync("Gagal", result.message, "Ok");
                        return;
                    }
                    await DialogService.DisplayAlertAsync("Gagal", "System Error 1001", "Ok");
                }
            }
            catch (Exception exception)
            {
                await DialogService.DisplayAlertAsync("Gagal", exception.Message, "Ok");
            }
            finally
            {
                // Runs after the early returns and after the catch, so the text handlers resume
                // working after every submission attempt.
                IsCreate = false;    
            }
        }

        /// <summary>
        /// After confirmation, clears the shared order and login state, then navigates with an
        /// absolute path so the login page replaces the navigation stack.
        /// </summary>
        async void Logout()
        {
            if (await DisplayAlertAsync("1", "127", "128", "129"))
            {
                AppData.Order = null;
                AppData.LoginToken = "";
                AppData.LoginStatus = 0;
                await NavigationService.NavigateAsync("/LoginPage");
            }
        }
        
        private void HandleIsActiveFalse(object sender, EventArgs e)
        {
            if (IsActive)
            {
                
            }
        }

        /// <summary>
        /// Loads rate, service charge, order limit, messages and promo for the member whenever the
        /// page becomes active, then resets the charge and total from them.
        /// </summary>
        private async void HandleIsActiveTrue(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {
                      var dataService = new Data3Service();
                      var result = await dataService.LoadInfoAsync(AppData.MemberID);
                      if (result != null)
                      {
                          if (result.code == "0000")
                          {
                              var info = result.data as JObject;
                              // Each cast throws if its field is missing or not numeric; the catch
                              // below shows that message.
                              AppData.Rate = (double) info["Rate"];
                              AppData.ServiceCharge = (int) info["ServiceCharge"];
                              AppData.MaxAmountByOrder = (int) info["MaxAmountByOrder"];
                              // With a limit of 0, TextChanged caps any typed amount to 0, and
                              // Next then rejects it as under 50.
                              if (AppData.MemberStatus == -1)
                              {
                                  AppData.MaxAmountByOrder = 0;

                              }
                              var array = info["Messages"] as JArray;
                              if (array != null)
                              {
                                  // Each message is shown as its own alert, awaited in turn.
                                  foreach (var item in array)
                                  {
                                      var title = item["Title"]?.ToString();
                                      var content = item["Content"]?.ToString();
                                      await DisplayAlertAsync(title, content);
                                  }
                              }

                              var promo = info["Promo"] as JObject;
                              if (promo != null)
                              {
                                  // The cast throws if the promo object lacks a numeric
                                  // promo_price.
                                  promo_price = (int) promo["promo_price"];
                                  IsPromo = false;
                              }
                              else
                              {
                                  promo_price = 0;
                                  IsPromo = true;
                              }
                              // Example: an AppData.ServiceCharge of 60 and a promo_price of 10
                              // give 50, and Amount 1000 gives a TotalAmount of 1050. The next Sum
                              // call replaces this with the price-table value.
                              ServiceCharge = AppData.ServiceCharge - promo_price;
                              TotalAmount = Amount+ ServiceCharge;
                              Text1 = $"{Language.GetString("54")}{AppData.MaxAmountByOrder}";

                              // For THB, every load resets the amount to 100 and the transfer
                              // value to Rate times 100, discarding what was typed.
                              if (AppData.Currency == "THB")
                              {
                                  Amount = 100;
                                  TransferAmount = AppData.Rate * 100;
                                  TotalAmount = Amount + ServiceCharge;
                              }
                          }
                          else
                          {
                              await DialogService.DisplayAlertAsync("Gagal", result.message, "Ok");
                          }
                      }
                      else
                      {
                          await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
                      }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Only the first call sets the flag; later calls do nothing.
            if (HasInitialized)
                return;
            HasInitialized = true;
        }
        public override void Destroy()
        {
            // After this, changes to IsActive no longer trigger a load.
            IsActiveChanged -= HandleIsActiveTrue;
            IsActiveChanged -= HandleIsActiveFalse;
        }
   }
}
