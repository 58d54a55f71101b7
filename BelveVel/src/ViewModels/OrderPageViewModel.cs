/*
 * Shows a confirmation summary of the pending order held in AppData.Order, then submits it or
 * discards it. On construction, LoadData asks Data3Service for the member's current rate and
 * discount. It fills in the discount, total and transfer amount on the shared order object and
 * copies the results into bindable properties for the page. OkCommand asks for confirmation, sends
 * the same order to CreateOrderAsync and stores the returned PIN and order number on it before
 * navigating away. CancelCommand clears AppData.Order and returns to the root page. AppData.Order
 * must be set before this view model is created, because LoadData reads it straight away.
 */
using System;
using System.Text;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;

namespace BelveVel.ViewModels
{
    public class OrderPageViewModel : ViewModelBase
    {
        private string paymentMode;
        public string PaymentMode { get => paymentMode; set => SetProperty(ref paymentMode, value); }

        private string password;
        public string Password { get => password; set => SetProperty(ref password, value); }
        /// <summary>
        /// Holds the same instance as AppData.Order once LoadData runs. Every change made through
        /// it, such as Discount or TotalAmount, is therefore also seen by Ok when it submits
        /// AppData.Order.
        /// </summary>
        Order order { get; set; }

        private int totalAmount;
        public int TotalAmount { get => totalAmount; set => SetProperty(ref totalAmount, value); }

        private double kurs;
        public double Kurs { get => kurs; set => SetProperty(ref kurs, value); }

        private double transferAmount;
        public double TransferAmount { get => transferAmount; set => SetProperty(ref transferAmount, value); }

        private string recipientName;
        public string RecipientName { get => recipientName; set => SetProperty(ref recipientName, value); }

        private string bankAccount;
        public string BankAccount { get => bankAccount; set => SetProperty(ref bankAccount, value); }

        private string bankName;
        public string BankName { get => bankName; set => SetProperty(ref bankName, value); }

        private int serviceCharge;
        public int ServiceCharge { get => serviceCharge; set => SetProperty(ref serviceCharge, value); }

        private int discount;
        public int Discount { get => discount; set => SetProperty(ref discount, value); }

        private int rate;
        public int Rate { get => rate; set => SetProperty(ref rate, value); }

        private int amount;
        public int Amount { get => amount; set => SetProperty(ref amount, value); }

        private string address;
        public string Address { get => address; set => SetProperty(ref address, value); }

        /// <summary>
        /// Page labels are fetched from Language once, when the instance is created, and change
        /// later only if a setter is called.
        /// </summary>
        private string text36 = Language.GetString("36");
        public string Text36 { get => text36; set => SetProperty(ref text36, value); }
        private string text37 = Language.GetString("37");
        public string Text37 { get => text37; set => SetProperty(ref text37, value); }
        private string text38 = Language.GetString("38");
        public string Text38 { get => text38; set => SetProperty(ref text38, value); }
        private string text39 = Language.GetString("39");
        public string Text39 { get => text39; set => SetProperty(ref text39, value); }
        private string text40 = Language.GetString("40");
        public string Text40 { get => text40; set => SetProperty(ref text40, value); }
        private string text41 = Language.GetString("41");
        public string Text41 { get => text41; set => SetProperty(ref text41, value); }
        private string text42 = Language.GetString("42");
        public string Text42 { get => text42; set => SetProperty(ref text42, value); }
        private string text43 = Language.GetString("43");
        public string Text43 { get => text43; set => SetProperty(ref text43, value); }
        private string text44 = Language.GetString("44");
        public string Text44 { get => text44; set => SetProperty(ref text44, value); }
        private string text45 = Language.GetString("45");
        public string Text45 { get => text45; set => SetProperty(ref text45, value); }
        private string text46 = Language.GetString("46");
        public string Text46 { get => text46; set => SetProperty(ref text46, value); }

        /// <summary>
        /// LoadData sets all three flags. IsVisible1 is switched on only for VND, and IsVisible2
        /// only when the order has a positive payment mode. IsVisible3 starts true and is switched
        /// off for payment types 4, 5 and 6.
        /// </summary>
        private bool isVisible1;
        public bool IsVisible1 { get => isVisible1; set => SetProperty(ref isVisible1, value); }
        private bool isVisible2;
        public bool IsVisible2 { get => isVisible2; set => SetProperty(ref isVisible2, value); }
        private bool isVisible3 = true;
        public bool IsVisible3 { get => isVisible3; set => SetProperty(ref isVisible3, value); }
        private string currency;
        public string Currency { get => currency; set => SetProperty(ref currency, value); }
        private string recipientId;
        public string RecipientId { get => recipientId; set => SetProperty(ref recipientId, value); }
        private string paymentType;
        public string PaymentType { get => paymentType; set => SetProperty(ref paymentType, value); }
        private string adress;
        public string Adress { get => adress; set => SetProperty(ref adress, value); }

        public OrderPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        : base(navigationService, dialogService)
        {
            Title = Language.GetString("144");
            OkCommand = new DelegateCommand(Ok);
            CancelCommand = new DelegateCommand(Cancel);
            // LoadData is async void and is not awaited, so the constructor returns before the
            // server call finishes and the bound values fill in afterwards. Any exception there is
            // caught and shown inside LoadData.
            LoadData();
        }

        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }
     
