/*
 * Backs a page that lets the user pick a payment method for the order held in AppData.Order. The
 * constructor creates one command per option and decides which options are visible from AppData
 * flags and the order total. Each time the page is navigated to, it asks Data6Service to create a
 * pincode for the order. Most taps navigate to VNDPincodePage, VNDBarcodePage or VNDQRCodePage.
 * The Syralor tap first fetches a URL and an Authorization value from SyralorService into AppData,
 * and only then opens SyralorWebPage.
 */
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class MarketPageViewModel : ViewModelBase
    {
        string text23 = Language.GetString("23");
        string text24 = Language.GetString("24");
        bool showFamily = true;
        bool showPayment1 = true;
        bool showPayment2 = true;
        bool showPayment3 = true;
        bool showPayment4 = true;
        bool showPayment5 = true;
        bool showPayment6 = true;
        bool showPayment7 = true;
        bool showSyralor = true;
        public string Text23
        {
            get => text23;
            set => SetProperty(ref text23, value);
        }
        public string Text24
        {
            get => text24;
            set => SetProperty(ref text24, value);
        }
        public bool ShowFamily
        {
            get => showFamily;
            set => SetProperty(ref showFamily, value);
        }
        public bool ShowPayment1
        {
            get => showPayment1;
            set => SetProperty(ref showPayment1, value);
        }
        public bool ShowPayment2
        {
            get => showPayment2;
            set => SetProperty(ref showPayment2, value);
        }
        public bool ShowPayment3
        {
            get => showPayment3;
            set => SetProperty(ref showPayment3, value);
        }
        public bool ShowPayment4
        {
            get => showPayment4;
            set => SetProperty(ref showPayment4, value);
        }
        public bool ShowPayment5
        {
            get => showPayment5;
            set => SetProperty(ref showPayment5, value);
        }
        public bool ShowPayment6
        {
            get => showPayment6;
            set => SetProperty(ref showPayment6, value);
        }
        public bool ShowPayment7
        {
            get => showPayment7;
            set => SetProperty(ref showPayment7, value);
        }
        public bool ShowSyralor
        {
            get => showSyralor;
            set => SetProperty(ref showSyralor, value);
        }
        public DelegateCommand TapCommand { get; set; }
        public DelegateCommand Tap1Command { get; set; }
        public DelegateCommand Tap2Command { get; set; }
        public DelegateCommand Tap3Command { get; set; }
        public DelegateCommand Tap4Command { get; set; }
        public DelegateCommand Tap5Command { get; set; }
        public DelegateCommand Tap6Command { get; set; }
        public DelegateCommand Tap7Command { get; set; }
        public DelegateCommand SyralorCommand { get; set; }
        public MarketPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            TapCommand = new DelegateCommand(Tap);
            Tap4Command = new DelegateCommand(Tap4);
            Tap3Command = new DelegateCommand(Tap3);
            Tap5Command = new DelegateCommand(Tap5);
            Tap1Command = new DelegateCommand(Tap1);
            Tap2Command = new DelegateCommand(Tap2);
            Tap6Command = new DelegateCommand(Tap6);
            Tap7Command = new DelegateCommand(Tap7);
            SyralorCommand = new DelegateCommand(Syralor);

            // When AppData.Order is null this block is skipped, so every visibility flag keeps its
            // field default of true.
            if (AppData.Order != null)
            {
                var order = AppData.Order;
                // An option is visible only when its AppData setting is exactly 1; 0, 2 or any
                // other value hides it.
                ShowPayment1 = AppData.ShowPayment1 == 1;
                ShowPayment2 = AppData.ShowPayment2 == 1;
                ShowPayment3 = AppData.ShowPayment3 == 1;
                ShowPayment4 = AppData.ShowPayment4 == 1;
                ShowPayment5 = AppData.ShowPayment5 == 1;
                ShowPayment6 = AppData.ShowPayment6 == 1;
                // Only a value of 0 hides Syralor; any other value leaves it at its default of
                // true.
                if (AppData.SyralorEdda == 0)
                {
                    ShowSyralor = false;
                }
                // Option 7 needs a total of at least 1000 that is also a whole multiple of 100,
                // and then an AppData flag of 1. For example, 1500 passes both checks, 1050 fails
                // the modulo with a remainder of 50, and 900 fails the minimum.
                if (order.TotalAmount >= 1000)
                {
                    if (order.TotalAmount % 100 == 0)
                    {
                        ShowPayment7 = AppData.ShowPayment7 == 1;
                    }
                    else
                    {
                        ShowPayment7 = false;
                    }
                }
                else
                {
                    ShowPayment7 = false;
                }
            }
        }

        /// <summary>
        /// LoadData runs on every navigation to this page, so each visit requests a new pincode for
        /// the current order.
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
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }

        /// <summary>
        /// Needs AppData.Order to be set, because it reads OrderNo without a check. A null order
        /// throws inside the try and is reported by the catch alert.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                // Disposing the loading dialog when the using block exits closes it on every path,
                // including the early return and thrown exceptions.
                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    Data6Service svc = new Data6Service();
                    var res = await svc.CreatePincodeAsync(AppData.Order.OrderNo);
                    if (res != null)
                    {
                        // Any code other than "0000" counts as a failure and its message is shown.
                        // On success nothing further happens here.
                        if (res.code != "0000")
                        {
                            await DisplayAlertAsync("Thất bại", res.message);
                            return;
                        }
                    }
                    else
                    {
                        // A null response is reported through ErrorNotice, which also receives the
                        // navigation service.
                        await ErrorNotice.Notice(DialogService, "Thất bại", "System Error", NavigationService);
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }
        /// <summary>
        /// The navigation form depends on the platform. On iOS major version 12 the page is pushed
        /// onto the current stack. Other iOS versions use the absolute "/VNDPincodePage", which in
        /// Prism resets the stack with that page as root. Other platforms reset the stack to a
        /// NavigationPage that hosts it. Unlike Tap1 to Tap5, no type parameter is passed.
        /// </summary>
        private async void Tap()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDPincodePage");
                }
                else
                {
                    await NavigationService.NavigateAsync($"/VNDPincodePage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync($"/NavigationPage/VNDPincodePage");
            }
        }
        /// <summary>
        /// Tap1 to Tap5 differ only in the type query value, which Prism delivers to the target
        /// page as the navigation parameter "type".
        /// </summary>
        private async void Tap1()
        {
            await NavigationService.NavigateAsync("VNDPincodePage?type=1");
        }
        private async void Tap2()
        {
            await NavigationService.NavigateAsync("VNDPincodePage?type=2");
        }
        private async void Tap3()
        {
            await NavigationService.NavigateAsync("VNDPincodePage?type=3");
        }
        private async void Tap4()
        {
            await NavigationService.NavigateAsync("VNDPincodePage?type=4");
        }
        private async void Tap5()
        {
            await NavigationService.NavigateAsync("VNDPincodePage?type=5");
        }

        private async void Tap6()
        {
            // The URL is built from PaymentPageUrl, the fixed segment "/TSIB/?no=" and the order
            // number. For order number 123 it ends in "/TSIB/?no=123". Both AppData values are
            // written before the navigation starts.
            AppData.ViewURL = $"{AppData.PaymentPageUrl}/TSIB/?no={AppData.Order.OrderNo}";
            AppData.From = "ATM";
            await NavigationService.NavigateAsync("VNDBarcodePage");
        }
        private async void Tap7()
        {
            await NavigationService.NavigateAsync("VNDQRCodePage");
        }
        /// <summary>
        /// Wraps the Task-returning LoadPaymentWeb so it can serve as the DelegateCommand action.
        /// </summary>
        private async void Syralor()
        {
            await LoadPaymentWeb();
        }

        /// <summary>
        /// Asks the service for a payment web URL and its Authorization value. SyralorWebPage opens
        /// only when both are present; otherwise nothing happens.
        /// </summary>
        private async Task LoadPaymentWeb()
        {
            try
            {
                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    SyralorService svc = new SyralorService();
                    // Like LoadData, this reads AppData.Order without a null check. A null order
                    // throws and ends in the catch alert.
                    var p_order_no = AppData.Order.OrderNo;
                    var res = await svc.PaymentWebAsync(p_order_no);
                    if (res != null)
                    {
                        if (res.code == "0000")
                        {

                            // The "as" cast yields null when data is not a JObject. The indexer on
                            // the next line then throws, which ends in the catch alert.
                            var item = res.data as JObject;

                            // The null-conditional ToString turns a missing key into null. That
                            // null later blocks the navigation to SyralorWebPage.
                            AppData.ViewURLAuthorization = item["Authorization"]?.ToString();
                            AppData.ViewURL = item["url"]?.ToString();

                            // The iOS 12 split matches Tap: a relative push on version 12 and an
                            // absolute stack reset on other iOS versions. Other platforms always
                            // push relatively here, unlike Tap.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {
                                    if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync("SyralorWebPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/SyralorWebPage");
                                    }
                                }
                            }
                            else
                            {
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {
                                    await NavigationService.NavigateAsync("SyralorWebPage");
                                }
                            }
                        }
                        else
                        {
                            // A code other than "0000" shows the service message under the title
                            // "2", and the return leaves before any navigation.
                            await DisplayAlertAsync("2", res.message);
                            return;
                        }
                    }
                    else
                    {
                        // A null response gets a fixed "error" message and no navigation.
                        await DisplayAlertAsync("2", "error");
                    }
                }
            }
            catch (Exception ex)
            {
                // The alert title comes from Language.GetString("4"), while the body is the
                // exception message.
                await DialogService.DisplayAlertAsync(Language.GetString("4"), ex.Message, "Ok");
            }
        }
    }
}
