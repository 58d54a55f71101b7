/*
 * Shows the user's transfer orders. It loads the orders from DataService, decides for each one
 * which buttons and fields the page shows, and splits the orders into all, in-process and done
 * lists. The commands act on one order at a time: they open a barcode or bank-transfer page
 * through AppData.ViewURL, share a Facebook image fetched from Data6Service, reopen the recipient
 * page to fix a name, or log in to customer-service chat. The pages that open read their input
 * from shared AppData fields (ViewURL, From, Order, PaymentType), so those fields are set before
 * each NavigateAsync. A few private helpers take screenshots and turn an ImageSource into Base64.
 */
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class OrderListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// All three lists are rebuilt together from the same load, so an order in OrderInProcess
        /// or OrderDone is the same object found in OrderAll.
        /// </summary>
        private ObservableCollection<Order> orderAll;
        public ObservableCollection<Order> OrderAll
        {
            get => orderAll;
            set => SetProperty(ref orderAll, value);
        }

        private ObservableCollection<Order> orderInProcess;
        public ObservableCollection<Order> OrderInProcess
        {
            get => orderInProcess;
            set => SetProperty(ref orderInProcess, value);
        }
        private ObservableCollection<Order> orderDone;
        public ObservableCollection<Order> OrderDone
        {
            get => orderDone;
            set => SetProperty(ref orderDone, value);
        }


        /// <summary>
        /// The commands that take a string receive an order number or id from the view; the other
        /// two take the whole Order.
        /// </summary>
        public DelegateCommand CaptureCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> BarcodeCommand { get; }
        public DelegateCommand<Order> BankAccountCommand { get; }
        public DelegateCommand<string> ShareFBCommand { get; }
        public DelegateCommand<Order> FixNameCommand { get; }
        public DelegateCommand<string> ConnectCustomerCommand { get; }

        /// <summary>
        /// Set only by CaptureScreenshot; nothing shown here reads it.
        /// </summary>
        private ImageSource shareImage;

        public OrderListPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(OnBack);
            BarcodeCommand = new DelegateCommand<string>(Barcode);
            CaptureCommand = new DelegateCommand(Capture);
            BankAccountCommand = new DelegateCommand<Order>(BankAccount);
            ShareFBCommand = new DelegateCommand<string>(ShareFB);
            FixNameCommand = new DelegateCommand<Order>(FixName);
            ConnectCustomerCommand = new DelegateCommand<string>(ConnectCustomer);
        }

        private async void OnBack()
        {
            await NavigationService.NavigateAsync("VNDMainPage");
        }
        /// <summary>
        /// Takes a PNG screenshot and opens it as a stream; the stream is not passed on anywhere.
        /// </summary>
        private async void Capture()
        {
            var screenshot = await Xamarin.Essentials.Screenshot.CaptureAsync();
            var stream = await screenshot.OpenReadAsync(ScreenshotFormat.Png);
        }
        /// <summary>
        /// An empty id does nothing. The id goes into the shared ViewURL as "no=" and into the
        /// "url" navigation parameter as "id=", so the barcode page can read it either way.
        /// </summary>
        private async void Barcode(string id)
        {
            if (String.IsNullOrEmpty(id)) { return; }
            AppData.ViewURL = AppData.RemitappPaymentUrl + "/barcode?no=" + id;
            var navParam = new NavigationParameters();
            navParam.Add("url", AppData.RemitappPaymentUrl + "/barcode?id=" + id);
            await NavigationService.NavigateAsync("VNDBarcodePage", navParam);
        }
        /// <summary>
        /// Points the shared ViewURL at the ATM transfer page for this order number and sets From
        /// to "ATM", then reuses the barcode page to show it.
        /// </summary>
        private async void BankAccount( Order order)
        {
            if (order == null) { return; }
            AppData.ViewURL = AppData.RemitappPaymentUrl + "/TSIB/?no=" + order.OrderNo;
            AppData.From = "ATM";
            await NavigationService.NavigateAsync("VNDBarcodePage");
        }

        /// <summary>
        /// LoadData is async void and handles its own errors, so this catch only sees what is
        /// thrown before LoadData's first await.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                LoadData();
            }
            catch (System.Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Fetches every order for the login token, builds an Order from each JSON item, works out
        /// its display flags and fills the three lists. A non-"0000" code shows the server's
        /// message, and a null result shows a generic alert.
        /// </summary>
        private async void LoadData()
        {
            try
            {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                DataService dataService = new DataService();
                var result = await dataService.LoadOrderListAsync(AppData.LoginToken);

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Order> lstInfo = new List<Order>();

                        // If data is not a JSON array, nothing is assigned and the lists keep
                        // their earlier contents.
                        if (result.data is JArray arr)
                        {
                            foreach (var data in arr)
                            {
                                string atmBankName = data["ATMBankName"]?.ToString();
                                string atmBankCode = data["ATMBankCode"]?.ToString();
                                string atmBankAccount = data["ATMBankAccount"]?.ToString();
                                // id and BankID default to 0 and isShowCustomer to false when the
                                // key is missing. The other value-type casts, such as Amount,
                                // Rate, StatusKey and CreateDate, throw on a missing key, and the
                                // catch then drops the whole list. The ATM bank fields are read
                                // once and copied into both the flat properties and the nested atm
                                // object.
                                Order order = new Order
                                {  
                                    id = (data["id"] != null)?Convert.ToInt32(data["id"]):0,
                                    Amount = (int)data["Amount"],
                                    BankAccount = data["BankAccount"]?.ToString(),
                                    BankName = data["BankName"]?.ToString(),
                                    Currency = data["Currency"]?.ToString(),
                                    login_token = data["login_token"]?.ToString(),
                                    OrderNo = data["OrderNo"]?.ToString(),
                                    PinCode = data["PinCode"]?.ToString(),
                                    Rate = (double)data["Rate"],
                                    RecipientId = (int)data["RecipientId"],
                                    RecipientName = data["RecipientName"]?.ToString(),
                                    ServiceCharge = (int)data["ServiceCharge"],
                                    Status = data["Status"]?.ToString(),
                                    TotalAmount = (int)data["TotalAmount"],
                                    TransferAmount = (double)data["TransferAmount"],
                                    TransferTime = (DateTime?)data["TransferTime"],
                                    Text90 = Language.GetString("90"),
                                    Text91 = Language.GetString("91"),
                                    Text92 = Language.GetString("92"),
                                    Text93 = Language.GetString("93"),
                                    Text94 = Language.GetString("94"),
                                    Text95 = Language.GetString("95"),
                                    ShowButtonName = Language.GetString("46"),
                                    Password = data["Password"]?.ToString(),
                                    PaymentType = (int)data["PaymentType"],
                                    PaymentMode = (int?)data["PaymentMode"],
                                    ShowPassword = false,
                                    ShowBank = false,
                                    ShowBankAccount = false,
                                    ShowUserID = false,
                                    StatusKey = (int)data["StatusKey"],
                                    FixStatus = (int)data["FixStatus"],
                                    FixName = data["FixName"]?.ToString(),
                                    ATMBankAccount = atmBankAccount,
                                    ATMBankCode = atmBankCode,
                                    ATMBankName = atmBankName,
                                    ExpireDate = data["ExpireDate"]?.ToString(),
                                    CreateDate = (DateTime)data["CreateDate"],
                                    atm = new ATM
                                    {
                                        BankName = atmBankName,
                                        BankCode = atmBankCode,
                                        BankAccount = atmBankAccount
                                    },
                                    BankID = (data["BankID"] != null)? (int?)data["BankID"] : 0,
                                    isShowCustomer = (data["isShowCustomer"]!=null)?(bool)data["isShowCustomer"]:false
                            };

                                // PaymentType 1 shows the bank and user id; PaymentType 2 shows
                                // the bank and bank account. Any other type leaves all three
                                // hidden, as set in the initializer.
                                if (order.PaymentType == 1)
                                {
                                    order.ShowBank = true;
                                    order.ShowBankAccount = false;
                                    order.ShowUserID = true;
                                }
                                if (order.PaymentType == 2)
                                {
                                    order.ShowBank = true;
                                    order.ShowBankAccount = true;
                                    order.ShowUserID = false;
                                }
                                // e.g. PaymentType 1 with StatusKey 2 gives ShowBank, ShowUserID
                                // and ShowPassword true and ShowBankAccount false.
                                if (order.PaymentType == 1 && order.StatusKey >= 1)
                                {
                                    order.ShowPassword = true;
                                }
                                // An order marked for a name fix shows only the fix-name button;
                                // IsShowATM is not assigned in this branch.
                                if(order.FixStatus == 1)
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
                                        // The ATM option stays only for the first two hours after
                                        // creation: an order created at 10:00 shows it at 11:59
                                        // but not at 12:01. It uses the device's local clock.
                                        if(DateTime.Now <= order.CreateDate.Value.AddHours(2))
                                        {
                                            order.IsShowATM = true;
                                        }
                                        else
                                        {
                                            order.IsShowATM = false;
                                        }
                                         
                                        order.IsShowBarcode = true;
                                    }
                                    else
                                    {
                                        order.IsShowBarcode = false;
                                        order.IsShowATM = false;
                                    }
                                    order.IsShowButton = false;
                                    order.IsShowFB = false;
                                    
                                    // Only completed orders (StatusKey 3) that are not waiting for
                                    // a name fix offer Facebook sharing.
                                    if (order.StatusKey == 3)
                                    {
                                        order.IsShowFB = true;
                                    }
                                    
                                }
                                // Only StatusKey -1 shows the status field, whatever FixStatus is.
                                if (order.StatusKey == -1)
                                {
                                    order.ShowStatus = true;
                                }
                                else
                                {
                                    order.ShowStatus = false;
                                }
                                lstInfo.Add(order);
                            }
                            OrderAll = new ObservableCollection<Order>(lstInfo);
                            // StatusKey 1 and 2 count as in process and 3 as done; orders with
                            // StatusKey 0 or -1 appear only in OrderAll.
                            OrderInProcess = new ObservableCollection<Order>(lstInfo.Where(w => w.StatusKey == 1 || w.StatusKey == 2).ToList());
                            OrderDone = new ObservableCollection<Order>(lstInfo.Where(w => w.StatusKey == 3).ToList());
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Thất bại", result.message);
                    }
                }
                else
                {
                    await DisplayAlertAsync("Thất bại", "System Error");
                }
            }
            }
            catch (System.Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
            }
        }
        /// <summary>
        /// Asks Data6Service for the share image URL of this order and hands it to the platform
        /// IFacebookService. A failed request shows ErrorNotice and stops. A null result, a
        /// non-"0000" code or an empty URL shows "System Error".
        /// </summary>
        private async void ShareFB(string id)
        {
            if (String.IsNullOrEmpty(id)) { return; }
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                string url = "";
                Data6Service dataService = new Data6Service();
                Result result;
                try
                {
                    result = await dataService.GetFBSharedImageUrlAsync(id);
                }
                catch (System.Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
                    return;
                }
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        // url stays empty unless the code is "0000", so a failing code reaches the
                        // empty-URL alert below.
                        url = result.data?.ToString();
                    }
                    if (!String.IsNullOrEmpty(url))
                    {
                        var _fb = DependencyService.Get<IFacebookService>();
                        _fb.Share(url);
                    }
                    else
                    {
                        await DisplayAlertAsync("Thất bại", "System Error");
                    }
                }
                else
                {
                    await DisplayAlertAsync("Thất bại", "System Error");
                }
            }
        }
        /// <summary>
        /// Stores the order, PaymentType and From = "FixName" in AppData so the recipient page
        /// opens in fix-name mode for this order.
        /// </summary>
        private async void FixName(Order order)
        {
            if (order == null) { return; }
            AppData.Order = order;
            AppData.From = "FixName";
            AppData.PaymentType = order.PaymentType;
            // iOS 12 pushes the page onto the current stack. Other iOS versions use the leading
            // "/" for Prism absolute navigation, which replaces the stack. Every other platform
            // pushes.
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDAddRecipientPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/VNDAddRecipientPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("VNDAddRecipientPage");
            }
        }

        /// <summary>
        /// Takes a PNG screenshot and keeps it in shareImage as a stream-backed ImageSource.
        /// </summary>
        private async Task CaptureScreenshot()
        {
            // Take a screenshot
            var screenshot = await Xamarin.Essentials.Screenshot.CaptureAsync();
            // We can get its content as a stream
            Stream str = await screenshot.OpenReadAsync(ScreenshotFormat.Png);
            // The lambda returns the same stream object every time the image source asks for it,
            // rather than a new one.
            shareImage = ImageSource.FromStream(() => str);
        }

        /// <summary>
        /// Despite its name, it returns the image's bytes as a Base64 string. It only works on a
        /// StreamImageSource; any other ImageSource fails the cast.
        /// </summary>
        private string ImageSourceToByteArray(ImageSource source)
        {
            StreamImageSource streamImageSource = (StreamImageSource)source;

            System.Threading.CancellationToken cancellationToken = System.Threading.CancellationToken.None;
            Task<Stream> task = streamImageSource.Stream(cancellationToken);
            // Blocks on the stream task with Result rather than awaiting it.
            Stream stream = task.Result;

            byte[] imageByte;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                imageByte = memoryStream.ToArray();
            }

            return Convert.ToBase64String(imageByte);
        }

        /// <summary>
        /// Signs a single sign-on request to the customer-service site for this order, sends it,
        /// and opens the chat page once the request completes without an exception. The response
        /// content is not examined.
        /// </summary>
        private async void ConnectCustomer(string id)
        {
            if (String.IsNullOrEmpty(id)) { return; }
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                double time = Tool.GetUnixTime();
                // The hash is MD5 over a fixed prefix, the current Unix time, the login token, the
                // literal 1 and a fixed suffix; the order number is not part of it. The same time
                // value is sent in the query so the server can rebuild the hash.
                string hash = Tool.MD5Encrypt("5678" + time.ToString() + AppData.LoginToken + (1).ToString() + "1234");
                string url = string.Format(AppData.CustomerServiceUrl + @"/Login/SSOLoginByOrderStatus?login_token={0}&source=3&order_no={1}&time={2}&hash={3}",
                    AppData.LoginToken, id, time, hash);
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                try
                {
                    var response = await client.GetAsync(url);
                }
                catch (System.Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
                    return;
                }
                // Navigation happens inside the using block, so the loading dialog stays up until
                // NavigateAsync returns.
                await NavigationService.NavigateAsync("CustomerChatPage");
            }
        }

        /// <summary>
        /// Takes a PNG screenshot and returns its bytes, using a buffer sized to the stream's
        /// Length and filled by a single Read.
        /// </summary>
        private async Task<byte[]> CaptureScreenshot2()
        {
            // Take a screenshot
            var screenshot = await Xamarin.Essentials.Screenshot.CaptureAsync();
            // We can get its content as a stream
            Stream stream = await screenshot.OpenReadAsync(ScreenshotFormat.Png);
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            stream.Seek(0, SeekOrigin.Begin);
            return buffer;
        }
        /// <summary>
        /// Nested data holder with a string id and icon, a progress value, a time string and a
        /// price; it is not used anywhere in this class.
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
