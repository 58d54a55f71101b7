/*
 * Shows the confirmation screen for the order held in AppData.Order and submits it. The
 * constructor calls LoadData, which asks Data3Service for the current rate and discount,
 * recomputes the order's total and transfer amount, and writes the results back into the order and
 * AppData.Rate. It also copies them into the bindable properties the page shows. Ok then sends
 * AppData.Order to CreateOrderAsync, stores the values from the reply on it and navigates to the
 * market page, while Cancel drops the order and returns to the main page. The SendOrder flag keeps
 * Ok from submitting twice.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class OrderPageViewModel : ViewModelBase
    {
        public OrderPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // Sets the current thread's culture to en-US, so numbers turned into text here, such
            // as Kurs from AppData.Rate.ToString(), use a period as decimal separator whatever the
            // device setting is.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            this.Title = Language.GetString("144");
            this.OkCommand = new DelegateCommand(this.Ok);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            this.BackCommand = new DelegateCommand(this.OnBack);

            // LoadData is async void, so the constructor returns before the server reply arrives.
            // The properties fill in later and raise change notifications as each is set, and
            // LoadData's errors are caught inside it.
            this.LoadData();
        }

        /// <summary>
        /// LoadData sets this from AppData.Order and edits the order through it before copying
        /// values to the bindable properties.
        /// </summary>
        private Order order { get; set; }

        private string paymentMode;
        public string PaymentMode
        {
            get { return paymentMode; }
            set { SetProperty(ref paymentMode, value); }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        private int totalAmount;
        public int TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        private string kurs;
        public string Kurs
        {
            get { return kurs; }
            set { SetProperty(ref kurs, value); }
        }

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

        private string bankName;
        public string BankName
        {
            get { return bankName; }
            set { SetProperty(ref bankName, value); }
        }

        /// <summary>
        /// Holds the charge with the discount already taken off, not the order's raw ServiceCharge;
        /// see LoadData.
        /// </summary>
        private int serviceCharge;
        public int ServiceCharge
        {
            get { return serviceCharge; }
            set { SetProperty(ref serviceCharge, value); }
        }

        private int discount;
        public int Discount
        {
            get { return discount; }
            set { SetProperty(ref discount, value); }
        }

        private int rate;
        public int Rate
        {
            get { return rate; }
            set { SetProperty(ref rate, value); }
        }

        private int amount;
        public int Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }

        private string address;
        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        /// <summary>
        /// Turned on by LoadData only when AppData.CountryId is the VND country, together with
        /// Currency, PaymentType and RecipientId.
        /// </summary>
        private bool isVisible1;
        public bool IsVisible1
        {
            get { return isVisible1; }
            set { SetProperty(ref isVisible1, value); }
        }

        /// <summary>
        /// True only when the order has a PaymentMode greater than zero, in which case PaymentMode
        /// and Password are filled as well.
        /// </summary>
        private bool isVisible2;
        public bool IsVisible2
        {
            get { return isVisible2; }
            set { SetProperty(ref isVisible2, value); }
        }

        /// <summary>
        /// Starts true, and LoadData clears it when AppData.PaymentType is 4, 5 or 6.
        /// </summary>
        private bool isVisible3 = true;
        public bool IsVisible3
        {
            get { return isVisible3; }
            set { SetProperty(ref isVisible3, value); }
        }

        private string currency;
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        private string recipientId;
        public string RecipientId
        {
            get { return recipientId; }
            set { SetProperty(ref recipientId, value); }
        }

        private string paymentType;
        public string PaymentType
        {
            get { return paymentType; }
            set { SetProperty(ref paymentType, value); }
        }

        private string adress;
        public string Adress
        {
            get { return adress; }
            set { SetProperty(ref adress, value); }
        }

        private string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        private string reson;
        public string Reson
        {
            get { return reson; }
            set { SetProperty(ref reson, value); }
        }

        /// <summary>
        /// Guards against a second submit. It is set before the server call and cleared when the
        /// user declines the confirmation or the server answers with an error code. After success,
        /// a null reply or an exception it
        /// stays true, so every later tap only shows the re-login alert.
        /// </summary>
        public bool SendOrder;

        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public DelegateCommand BackCommand { get; }

        /// <summary>
        /// Pushes the recipient page onto the current stack with a relative path rather than
        /// popping back to it.
        /// </summary>
        private async void OnBack()
        {
            await this.NavigationService.NavigateAsync("VNDRecipientPage");
        }

        private async void Ok()
        {
            if (this.SendOrder)
            {
                await DialogService.DisplayAlertAsync(Language.Warning, "Do vượt quá thời gian làm đơn, bạn vui lòng thoát khỏi ứng dụng và đăng nhập lại. Chân thành cám ơn", Language.Ok);
                return;
            }

            // Set before the confirmation dialog, so a second tap while the dialog or the request
            // is still open hits the guard above.
            this.SendOrder = true;
            try
            {
                Data3Service service = new Data3Service();
                // True when the user accepts the confirmation. Declining clears SendOrder in the
                // else branch, so the user can tap again.
                if (await this.DisplayAlertAsync("1", "145", "128", "129"))
                {
                    // The loading dialog is disposed at the end of the using block, also on the
                    // return and exception paths.
                    using (UserDialogs.Instance.Loading("Giao dịch đang được thực hiện, vui lòng không thoát ứng dụng"))
                    {
                        // Submits AppData.Order as LoadData left it, including the Rate it wrote
                        // there.
                        var res = await service.CreateOrderAsync(AppData.Order);
                        if (res != null)
                        {
                            if (res.code == "0000")
                            {
                                // The reply data is a semicolon-separated string. Fields 0 and 1
                                // are always read, and fields 3 to 5 only when there are more than
                                // three fields. For example "A;B;C;D;E;F" gives PinCode A, OrderNo
                                // B, ATMBankCode D, ATMBankAccount E and both expiry dates F,
                                // while "A;B" leaves the three ATM values empty.
                                string pincode = res.data.ToString();
                                string orderNo = pincode.Split(';')[0];
                                string pinNum = pincode.Split(';')[1];
                                string atmcode = "";
                                string atmAccount = "";
                                string atmexpiredate = "";
                                if (pincode.Split(';').Count() > 3)
                                {
                                    atmcode = pincode.Split(';')[3];
                                    atmAccount = pincode.Split(';')[4];
                                    atmexpiredate = pincode.Split(';')[5];
                                }
                                AppData.Order.PinCode = orderNo;
                                AppData.Order.OrderNo = pinNum;
                                // A fixed bank name is stored for every accepted order, whatever
                                // the reply holds.
                                AppData.Order.ATMBankName = "台新銀行";
                                AppData.Order.ATMBankCode = atmcode;
                                AppData.Order.ATMBankAccount = atmAccount;
                                AppData.Order.ATMExpireDate = atmexpiredate;
                                AppData.Order.ExpireDate = atmexpiredate;
                                // Clears the member discount selection once the order is accepted,
                                // so later orders start without it.
                                AppData.MemberDiscountID = null;
                                AppData.MemberDiscountPrice = null;
                                AppData.MemberDiscountCode = null;
                                await this.DisplayAlertAsync("1", "Xin hãy đảm bảo đây là số điện thoại bạn hiện đang sử dụng " + AppData.Phone + ". Nếu có vấn đề gì, Alreren sẽ liên hệ bạn thông qua số điện thoại này. Cám ơn");
                                // Navigation depends on the platform. iOS 12 pushes the market
                                // page onto the current stack, other iOS versions reset the stack
                                // to it with an absolute path, and other platforms reset to it
                                // wrapped in a NavigationPage.
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        await this.NavigationService.NavigateAsync("VNDMarketPage");
                                    }
                                    else
                                    {
                                        await this.NavigationService.NavigateAsync("/VNDMarketPage");
                                    }
                                }
                                else
                                {
                                    await this.NavigationService.NavigateAsync("/NavigationPage/VNDMarketPage");
                                }
                            }
                            else
                            {
                                // Code 9100 shows the re-login alert, but unlike a null reply it
                                // clears SendOrder first, so another tap submits again.
                                if (res.code == "9100")
                                {
                                    this.SendOrder = false;
                                    await DialogService.DisplayAlertAsync(Language.Warning, "Do vượt quá thời gian làm đơn, bạn vui lòng thoát khỏi ứng dụng và đăng nhập lại. Chân thành cám ơn", Language.Ok);
                                    return;
                                }

                                // Any other error code clears the guard and shows the server's own
                                // message.
                                this.SendOrder = false;
                                await this.DisplayAlertAsync("1", res.message);
                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync(Language.Warning, "Do vượt quá thời gian làm đơn, bạn vui lòng thoát khỏi ứng dụng và đăng nhập lại. Chân thành cám ơn", Language.Ok);
                        }
                    }
                }
                else
                {
                    this.SendOrder = false;
                }
            } catch (Exception ex)
            {
                // By the time this runs, the loading dialog has already been disposed by its using
                // block. ErrorNotice also receives the navigation service.
                await ErrorNotice.Notice(this.DialogService, "Thất bại", ex.Message, this.NavigationService);
            }
        }

        /// <summary>
        /// After confirmation, drops the order so later pages start without it, then returns to the
        /// main page. iOS 12 pushes that page, other iOS versions reset the stack to it, and other
        /// platforms pop back to the root page.
        /// </summary>
        private async void Cancel()
        {
            if (await this.DisplayAlertAsync("1", "34", "128", "129"))
            {
                AppData.Order = null;
                if (Device.RuntimePlatform == "iOS")
                {
                    if (DeviceInfo.Version.Major == 12)
                    {
                        await this.NavigationService.NavigateAsync("VNDMainPage");
                    }
                    else
                    {
                        await this.NavigationService.NavigateAsync("/VNDMainPage");
                    }
                }
                else
                {
                    await this.NavigationService.GoBackToRootAsync();
                }
            }
        }

        /// <summary>
        /// Needs AppData.Order to be set, since reading Promo from a null order throws and the
        /// catch then shows the failure. Without a 0000 reply, the local AppData.Rate and the
        /// order's discount stay as they are.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                using (UserDialogs.Instance.Loading("計算中...."))
                {
                    this.order = AppData.Order;
                    Data3Service service = new Data3Service();
                    // Asks the server for the rate and discount that match the member, the order's
                    // promo and the chosen currency.
                    var res = await service.LoadCheckAsync(AppData.MemberID, this.order.Promo, AppData.Currency);
                    var rate = AppData.Rate;
                    string bankName = this.order.BankName;
                    if (res != null && res.code == "0000")
                    {
                        var json = res.data as JObject;
                        rate = (double)json["Rate"];
                        // A discount already on the order is never replaced. Otherwise the server
                        // discount is used only when the reply has one and the order's Point is 0;
                        // in every other case Point becomes the discount. For example Point 0 with
                        // server discount 30 gives 30, Point 40 gives 40, and Point 0 with no
                        // server discount gives 0.
                        if (order.Discount == 0)
                        {
                            if (json["discount"] != null && this.order.Point == 0)
                            {
                                order.Discount = (int)json["discount"];
                            }
                            else
                            {
                                order.Discount = order.Point;
                            }
                        }
                    }

                    // PaymentMode is nullable, and a null, zero or negative mode hides the payment
                    // section.
                    if (this.order.PaymentMode != null)
                    {
                        if (this.order.PaymentMode.Value > 0)
                        {
                            this.PaymentMode = this.order.PaymentModeString;
                            this.Password = this.order.Password;
                            this.IsVisible2 = true;
                            // Modes above 3 show a fixed bank name instead of the order's
                            // BankName, while the order itself keeps its BankName.
                            if (this.order.PaymentMode.Value > 3)
                            {
                                bankName = "Landbank";
                            }
                        }
                        else
                        {
                            this.IsVisible2 = false;
                        }
                    }
                    else
                    {
                        this.IsVisible2 = false;
                    }
                    
                    // The total takes no rate: charge plus amount minus discount. For example
                    // charge 200, amount 5000 and discount 50 give 5150.
                    order.TotalAmount = order.ServiceCharge + order.Amount - order.Discount;
                    // This is true for any difference at all. When the rate differs,
                    // TransferAmount is recomputed from the new rate. The order discount is kept.
                    if (Math.Abs(AppData.Rate - rate) > 0)
                    {
                        AppData.Rate = rate;
                        // For example, AppData.Rate 750, server rate 760 and Amount 1000 set
                        // AppData.Rate to 760 and TransferAmount to 760000. With equal rates, the
                        // stored TransferAmount is kept.
                        order.TransferAmount = AppData.Rate * order.Amount;
                    }
                    this.TotalAmount = order.TotalAmount;
                    this.TransferAmount = order.TransferAmount;
                    this.RecipientName = order.RecipientName;
                    this.BankName = bankName;
                    this.BankAccount = order.BankAccount;
                    this.Kurs = AppData.Rate.ToString();
                    // The shown charge has the discount taken off, so the numbers above show 150
                    // here, while Discount shows 50 and TotalAmount 5150.
                    this.ServiceCharge = order.ServiceCharge - order.Discount;
                    this.Discount = order.Discount;
                    this.Amount = order.Amount;
                    this.Address = order.Address;
                    this.Phone = order.RecipientPhone;
                    this.Reson = order.Reson;
                    // AppData.PaymentType comes from the payment type pages' OnSend.
                    if (AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6)
                    {
                        this.IsVisible3 = false;
                    }
                    // Writes the rate back so that Ok submits the order with the same rate this
                    // page showed.
                    AppData.Order.Rate = AppData.Rate;
                    this.IsVisible1 = false;
                    // The extra recipient fields are filled only for the VND country.
                    if (AppData.CountryId == (int)Models.Language.Types.VND)
                    {
                        this.IsVisible1 = true;
                        this.Currency = AppData.Order.Currency;
                        this.PaymentType = AppData.Order.PaymentTypeString;
                        this.RecipientId = AppData.Order.RecipientID;
                    }
                }
            } catch (Exception ex)
            {
                await ErrorNotice.Notice(this.DialogService, "Thất bại", ex.Message, this.NavigationService);
            }
        }
    }
}
