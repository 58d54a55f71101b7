/*
 * Shows a review of the pending order held in AppData.Order and, once the user confirms, sends it
 * to the server. LoadData runs from the constructor: it asks Data3Service for the current rate and
 * discount, writes them back onto the shared order, and copies the figures into bindable
 * properties for the page. Ok sends AppData.Order through Data3Service.CreateOrderAsync, parses
 * the ';'-separated reply into the order's pin code, order number and transfer details, then moves
 * to IDRMarketPage. The SendOrder flag stops a second submit, and Cancel drops the pending order
 * and returns to the main page.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.ViewModels;
using System;
using System.Linq;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class OrderPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Refers to the same object as AppData.Order, so each change LoadData makes to it, such as
        /// Discount, TotalAmount and TransferAmount, is also on the order that Ok later sends.
        /// </summary>
        Order order { get; set; }

        private string paymentMode;
        public string PaymentMode
        {
            get { return paymentMode; }
            set { SetProperty(ref this.paymentMode, value); }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref this.password, value); }
        }

        private int totalAmount;
        public int TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref this.totalAmount, value); }
        }

        private double kurs;
        public double Kurs
        {
            get { return kurs; }
            set { SetProperty(ref this.kurs, value); }
        }

        private double transferAmount;
        public double TransferAmount
        {
            get { return transferAmount; }
            set { SetProperty(ref this.transferAmount, value); }
        }

        private string recipientName;
        public string RecipientName
        {
            get { return recipientName; }
            set { SetProperty(ref this.recipientName, value); }
        }

        private string bankAccount;
        public string BankAccount
        {
            get { return bankAccount; }
            set { SetProperty(ref this.bankAccount, value); }
        }

        private string bankName;
        public string BankName
        {
            get { return bankName; }
            set { SetProperty(ref this.bankName, value); }
        }

        private int serviceCharge;
        public int ServiceCharge
        {
            get { return serviceCharge; }
            set { SetProperty(ref this.serviceCharge, value); }
        }

        private int discount;
        public int Discount
        {
            get { return discount; }
            set { SetProperty(ref this.discount, value); }
        }

        private int rate;
        public int Rate
        {
            get { return rate; }
            set { SetProperty(ref this.rate, value); }
        }

        private int amount;
        public int Amount
        {
            get { return amount; }
            set { SetProperty(ref this.amount, value); }
        }

        private string address;
        public string Address
        {
            get { return address; }
            set { SetProperty(ref this.address, value); }
        }

        /// <summary>
        /// Each Text label is read from Language once, when the view model is built, so a language
        /// change made later does not reach this page.
        /// </summary>
        private string text36 = Language.GetString("36");
        public string Text36
        {
            get { return text36; }
            set { SetProperty(ref this.text36, value); }
        }

        private string text37 = Language.GetString("37");
        public string Text37
        {
            get { return text37; }
            set { SetProperty(ref this.text37, value); }
        }

        private string text38 = Language.GetString("38");
        public string Text38
        {
            get { return text38; }
            set { SetProperty(ref this.text38, value); }
        }

        private string text39 = Language.GetString("39");
        public string Text39
        {
            get { return text39; }
            set { SetProperty(ref this.text39, value); }
        }

        private string text40 = Language.GetString("40");
        public string Text40
        {
            get { return text40; }
            set { SetProperty(ref this.text40, value); }
        }

        private string text41 = Language.GetString("41");
        public string Text41
        {
            get { return text41; }
            set { SetProperty(ref this.text41, value); }
        }

        private string text42 = Language.GetString("42");
        public string Text42
        {
            get { return text42; }
            set { SetProperty(ref this.text42, value); }
        }

        private string text43 = Language.GetString("43");
        public string Text43
        {
            get { return text43; }
            set { SetProperty(ref this.text43, value); }
        }

        private string text44 = Language.GetString("44");
        public string Text44
        {
            get { return text44; }
            set { SetProperty(ref this.text44, value); }
        }

        private string text45 = Language.GetString("45");
        public string Text45
        {
            get { return text45; }
            set { SetProperty(ref this.text45, value); }
        }

        private string text46 = Language.GetString("46");
        public string Text46
        {
            get { return text46; }
            set { SetProperty(ref this.text46, value); }
        }


        /// <summary>
        /// Shown only when AppData.CountryId is VND, together with Currency, PaymentType and
        /// RecipientId.
        /// </summary>
        private bool isVisible1;
        public bool IsVisible1
        {
            get { return isVisible1; }
            set { SetProperty(ref this.isVisible1, value); }
        }

        /// <summary>
        /// Controls the payment-mode and password rows, which LoadData fills only when
        /// order.PaymentMode is above zero.
        /// </summary>
        private bool isVisible2;
        public bool IsVisible2
        {
            get { return isVisible2; }
            set { SetProperty(ref this.isVisible2, value); }
        }

        /// <summary>
        /// Starts as true and is turned off by LoadData for AppData.PaymentType values 4, 5 and 6.
        /// </summary>
        private bool isVisible3 = true;
        public bool IsVisible3
        {
            get { return isVisible3; }
            set { SetProperty(ref this.isVisible3, value); }
        }

        private string currency;
        public string Currency
        {
            get { return currency; }
            set { SetProperty(ref this.currency, value); }
        }

        private string recipientId;
        public string RecipientId
        {
            get { return recipientId; }
            set { SetProperty(ref this.recipientId, value); }
        }

        private string paymentType;
        public string PaymentType
        {
            get { return paymentType; }
            set { SetProperty(ref this.paymentType, value); }
        }

        private string adress;
        public string Adress
        {
            get { return adress; }
            set { SetProperty(ref this.adress, value); }
        }

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public DelegateCommand BackCommand { get; set; }

        /// <summary>
        /// Set before the order is sent, so a second tap shows the timeout warning instead of
        /// creating a duplicate order. It is cleared only when the server answers with a non-"0000"
        /// code or when the user cancels the confirmation. A null response or an exception leaves it
        /// set, and this instance then refuses all
        /// further submits.
        /// </summary>
        private bool SendOrder;

        /// <summary>
        /// LoadData is started here as an async void call, so the constructor returns before the
        /// figures arrive and AppData.Order must already be set when the page is created.
        /// </summary>
        public OrderPageViewModel(INavigationService navigationService
            , IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Kembali";
            OkCommand = new DelegateCommand(Ok);
            CancelCommand = new DelegateCommand(Cancel);
            BackCommand = new DelegateCommand(OnBack);

            LoadData();
        }

        /// <summary>
        /// Uses relative navigation back to the recipient page, so the order in AppData.Order is
        /// left in place for editing.
        /// </summary>
        async void OnBack()
        {
            await NavigationService.NavigateAsync("IDRRecipientPage");
        }

        async void Ok()
        {
            if (SendOrder)
            {
                await DialogService.DisplayAlertAsync(
                    Language.Warning,
                    "Karena sudah melebihi waktu buka transaksi. Silahkan keluar dari APP terlebih dahulu dan buka transaksi ulang. Terima kasih atas kerjasamanya",
                    Language.Ok
                    );
                return;
            }
            // Set before the confirmation dialog is awaited, so a tap that arrives while the
            // dialog is open goes to the warning branch above.
            SendOrder = true;
            try
            {
                var service = new Data3Service();
                // The ok/cancel dialog uses language keys "145", "128" and "129". If the user
                // cancels, nothing is sent and SendOrder is cleared.
                if (await DisplayAlertAsync("1", "145", "128", "129"))
                {
                    using (UserDialogs.Instance.Loading("Loading...."))
                    {

                        // The shared AppData.Order is sent, which is the same object LoadData
                        // updated with the server rate and discount.
                        var r = await service.CreateOrderAsync(AppData.Order);
                        if (r != null)
                        {
                            if (r.code == "0000")
                            {
                                // A reply string "P1;N1;x;B1;A1;E1" gives pin code P1 and order
                                // number N1; the third field is not read, and fields four to six
                                // fill the ATM code, account and expiry.
                                string[] res = r.data.ToString().Split(';');

                                string pincode = res[0];
                                string OrderNo = res[1];

                                string ATMBankCode = "";
                                string ATMBankAccount = "";
                                string expiry_date = "";
                                // A reply with three fields or fewer leaves the ATM code, account
                                // and expiry as empty strings.
                                if (res.Count() > 3)
                                {
                                    ATMBankCode = res[3];
                                    ATMBankAccount = res[4];
                                    expiry_date = res[5];
                                }

                                AppData.Order.PinCode = pincode;
                                AppData.Order.OrderNo = OrderNo;

                                // The ATM bank name is a fixed text, not a value taken from the
                                // reply.
                                AppData.Order.ATMBankName = "台新銀行";
                                AppData.Order.ATMBankCode = ATMBankCode;
                                AppData.Order.ATMBankAccount = ATMBankAccount;
                                AppData.Order.ATMExpireDate = expiry_date;
                                // The same expiry value is written to both ATMExpireDate and
                                // ExpireDate.
                                AppData.Order.ExpireDate = expiry_date;

                                AppData.Order.PinCode = pincode;
                                AppData.Order.OrderNo = OrderNo;

                                // Clears the member discount selection after a successful order,
                                // so it cannot be applied to the next one.
                                AppData.MemberDiscountID = null;
                                AppData.MemberDiscountPrice = null;
                                AppData.MemberDiscountCode = null;

                                // Tells the user which phone number is on file before leaving the
                                // page.
                                await DisplayAlertAsync("1", "No Hp anda " + AppData.Phone + ", bila ada pergantian no hp silahkan untuk ubah");
                                // On iOS major version 12 the navigation is relative; on other iOS
                                // versions the leading '/' makes Prism reset the navigation stack,
                                // so this page cannot be returned to with back.
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                        await NavigationService.NavigateAsync("IDRMarketPage");
                                    else
                                        await NavigationService.NavigateAsync("/IDRMarketPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("IDRMarketPage");
                                }
                            }
                            else
                            {
                                // A non-"0000" code counts as a refusal, so the flag is reset and
                                // the server message is shown, which lets the user try again.
                                SendOrder = false;
                                await DisplayAlertAsync("1", r.message);
                            }
                        }
                        else
                        {
                            // A null reply is reported with the same timeout text, and the flag
                            // stays set.
                            await DialogService.DisplayAlertAsync(
                                Language.Warning,
                                "Karena sudah melebihi waktu buka transaksi. Silahkan keluar dari APP terlebih dahulu dan buka transaksi ulang. Terima kasih atas kerjasamanya",
                                Language.Ok
                                );
                        }
                    }
                }
                else
                {
                    SendOrder = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an index error while parsing the reply, is passed to
                // ErrorNotice along with the navigation service.
                await ErrorNotice.Notice(DialogService, "Gagal", ex.Message, NavigationService);
            }

        }

        /// <summary>
        /// Asks for confirmation using language keys "34", "128" and "129" before discarding the
        /// order.
        /// </summary>
        async void Cancel()
        {
            if (await DisplayAlertAsync("1", "34", "128", "129"))
            {
                // Dropping the shared order here means every later page reading AppData.Order sees
                // null until a new order is built.
                AppData.Order = null;
                // iOS uses the same version 12 split as Ok, while the other platforms pop back to
                // the root page.
                if (Device.RuntimePlatform == "iOS")
                {
                    if (DeviceInfo.Version.Major == 12)
                        await NavigationService.NavigateAsync("IDRMainPage");
                    else
                        await NavigationService.NavigateAsync("/IDRMainPage");
                }
                else
                {
                    await NavigationService.GoBackToRootAsync();
                }
            }
        }


        /// <summary>
        /// Runs as async void under a loading dialog, and each exception, including a null
        /// AppData.Order, is reported through ErrorNotice.
        /// </summary>
        async void LoadData()
        {
            try
            {
                using (UserDialogs.Instance.Loading("計算中...."))
                {
                    order = AppData.Order;

                    var dataservice = new Data3Service();

                    // Checks the member's promo for the chosen currency, and the reply can change
                    // both the rate and the discount.
                    var r = await dataservice.LoadCheckAsync(AppData.MemberID, order.Promo, AppData.Currency);

                    // Falls back to the stored rate when the call fails or returns a code other
                    // than "0000".
                    double realrate = AppData.Rate;
                    if (r != null && r.code == "0000")
                    {
                        // A success reply must carry a "Rate" value, because the double cast
                        // throws when the key is absent.
                        JObject jo = r.data as JObject;
                        realrate = (double)jo["Rate"];
                        // A discount already on the order is kept. Otherwise the server discount
                        // is used only when no points are spent; for example Point = 30 gives
                        // Discount = 30 even if the server sends a discount.
                        if (order.Discount == 0)
                        {
                            if (jo["discount"] != null && order.Point == 0)
                                order.Discount = (int)jo["discount"];
                            else
                                order.Discount = order.Point;
                        }
                    }

                    string bankname = order.BankName;
                    // PaymentMode is nullable, so null and values of zero or less both hide the
                    // payment rows.
                    if (order.PaymentMode.HasValue)
                    {
                        if (order.PaymentMode.Value > 0)
                        {
                            PaymentMode = order.PaymentModeString;
                            Password = order.Password;
                            IsVisible2 = true;
                            // Payment modes 4 and above show a fixed bank name in place of the
                            // order's own bank name.
                            if (order.PaymentMode.Value >= 4) bankname = "Landbank";
                        }
                        else
                        {
                            IsVisible2 = false;
                        }
                    }
                    else
                    {
                        IsVisible2 = false;
                    }

                    // With ServiceCharge 50, Amount 1000 and Discount 20 the total is 50 + 1000 -
                    // 20 = 1030.
                    order.TotalAmount = order.ServiceCharge + order.Amount - order.Discount;

                    if (AppData.CountryId == (int)Models.Language.Types.IDR)
                    {
                        // Any difference between the stored rate and the server rate takes this
                        // branch. For example, a rate of 500.5 and Amount 1000 give TransferAmount
                        // 500500.
                        if (Math.Abs(AppData.Rate - realrate) > 0)
                        {
                            //優惠碼影響匯率
                            AppData.Rate = realrate;
                            // TransferAmount is recomputed only here, so outside IDR, or when the
                            // rates match, the order keeps the transfer amount it came with.
                            order.TransferAmount = AppData.Rate * order.Amount;
                        }
                    }


                    TotalAmount = order.TotalAmount;
                    TransferAmount = order.TransferAmount;
                    RecipientName = order.RecipientName;
                    BankName = bankname;
                    BankAccount = order.BankAccount;
                    Kurs = AppData.Rate;
                    // The displayed service charge is net of the discount; with the numbers above
                    // it shows 30 while the order keeps 50.
                    ServiceCharge = order.ServiceCharge - order.Discount;
                    Discount = order.Discount;
                    Amount = order.Amount;
                    Address = order.Address;
                    if (AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6)
                        IsVisible3 = false;
                    // Writes the rate that was shown back onto the order, so the order that Ok
                    // sends carries it.
                    AppData.Order.Rate = AppData.Rate;

                    // Reset on each load, so only a VND order turns the extra details on.
                    IsVisible1 = false;
                    if (AppData.CountryId == (int)Models.Language.Types.VND)
                    {
                        IsVisible1 = true;
                        Currency = AppData.Order.Currency;
                        PaymentType = AppData.Order.PaymentTypeString;
                        RecipientId = AppData.Order.RecipientID;
                    }

                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Gagal", ex.Message, NavigationService);
            }
        }
    }
}
