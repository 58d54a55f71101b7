/*
 * Shows the signed-in user's orders and reloads them each time the page becomes active.
 * HandleIsActiveTrue fetches the list with the login token, turns each JSON item into an Order
 * with localized labels and display flags, and replaces Orders. Cancel sends a cancel request for
 * one order and then reloads the list through the same handler. ShareFB captures a screenshot,
 * requests a share link and navigates to CustomerPage with that link as "url". The constructor
 * attaches both IsActiveChanged handlers and Destroy detaches them.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace BelveVel.ViewModels
{
    public class SearchPageViewModel : ChildViewModelBase
    {
        private ObservableCollection<Order> orders;
        /// <summary>
        /// The list is always replaced with a new collection, never changed in place, so bindings
        /// see one change per load.
        /// </summary>
        public ObservableCollection<Order> Orders
        {
            get => orders;
            set => SetProperty(ref orders, value);
        }


        /// <summary>
        /// Set by CaptureScreenshot. ShareFB stops if it is still null after the capture.
        /// </summary>
        private ImageSource shareImage;

        public DelegateCommand<string> ShareFBCommand { get; }
        public SearchPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // IsActiveChanged fires on activation and on deactivation. HandleIsActiveTrue returns
            // early when the page is inactive, so the list reloads on every activation.
            IsActiveChanged += HandleIsActiveTrue;
            IsActiveChanged += HandleIsActiveFalse;
            CancelCommand = new DelegateCommand<int?>(Cancel);
            ShareFBCommand = new DelegateCommand<string>(ShareFB);
        }

        private void HandleIsActiveFalse(object sender, EventArgs e)
        {
            bool b = IsActive;
        }

        /// <summary>
        /// A null id makes id.Value throw. Like a failed request, that exception is caught and its
        /// message is shown.
        /// </summary>
        private async void Cancel(int? id) 
        {
            try
            {
                using (UserDialogs.Instance.Loading("讀取中....", null, null, true, null))
                {
                    int orderId = id.Value;
                    int memberId = AppData.MemberID;
                    string login_token = AppData.LoginToken;
                    DataService service = new DataService();
                    var result = await service.CancelOrderAsync(memberId, orderId, login_token, AppData.Version);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Reloads the list by calling the activation handler directly. It
                            // still does nothing if the page is inactive at this moment.
                            HandleIsActiveTrue(null, null);
                        }
                        else
                        {
                            await DisplayAlertAsync("1", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("1", ex.Message);
            }
        }
        public DelegateCommand<int?> CancelCommand { get; }
        private async void HandleIsActiveTrue(object sender, EventArgs e)
        {
            if (!IsActive) return;
            try
            {
                using (UserDialogs.Instance.Loading("讀取中....", null, null, true, null))
                {
                    DataService service = new DataService();
                    var result = await service.LoadOrderListAsync(AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var temps = new List<Order>();
                            // If data is not a JArray, no Orders are assigned, no alert is shown,
                            // and control reaches the final return with the old list kept.
                            var a = result.data as JArray;
                            if (a != null)
                            {
                                foreach (var b in a)
                                {
                                    // A missing "id" becomes 0, and the string fields allow
                                    // missing keys. The non-nullable casts, such as Amount, Rate
                                    // and StatusKey, throw on a missing or null value, which
                                    // aborts the whole load into the catch and keeps the old list.
                                    // TransferTime and PaymentMode allow null.
                                    Order order = new Order()
                                    {
                                        id = b["id"] != null ? Convert.ToInt32(b["id"]) : 0,
                                        Amount = (int)b["Amount"],
                                        BankAccount = b["BankAccount"]?.ToString(),
                                        BankName = b["BankName"]?.ToString(),
                                        Currency = b["Currency"]?.ToString(),
                                        login_token = b["login_token"]?.ToString(),
                                        OrderNo = b["OrderNo"]?.ToString(),
                                        PinCode = b["PinCode"]?.ToString(),
                                        Rate = (double)b["Rate"],
                                        RecipientId = (int)b["RecipientId"],
                                        RecipientName = b["RecipientName"]?.ToString(),
                                        ServiceCharge = (int)b["ServiceCharge"],
                                        Status = b["Status"]?.ToString(),
                                        TotalAmount = (int)b["TotalAmount"],
                                        TransferAmount = (double)b["TransferAmount"],
                                        TransferTime = (DateTime?)b["TransferTime"],
                                        Text90 = Language.GetString("90"),
                                        Text91 = Language.GetString("91"),
                                        Text92 = Language.GetString("92"),
                                        Text93 = Language.GetString("93"),
                                        Text94 = Language.GetString("94"),
                                        Text95 = Language.GetString("95"),
                                        ShowButtonName = Language.GetString("46"),
                                        Password = b["Password"]?.ToString(),
                                        PaymentType = (int)b["PaymentType"],
                                        PaymentMode = (int?)b["PaymentMode"],
                                        ShowPassword = false,
                                        StatusKey = (int)b["StatusKey"],
                                    };
                                    // The password is shown only for payment type 1 once the
                                    // status key is at least 1. For example, type 1 with key 2
                                    // shows it, and type 1 with key 0 hides it.
                                    if (order.PaymentType == 1 && order.StatusKey >= 1)
                                    {
                                        order.ShowPassword = true;
                                    }
                                    // The action button is shown only for status key 0.
                                    order.IsShowButton = order.StatusKey == 0;
                                    temps.Add(order);
                                }
                                Orders = new ObservableCollection<Order>(temps);
                                return;
                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("錯誤", result.message, "確認");
                            return;
                        }
                    }
                    else
                    {
                        await DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }


        /// <summary>
        /// An empty id stops the share before anything runs. The share request itself is sent with
        /// two empty strings, and the returned data is passed to CustomerPage as "url".
        /// </summary>
        private async void ShareFB(string id) 
        {           
            if (String.IsNullOrEmpty(id)) return;
            await CaptureScreenshot();
            if (shareImage == null) return;

            DataService service = new DataService();

            try
            {
                var result = await service.FBShareAsync("", "");
                if (result == null)
                {
                    await DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
                    return;
                }
                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("url", result.data);
                await NavigationService.NavigateAsync("CustomerPage", navigationParameters);
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }

        /// <summary>
        /// Opens the screenshot stream once, and the image source's factory returns that same
        /// stream instance.
        /// </summary>
        private async System.Threading.Tasks.Task CaptureScreenshot()
        {
            var screenshot = await Xamarin.Essentials.Screenshot.CaptureAsync();
            var stream = await screenshot.OpenReadAsync();
            shareImage = ImageSource.FromStream(() => stream);
        }

        /// <summary>
        /// Only sets HasInitialized on the first call; later calls return immediately.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (HasInitialized)
            {
                return;
            }

            HasInitialized = true;
        }

        /// <summary>
        /// Detaches both handlers so activation changes no longer trigger loads after the page is
        /// destroyed.
        /// </summary>
        public override void Destroy()
        {
            IsActiveChanged -= HandleIsActiveTrue;
            IsActiveChanged -= HandleIsActiveFalse;
        }
    }
}