        private async void Ok()
        {
            try
            {
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    Data3Service service = new Data3Service();
                    // Nothing is sent unless the confirmation dialog returns true; declining just
                    // closes the loading indicator.
                    if (await DisplayAlertAsync("1", "145", "128", "129"))
                    {
                        var data = await service.CreateOrderAsync(AppData.Order);
                        if (data != null)
                        {
                            if (data.code == "0000")
                            {
                                // The success payload is expected as text of the form pin;orderNo,
                                // so "123456;A001" gives PinCode "123456" and OrderNo "A001". Text
                                // without a ';' makes index 1 throw before either value is stored,
                                // and the catch below shows that as an alert.
                                var no = data.data.ToString();
                                var pin = no.Split(';')[0];
                                var order = no.Split(';')[1];
                                AppData.Order.PinCode = pin;
                                AppData.Order.OrderNo = order;
                                // The absolute path replaces the navigation stack, so the order
                                // pages cannot be returned to with back.
                                await NavigationService.NavigateAsync("/NavigationPage/MarketPage");
                            }
                            else
                            {
                                await DialogService.DisplayAlertAsync(Language.Warning, data.message, Language.Ok);
                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync(Language.Warning, "ERROR", Language.Ok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try ends here with its message shown.
                await DialogService.DisplayAlertAsync("Gagal", ex.Message, "Ok");
            }
        }

        private async void Cancel()
        {
            // The pending order is dropped only on confirmation. After AppData.Order is set to
            // null, this page cannot load again until a new order is put there, because LoadData
            // reads its fields directly.
            if (await DisplayAlertAsync("1", "34", "128", "129"))
            {
                AppData.Order = null;
                await NavigationService.GoBackToRootAsync();
            }
        }

        private async void LoadData()
        {
            try
            {
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("計算中...."))
                {
                    order = AppData.Order;
                    Data3Service service = new Data3Service();
                    // A null or non-"0000" reply is not treated as an error here. The rate then
                    // stays at AppData.Rate and the order's discount is left as it was.
                    var data = await service.LoadCheckAsync(AppData.MemberID, order.Promo, AppData.Currency);

                    var rateCountry = AppData.Rate;
                    if (data != null && data.code == "0000")
                    {
                        var jo = data.data as Newtonsoft.Json.Linq.JObject;
                        rateCountry = (double)jo["Rate"];
                        // A discount already on the order is kept. Otherwise the server discount
                        // is used only when it is present and Point is 0; in every other case the
                        // points become the discount. For example, Point 500 gives Discount 500,
                        // and no server discount with Point 0 leaves Discount at 0.
                        if (order.Discount == 0)
                        {
                            if (jo["discount"] != null && order.Point == 0)
                            {
                                order.Discount = (int)jo["discount"];
                            }
                            else
                            {
                                order.Discount = order.Point;
                            }
                        }
                    }

                    var bankName = order.BankName;
                    // PaymentMode is nullable. Null and values of 0 or below both hide the
                    // payment-detail section, while a positive value shows it with the mode text
                    // and password.
                    if(order.PaymentMode != null)
                    {
                        if(order.PaymentMode > 0)
                        {
                            PaymentMode = order.PaymentModeString;
                            Password = order.Password;
                            IsVisible2 = true;
                            // From mode 4 upward the displayed bank name is replaced with a fixed
                            // value. Only the local copy changes; order.BankName stays as it was.
                            if(order.PaymentMode >= 4)
                            {
                                bankName = "Landbank";
                            }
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

                    // Example: ServiceCharge 5000, Amount 100000 and Discount 2000 give
                    // TotalAmount 103000.
                    order.TotalAmount = order.ServiceCharge + order.Amount - order.Discount ;



                    // For IDR, any difference at all between the stored and fetched rate updates
                    // the global rate and recomputes the transfer amount; rate 10.5 and Amount
                    // 100000 give 1050000. When the rates match, or for other countries, the
                    // order's existing TransferAmount is shown unchanged and AppData.Rate is not
                    // updated.
                    if (AppData.CountryId == (int)Models.Language.Types.IDR && (Math.Abs(AppData.Rate - rateCountry) > 0))
                    {
                        AppData.Rate = rateCountry;
                        order.TransferAmount = AppData.Rate * order.Amount;
                    }

                    TotalAmount = order.TotalAmount;
                    TransferAmount = order.TransferAmount;
                    RecipientName = order.RecipientName;
                    BankName = bankName;
                    BankAccount = order.BankAccount;
                    Kurs = AppData.Rate;
                    // The displayed service charge has the discount already subtracted. With the
                    // example above it shows 3000, while Discount shows 2000 separately.
                    ServiceCharge = order.ServiceCharge - order.Discount;
                    Discount = order.Discount;
                    Amount = order.Amount;
                    Address = order.Address;
                    if(AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6)
                    {
                        IsVisible3 = false;
                    }
                    // Writes the rate in effect back onto the order that Ok later submits.
                    AppData.Order.Rate = AppData.Rate;
                    IsVisible1 = false;
                    if(AppData.CountryId == (int)Models.Language.Types.VND)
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
                await DialogService.DisplayAlertAsync("Gagal", ex.Message, "Ok");
            }
        }
    }
}
