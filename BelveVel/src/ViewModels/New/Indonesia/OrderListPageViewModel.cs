/*
 * Loads the user's transfer orders, works out which buttons each order shows, and splits the
 * orders into all, in-process and done lists for the page's tabs. OnNavigatedTo maps each JSON
 * order into an Order and sets its IsShow flags from StatusKey, PaymentType, FixStatus and the
 * time since creation. The row commands pass either an order or an order number. They share data
 * with the next page through AppData fields such as ViewURL and From before navigating, or call a
 * service first: a helpdesk login for customer chat, or a share image URL for Facebook. Two
 * helpers turn a screenshot into an ImageSource and an ImageSource into Base64 text.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class OrderListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Every order from the last load, whatever its StatusKey.
        /// </summary>
        private ObservableCollection<Order> orderAll;
        public ObservableCollection<Order> OrderAll
        {
            get { return orderAll; }
            set { SetProperty(ref orderAll, value); }
        }
        /// <summary>
        /// Orders with StatusKey 1 or 2.
        /// </summary>
        private ObservableCollection<Order> orderInProcess;
        public ObservableCollection<Order> OrderInProcess
        {
            get { return orderInProcess; }
            set { SetProperty(ref orderInProcess, value); }
        }
        /// <summary>
        /// Orders with StatusKey 3.
        /// </summary>
        private ObservableCollection<Order> orderDone;
        public ObservableCollection<Order> OrderDone
        {
            get { return orderDone; }
            set { SetProperty(ref orderDone, value); }
        }

        public DelegateCommand BackCommand { get; }
        /// <summary>
        /// Barcode, ShareFB and ConnectCustomer take an order number string; BankAccount and
        /// FixName take the whole Order.
        /// </summary>
        public DelegateCommand<string> BarcodeCommand { get; }
        public DelegateCommand<Order> BankAccountCommand { get; }
        public DelegateCommand<string> ShareFBCommand { get; }
        public DelegateCommand<Order> FixNameCommand { get; }
        public DelegateCommand<string> ConnectCustomerCommand { get; }
        /// <summary>
        /// Set by CaptureScreenshot.
        /// </summary>
        ImageSource shareImage;

        public OrderListPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
           : base(navigationService, dialogService)
        {
            Title = "Kembali";
            BackCommand = new DelegateCommand(OnBack);
            BarcodeCommand = new DelegateCommand<string>(Barcode);
            BankAccountCommand = new DelegateCommand<Order>(BankAccount);
            ShareFBCommand = new DelegateCommand<string>(ShareFB);
            FixNameCommand = new DelegateCommand<Order>(FixName);
            ConnectCustomerCommand = new DelegateCommand<string>(ConnectCustomer);
        }

        /// <summary>
        /// The barcode page gets the ATM transfer address through AppData.ViewURL, and AppData.From
        /// "ATM" tells it which flow it came from.
        /// </summary>
        private async void BankAccount(Order order)
        {
            if (order == null) return;
            AppData.ViewURL = $"{AppData.TransferappPaymentUrl}/TSIB/?no={order.OrderNo}";
            AppData.From = "ATM";
            await NavigationService.NavigateAsync("IDRBarcodePage");
        }
        private async void OnBack()
        {
            await NavigationService.NavigateAsync("IDRMainPage");
        }
        /// <summary>
        /// An empty order number does nothing. The order number goes both into AppData.ViewURL and
        /// into a "url" navigation parameter, with different query keys in the two addresses.
        /// </summary>
        private async void Barcode(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;
            AppData.ViewURL = $"{AppData.TransferappPaymentUrl}/barcode?no={id}";
            NavigationParameters p = new NavigationParameters();
            p.Add("url", $"{AppData.TransferappPaymentUrl}/barcode?id={id}");
            await NavigationService.NavigateAsync("IDRBarcodePage", p);
        }
        /// <summary>
        /// Calls the helpdesk single sign-on address before opening the chat page; the loading
        /// indicator stays up for the request and the navigation.
        /// </summary>
        private async void ConnectCustomer(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                double timestamp = Tool.GetUnixTime();
                // The hash is the MD5 of a fixed prefix, the Unix time, the login token, the digit
                // 1 and a fixed suffix joined as text; the same time goes into the query next to
                // it.
                string hash = Tool.MD5Encrypt("5678" + timestamp + AppData.LoginToken + 1 + "1234");
                string url = $"{AppData.IDRHelpdeskUrl}/Login/SSOLoginByOrderStatus?login_token={AppData.LoginToken}&source=3&order_no={id}&time={timestamp}&hash={hash}";

                HttpClient httpClient = new HttpClient();

                try
                {
                    // The response is not inspected; only an exception (for example no network)
                    // stops the chat page from opening.
                    var result = await httpClient.GetAsync(url);
                }
                catch (Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                    return;
                }

                await NavigationService.NavigateAsync("CustomerChatPage");
            }
        }

        /// <summary>
        /// Each load rebuilds all three collections from the server, so returning to the page
        /// refreshes them.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    DataService service = new DataService();
                    var result = await service.LoadOrderListAsync(AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            List<Order> orders = new List<Order>();

                            var data = result.data as JArray;
                            // A missing or non-array data leaves all three collections as they
                            // were.
                            if (data != null)
                            {
                                foreach (var k in data)
                                {
                                    // The ATM fields are read once and used both as flat
                                    // properties and in the nested atm object.
                                    string bankname = k["ATMBankName"]?.ToString();
                                    string bankcode = k["ATMBankCode"]?.ToString();
                                    string bankaccount = k["ATMBankAccount"]?.ToString();
                                    // Plain int, double and DateTime casts throw when their field
                                    // is missing, which ends the load in the catch. id, BankID and
                                    // isShowCustomer fall back to 0 or false, and PaymentMode and
                                    // TransferTime may be null.
                                    Order order = new Order
                                    {
                                        id = k["id"]!= null? Convert.ToInt32(k["id"]) : 0,
                                        Amount = (int)k["Amount"],
                                        BankAccount = k["BankAccount"]?.ToString(),
                                        BankName = k["BankName"]?.ToString(),
                                        Currency = k["Currency"]?.ToString(),
                                        login_token = k["login_token"]?.ToString(),
                                        OrderNo = k["OrderNo"]?.ToString(),
                                        PinCode = k["PinCode"]?.ToString(),
                                        Rate = (double)k["Rate"],
                                        RecipientId = (int)k["RecipientId"],
                                        RecipientName = k["RecipientName"]?.ToString(),
                                        ServiceCharge = (int)k["ServiceCharge"],
                                        Status = k["Status"]?.ToString(),
                                        TotalAmount = (int)k["TotalAmount"],
                                        TransferAmount = (double)k["TransferAmount"],
                                        TransferTime = (DateTime?)k["TransferTime"],
                                        Text90 = Language.GetString("90"),
                                        Text91 = Language.GetString("91"),
                                        Text92 = Language.GetString("92"),
                                        Text93 = Language.GetString("93"),
                                        Text94 = Language.GetString("94"),
                                        Text95 = Language.GetString("95"),
                                        Text247 = Language.GetString("247"),
                                        ShowButtonName = Language.GetString("46"),
                                        Password = k["Password"]?.ToString(),
                                        PaymentType = (int)k["PaymentType"],
                                        PaymentMode = (int?)k["PaymentMode"],
                                        ShowPassword = false,
                                        FixStatus = (int)k["FixStatus"],
                                        FixName = k["FixName"]?.ToString(),
                                        ATMBankAccount = bankaccount,
                                        ATMBankCode = bankcode,
                                        ATMBankName = bankname,
                                        ExpireDate = k["ExpireDate"]?.ToString(),
                                        StatusKey = (int)k["StatusKey"],
                                        CreateDate = (DateTime)k["CreateDate"],
                                        atm = new ATM {
                                            BankName = bankname,
                                            BankCode = bankcode,
                                            BankAccount = bankaccount
                                        },
                                        BankID = (k["BankID"] != null)? (int?)k["BankID"] : 0,
                                        isShowCustomer = (k["isShowCustomer"] != null) ? (bool)k["isShowCustomer"] : false
                                    };

                                    // For payment type 1 the password is shown once the order has
                                    // reached StatusKey 1 or higher.
                                    if (order.PaymentType == 1)
                                    {
                                        if (order.StatusKey >= 1)
                                        {
                                            order.ShowPassword = true;
                                        }
                                    }
                                    // For an unpaid order (StatusKey 0) the barcode is shown, and
                                    // ATM payment only within two hours of creation. An order
                                    // created at 10:00 shows ATM at 11:30 but not at 12:01. For
                                    // any other StatusKey both are hidden.
                                    if (order.StatusKey == 0)
                                    {
                                        if (DateTime.Now<=order.CreateDate.Value.AddHours(2))
                                            order.IsShowATM = true;
                                        else
                                            order.IsShowATM = false;
                                        order.IsShowBarcode = true;
                                    }
                                    else
                                    {
                                        order.IsShowBarcode = false;
                                        order.IsShowATM = false;
                                    }

                                    order.IsShowButton = false;
                                    order.IsShowFB = false;
                                    // The Facebook share button appears only for finished orders
                                    // (StatusKey 3).
                                    if (order.StatusKey == 3)
                                    {
                                        order.IsShowFB = true;
                                    }

                                    // An order needing a name fix shows only the fix-name button;
                                    // IsShowATM keeps the value set above. Otherwise the flags are
                                    // set again by the same StatusKey rules.
                                    if (order.FixStatus == 1)
                                    {
                                        order.IsShowBarcode = false;
                                        order.IsShowButton = false;
                                        order.IsShowFB = false;
                                        order.IsShowFixNameButton = true;
                                    }
                                    else
                                    {
                                        order.IsShowFixNameButton = false;
                                        if (order.StatusKey == 0)
                                        {
                                            if (DateTime.Now <= order.CreateDate.Value.AddHours(2))
                                                order.IsShowATM = true;
                                            else
                                                order.IsShowATM = false;
                                            order.IsShowBarcode = true;
                                        }
                                        else
                                        {
                                            order.IsShowBarcode = false;
                                            order.IsShowATM = false;
                                        }

                                        order.IsShowButton = false;
                                        order.IsShowFB = false;
                                        if (order.StatusKey == 3)
                                        {
                                            order.IsShowFB = true;
                                        }
                                    }

                                    orders.Add(order);
                                }

                                // The two tab lists are filters of the same Order objects, so an
                                // order in progress or done also appears in OrderAll. StatusKey 0
                                // orders appear only there.
                                OrderAll = new ObservableCollection<Order>(orders);
                                OrderInProcess = new ObservableCollection<Order>(orders.Where(w=>w.StatusKey ==1 || w.StatusKey ==2).ToList());
                                OrderDone = new ObservableCollection<Order>(orders.Where(w => w.StatusKey == 3).ToList());
                            }
                        }
                        else
                        {
                            // The server answered with a code other than "0000"; its message is
                            // shown.
                            await DisplayAlertAsync("Error", result.message);
                        }
                    }
                    else
                        await DisplayAlertAsync("Error", "System Error");
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
        /// <summary>
        /// Gets a share image URL for the order from Data6Service and passes it to the platform
        /// Facebook service. A failed call shows the error notice and returns. A null result, a
        /// non-"0000" code or an empty URL shows a "System Error" alert.
        /// </summary>
        private async void ShareFB(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                string url = "";

                Data6Service service = new Data6Service();
                Result result;
                try
                {
                    result = await service.GetFBSharedImageUrlAsync(id);
                }
                catch (Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                    return;
                }
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        url = result.data?.ToString();
                    }
                    if (!string.IsNullOrEmpty(url))
                    {
                        // IFacebookService is resolved per call through Xamarin.Forms
                        // DependencyService, so each platform supplies its own implementation.
                        Xamarin.Forms.DependencyService.Get<IFacebookService>().Share(url);
                    }
                    else
                    {
                        await DisplayAlertAsync("Error", "System Error");
                    }
                }
                else
                {
                    await DisplayAlertAsync("Error", "System Error");
                }
            }
        }
        /// <summary>
        /// The chosen order, the "FixName" source marker and its payment type are left in AppData
        /// for the recipient page to read.
        /// </summary>
        private async void FixName(Order order)
        {
            if (order == null)
                return;
            AppData.Order = order;
            AppData.From = "FixName";
            AppData.PaymentType = order.PaymentType;
            // On iOS with major version 12 the page is pushed onto the current stack. On other iOS
            // versions the leading "/" makes Prism replace the whole navigation stack. Other
            // platforms push the page.
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("IDRAddRecipientPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/IDRAddRecipientPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("IDRAddRecipientPage");
            }
        }

        /// <summary>
        /// Captures the current screen and keeps it in shareImage. The stream is opened once and
        /// reused by the lambda, so the image can be read only once from it.
        /// </summary>
        async System.Threading.Tasks.Task CaptureScreenshot()
        {
            var screenshot = await Xamarin.Essentials.Screenshot.CaptureAsync();
            var stream = await screenshot.OpenReadAsync();
            shareImage = ImageSource.FromStream(() => stream);
        }

        /// <summary>
        /// Accepts only a StreamImageSource; any other source makes the cast throw. It blocks on
        /// the stream task, copies the bytes into memory and returns them as Base64 text, not as a
        /// byte array.
        /// </summary>
        private string ImageSourceToByteArray(ImageSource source)
        {
            var imageSource = (StreamImageSource)source;
            var cancellationToken = System.Threading.CancellationToken.None;
            var task = imageSource.Stream(cancellationToken);
            var stream = task.Result;

            byte[] byteArray;
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                byteArray = ms.ToArray();
            }
            return Convert.ToBase64String(byteArray);
        }
        /// <summary>
        /// Plain data holder for one order summary: id, icon, progress, time and price.
        /// </summary>
        public class OrderData
        {
            public string Id { get; set; }
            public string Icon { get; set; }
            public double Progress { get; set; }
            public string Time { get; set; }
            public double Price { get; set; }
        }
    }
}
