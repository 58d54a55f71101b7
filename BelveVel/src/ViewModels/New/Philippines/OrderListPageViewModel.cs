/*
 * Loads the signed-in user's order list when the page is navigated to. Each JSON record becomes an
 * Order whose display flags are worked out from its payment type, status and fix status. The
 * orders are exposed as three bindable collections: all orders, orders with StatusKey 1 or 2, and
 * orders with StatusKey 3. The other members are command handlers bound to a single order. They
 * either store values in the shared AppData state before navigating, so the target page can read
 * them there, or call services to share an order, fetch a Facebook image URL or open a customer
 * chat. Until LoadData succeeds the three collections are null.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using BelveVel.Service;
using Acr.UserDialogs;
using BelveVel.Models;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq; 
using Xamarin.Essentials;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using SkiaSharp;
using Plugin.Share.Abstractions;
using Plugin.Share;

namespace BelveVel.ViewModels.New.Philippines
{
    public class OrderListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound selected order. SetProperty raises a change notification only when the new value
        /// differs from the stored one.
        /// </summary>
        public Order ItemListSelected
        {
            get => itemListSelected;
            set
            {
                SetProperty(ref itemListSelected, value);
            }
        }

        /// <summary>
        /// Every order parsed by LoadData, in the order the server returned them. Each load assigns
        /// a brand new collection instead of changing the old one, so bindings see one property
        /// change per load.
        /// </summary>
        public ObservableCollection<Order> OrderAll
        {
            get => orderAll;
            set
            {
                SetProperty(ref orderAll, value);
            }
        }

        /// <summary>
        /// Subset of OrderAll with StatusKey 1 or 2. It holds the same Order instances as OrderAll,
        /// so a flag changed on an order shows in both lists.
        /// </summary>
        public ObservableCollection<Order> OrderInProcess
        {
            get => orderInProcess;
            set
            {
                SetProperty(ref orderInProcess, value);
            }
        }

        /// <summary>
        /// Subset with StatusKey 3, the same status that turns on IsShowFB in LoadData.
        /// </summary>
        public ObservableCollection<Order> OrderDone
        {
            get => orderDone;
            set
            {
                SetProperty(ref orderDone, value);
            }
        }

        /// <summary>
        /// Plain holder with no behaviour: Id, Icon and Time are strings, and Progress and Price
        /// are doubles.
        /// </summary>
        public class OrderData
        {
            public string Id { get; set; }
            public string Icon { get; set; }
            public double Progress { get; set; }
            public string Time { get; set; }
            public double Price { get; set; }
        }

        private Order itemListSelected;
        private ObservableCollection<Order> orderAll;
        private ObservableCollection<Order> orderInProcess;
        private ObservableCollection<Order> orderDone;
        /// <summary>
        /// Written only by CaptureScreenshot, which wraps the opened screenshot stream in it.
        /// </summary>
        private ImageSource shareImage;

        public DelegateCommand<int?> EditCommand { get; }
        public DelegateCommand<string> BarcodeCommand { get; }
        public DelegateCommand<Order> BankAccountCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand<string> ShareFBCommand { get; }
        public DelegateCommand<Order> SharedOrderCommand { get; }
        public DelegateCommand<Order> FixNameCommand { get; }
        public DelegateCommand<string> ConnectCustomerCommand { get; }

        /// <summary>
        /// Each command wraps one handler below. None is given a can-execute predicate, so every
        /// command can always execute.
        /// </summary>
        public OrderListPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            EditCommand = new DelegateCommand<int?>(Edit);
            BackCommand = new DelegateCommand(OnBack);
            BarcodeCommand = new DelegateCommand<string>(Barcode);
            BankAccountCommand = new DelegateCommand<Order>(BankAccount);
            ShareFBCommand = new DelegateCommand<string>(ShareFB);
            FixNameCommand = new DelegateCommand<Order>(FixName);
            SharedOrderCommand = new DelegateCommand<Order>(Shared);
            ConnectCustomerCommand = new DelegateCommand<string>(ConnectCustomer);
        }

        /// <summary>
        /// The payment page URL and the origin marker "ATM" reach PHPBarcodePage only through
        /// AppData, not as navigation parameters. For example, OrderNo "A1" gives PaymentPageUrl +
        /// "/TSIB/?no=A1".
        /// </summary>
        private async void BankAccount(Order order)
        {
            if (order == null)
                return;
			if (order == null)
				return;
            AppData.ViewURL = AppData.PaymentPageUrl + "/TSIB/?no=" + order.OrderNo;
            AppData.From = "ATM";
            await NavigationService.NavigateAsync("PHPBarcodePage");
        }

        /// <summary>
        /// Shares a plain-text summary through the platform share sheet. The part labelled
        /// reference number takes order.Password, and the part labelled courier takes
        /// order.BankName.
        /// </summary>
        private async void Shared(Order order)
        {
            if (order == null)
                return;
            // When the platform has no share support, an alert is shown and nothing is shared.
            if (!CrossShare.IsSupported)
            {
                await DisplayAlertAsync("1", "96");
                return;
            }
            // For example, RecipientName "Ana", Password "X9" and BankName "B" give
            // "RecipientName:Ana,Reference number:X9,Courier:B". A null field becomes empty text
            // in the concatenation.
            string text = "RecipientName:" + order.RecipientName + ",Reference number:" + order.Password + ",Courier:" + order.BankName;
            await CrossShare.Current.Share(new ShareMessage
            {
                Title = "",
                Text = text,
            });
        }

        /// <summary>
        /// Relative navigation to PHPMainPage, so the current page stays on the stack.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.NavigateAsync("PHPMainPage");
        }

        /// <summary>
        /// Two URLs are built from the same id with different query keys. AppData.ViewURL uses no,
        /// while the "url" navigation parameter uses id. For example, "42" gives
        /// ".../barcode?no=42" and ".../barcode?id=42".
        /// </summary>
        private async void Barcode(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;
            AppData.ViewURL = AppData.PaymentPageUrl + "/barcode?no=" + id;

            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("url", AppData.PaymentPageUrl + "/barcode?id=" + id);
            await NavigationService.NavigateAsync("PHPBarcodePage", navigationParameters);
        }

        /// <summary>
        /// A null id concatenates as empty text, giving "PHPOrderEditPage?id=" with no value.
        /// </summary>
        private async void Edit(int? id)
        {
            await NavigationService.NavigateAsync("PHPOrderEditPage?id=" + id);
        }

        /// <summary>
        /// LoadData is async void and is not awaited, so it reports failures during the request or
        /// parsing itself.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                LoadData();
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Fetches the list with AppData.LoginToken under a loading overlay. The using block
        /// dismisses the overlay on every exit, including exits through exceptions. Code "0000"
        /// means success. Any other code shows the server's message, and a null result shows a
        /// generic error. If data is not a JSON array, nothing is assigned and the collections keep
        /// whatever they held before.
        /// </summary>
        private async void LoadData()
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                DataService dataService = new DataService();
                Result result = await dataService.LoadOrderListAsync(AppData.LoginToken);
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Order> list = new List<Order>();
                        if(result.data is JArray ja)
                        {
                            foreach (JToken item in ja)
                            {
                                // The ATM fields are read once into locals because they feed both
                                // the flat Order properties and the nested ATM object.
                                string? atmBankName = item["ATMBankName"]?.ToString();
                                string? atmBankCode = item["ATMBankCode"]?.ToString();
                                string? atmBankAccount = item["ATMBankAccount"]?.ToString();
                                // Explicit casts such as (int) and (DateTime) throw when a key is
                                // missing or null, while ?.ToString() fields just become null. A
                                // single record that throws ends the whole load in the catch
                                // below, so none of the three collections is replaced. is_can_edit
                                // is true only when can_edit equals 1.
                                Order order = new Order
                                {
                                    id = item["id"] != null ? Convert.ToInt32(item["id"]) : 0,
                                    Amount = (int)item["Amount"],
                                    BankAccount = item["BankAccount"]?.ToString(),
                                    BankName = item["BankName"]?.ToString(),
                                    Currency = item["Currency"]?.ToString(),
                                    login_token = item["login_token"]?.ToString(),
                                    OrderNo = item["OrderNo"]?.ToString(),
                                    PinCode = item["PinCode"]?.ToString(),
                                    Rate = (double)item["Rate"],
                                    RecipientId = (int)item["RecipientId"],
                                    RecipientName = item["RecipientName"]?.ToString(),
                                    ServiceCharge = (int)item["ServiceCharge"],
                                    Status = item["Status"]?.ToString(),
                                    TotalAmount = (int)item["TotalAmount"],
                                    TransferAmount = (double)item["TransferAmount"],
                                    TransferTime = (DateTime?)item["TransferTime"],
                                    Text90 = Language.GetString("90"),
                                    Text91 = Language.GetString("91"),
                                    Text92 = Language.GetString("92"),
                                    Text93 = Language.GetString("93"),
                                    Text94 = Language.GetString("94"),
                                    Text95 = Language.GetString("95"),
                                    ShowButtonName = Language.GetString("46"),
                                    Password = item["Password"]?.ToString(),
                                    PaymentType = (int)item["PaymentType"],
                                    PaymentMode = (int?)item["PaymentMode"],
                                    ShowPassword = false,
                                    IsShowShared = false,
                                    StatusKey = (int)item["StatusKey"],
                                    can_edit = (int)item["can_edit"],
                                    is_can_edit = (int)item["can_edit"] == 1,
                                    FixStatus = (int)item["FixStatus"],
                                    FixName = item["FixName"]?.ToString(),
                                    ATMBankAccount = atmBankAccount,
                                    ATMBankCode = atmBankCode,
                                    ATMBankName = atmBankName,
                                    ExpireDate = item["ExpireDate"]?.ToString(),
                                    CreateDate = (DateTime)item["CreateDate"],
                                    atm = new ATM
                                    {
                                        BankName = atmBankName,
                                        BankCode = atmBankCode,
                                        BankAccount = atmBankAccount,
                                    },
                                    BankID = item["BankID"] != null ? (int?)item["BankID"] : 0,
                                    isShowCustomer = item["isShowCustomer"] != null ? (bool)item["isShowCustomer"] : false,
                                };
                                // Orders with PaymentType 1 and StatusKey 2 or higher reveal the
                                // password and the share button. Every other order keeps the false
                                // values set in the initializer.
                                if (order.PaymentType == 1 && order.StatusKey >= 2)
                                {
                                    order.ShowPassword = true;
                                    order.IsShowShared = true;
                                }
                                // FixStatus 1 overrides the status-based flags so that only the
                                // fix-name button shows. IsShowATM is not assigned in this branch.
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
                                        // ATM payment is offered only within two hours of
                                        // CreateDate, compared against device local time. For
                                        // example, an order created at 10:00 shows the ATM option
                                        // until 12:00. The (DateTime) cast above already requires
                                        // CreateDate, so .Value has a value here.
                                        if (DateTime.Now <= order.CreateDate.Value.AddHours(2))
                                        {
                                            order.IsShowATM = true;
                                        }
                                        else
                                        {
                                            order.IsShowATM = false;
                                        }
                                        // Unpaid orders (StatusKey 0) get the barcode whether or
                                        // not the ATM window has passed.
                                        order.IsShowBarcode = true;
                                    }
                                    else
                                    {
                                        order.IsShowBarcode = false;
                                        order.IsShowATM = false;
                                    }
       
                                    // Outside FixStatus 1, IsShowButton is always false, and only
                                    // StatusKey 3 turns IsShowFB on.
                                    order.IsShowButton = false;
                                    order.IsShowFB = false;
                                    if (order.StatusKey == 3)
                                        order.IsShowFB = true;
                                }
                                list.Add(order);
                            }

                            // An order appears in the filtered lists only when its StatusKey is 1,
                            // 2 or 3. For example, a StatusKey 0 order appears only in OrderAll.
                            OrderAll = new ObservableCollection<Order>(list);
                            OrderInProcess = new ObservableCollection<Order>(list.Where(w => (w.StatusKey == 1 || w.StatusKey == 2)).ToList());
                            OrderDone = new ObservableCollection<Order>(from w in list
                                                                        where w.StatusKey == 3
                                                                        select w);
                        }
                    }
                    else
                    {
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
        /// Asks Data6Service for an image URL for the order id and passes it to the platform's
        /// IFacebookService, obtained from DependencyService. Only an exception from the service
        /// call is caught here. The return inside that catch still disposes the loading overlay. A
        /// code other than "0000" leaves url empty, so it produces the same generic error as a null
        /// result.
        /// </summary>
        private async void ShareFB(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                string url = "";
                Data6Service dataService = new Data6Service();
                Result result;
                try
                {
                    result = await dataService.GetFBSharedImageUrlAsync(id);
                }
                catch (Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                    return;
                }
                if (result != null)
                {
                    if (result.code == "0000")
                        url = result.data?.ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        DependencyService.Get<IFacebookService>().Share(url);
                    }
                    else
                        await DisplayAlertAsync("Error", "System Error");
                }
                else
                    await DisplayAlertAsync("Error", "System Error");
            }
        }

        /// <summary>
        /// Passes the order to the recipient page through AppData, with From set to "FixName" and
        /// PaymentType copied from the order. On iOS versions other than major version 12, the
        /// leading slash makes Prism navigate with an absolute URI that replaces the navigation
        /// stack. iOS 12 and all other platforms push the page relatively.
        /// </summary>
        private async void FixName(Order order)
        {
            if (order == null)
                return;
            AppData.Order = order;
            AppData.From = "FixName";
            AppData.PaymentType = order.PaymentType;
			if (Device.RuntimePlatform == "iOS")
			{
				if (DeviceInfo.Version.Major == 12)
				{
					await NavigationService.NavigateAsync("PHPAddRecipientPage");
				}
				else
				{
					await NavigationService.NavigateAsync("/PHPAddRecipientPage");
				}
			}
			else
			{
				await NavigationService.NavigateAsync("PHPAddRecipientPage");
			}
		}

        /// <summary>
        /// Captures the screen with Xamarin.Essentials and opens the image stream. The ImageSource
        /// lambda returns that same stream object every time it is invoked.
        /// </summary>
        private async Task CaptureScreenshot()
        {
            ScreenshotResult screen = await Screenshot.CaptureAsync();
            Stream stream;

            var stream1 = await screen.OpenReadAsync();
            stream = stream1;
            shareImage = ImageSource.FromStream(() => stream);
        }

        /// <summary>
        /// Returns the image bytes encoded as Base64 text. The cast throws InvalidCastException for
        /// any source that is not a StreamImageSource. task.Result waits synchronously for the
        /// stream before it is copied into memory.
        /// </summary>
        private string ImageSourceToByteArray(ImageSource source)
        {
            StreamImageSource streamImageSource = (StreamImageSource)source;
            CancellationToken cancellationToken = CancellationToken.None;
            Task<Stream> task = ((StreamImageSource)source).Stream(cancellationToken);
            Stream result = task.Result;
            byte[] array;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                result.CopyTo(memoryStream);
                array = memoryStream.ToArray();
            }
            return Convert.ToBase64String(array);
        }

        /// <summary>
        /// Calls the helpdesk SSO login URL with the login token, the order number, the current
        /// Unix time and an MD5 hash, then opens CustomerChatPage. The HTTP response is not
        /// inspected, so any status code still leads to the chat page. Only an exception from the
        /// request or from navigation is reported.
        /// </summary>
        private async void ConnectCustomer(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                double unixTime = Tool.GetUnixTime();
                // The hash is built from fixed text, the same unixTime value that goes into the
                // time parameter, the login token and "1". The two uses must share this one value.
                string hash = Tool.MD5Encrypt("5678" + unixTime + AppData.LoginToken + (1).ToString() + "1234");
                string url = string.Format(AppData.PHPHelpdeskUrl + "/Login/SSOLoginByOrderStatus?login_token={0}&source=3&order_no={1}&time={2}&hash={3}", AppData.LoginToken, id, unixTime, hash);
                HttpClient client = new HttpClient();
                try
                {
                    await client.GetAsync(url);
                    await NavigationService.NavigateAsync("CustomerChatPage");
                }
                catch (Exception ex)
                {
                    await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                }
            }
        }
    }
}
