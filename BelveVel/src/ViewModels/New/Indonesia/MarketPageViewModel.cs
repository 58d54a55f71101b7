/*
 * Drives the screen where a payment channel, mostly a minimarket, is chosen for the order in
 * AppData.Order. The constructor decides which channel buttons are visible from AppData flags.
 * Each command then navigates to IDRPincodePage with a type query, or first asks Data6Service to
 * create a pincode (type 2), or opens IDRBarcodePage with a payment URL, or requests a web payment
 * session from SyralorService. Results pass to the next page only through AppData fields such as
 * ViewURL, ViewURLAuthorization and From, so these are set before navigating.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.Views.New;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class MarketPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The text is read from Language once, when the view model is created; later language
        /// changes reach it only through the setter.
        /// </summary>
        private string text23 = Language.GetString("23");
        public string Text23
        {
            get
            {
                return text23;
            }
            set
            {
                SetProperty(ref text23, value);
            }
        }

        private string text24 = Language.GetString("24");
        public string Text24
        {
            get
            {
                return text24;
            }
            set
            {
                SetProperty(ref text24, value);
            }
        }


        /// <summary>
        /// All visibility flags start true, so every option shows unless the constructor turns it
        /// off.
        /// </summary>
        private bool showFamily = true;
        public bool ShowFamily
        {
            get
            {
                return showFamily;
            }
            set
            {
                SetProperty(ref showFamily, value);
            }
        }

        private bool showPayment1 = true;
        public bool ShowPayment1
        {
            get
            {
                return showPayment1;
            }
            set
            {
                SetProperty(ref showPayment1, value);
            }
        }

        private bool showPayment2 = true;
        public bool ShowPayment2
        {
            get
            {
                return showPayment2;
            }
            set
            {
                SetProperty(ref showPayment2, value);
            }
        }

        private bool showPayment3 = true;
        public bool ShowPayment3
        {
            get
            {
                return showPayment3;
            }
            set
            {
                SetProperty(ref showPayment3, value);
            }
        }

        private bool showPayment4 = true;
        public bool ShowPayment4
        {
            get
            {
                return showPayment4;
            }
            set
            {
                SetProperty(ref showPayment4, value);
            }
        }

        private bool showPayment5 = true;
        public bool ShowPayment5
        {
            get
            {
                return showPayment5;
            }
            set
            {
                SetProperty(ref showPayment5, value);
            }
        }

        private bool showPayment6 = true;
        public bool ShowPayment6
        {
            get
            {
                return showPayment6;
            }
            set
            {
                SetProperty(ref showPayment6, value);
            }
        }

        private bool showPayment7 = true;
        public bool ShowPayment7
        {
            get
            {
                return showPayment7;
            }
            set
            {
                SetProperty(ref showPayment7, value);
            }
        }

        private bool showSyralor = true;
        public bool ShowSyralor
        {
            get
            {
                return showSyralor;
            }
            set
            {
                SetProperty(ref showSyralor, value);
            }
        }

        public DelegateCommand Tap3Command { get; set; }
        public DelegateCommand Tap1Command { get; set; }
        public DelegateCommand Tap2Command { get; set; }
        public DelegateCommand Tap5Command { get; set; }
        public DelegateCommand Tap4Command { get; set; }
        public DelegateCommand Tap6Command { get; set; }

        public DelegateCommand SyralorCommand { get; set; }

        public MarketPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // 設定頁面標題
            Title = "Pilih Minimarket untuk melakukan pembayaran";


            Tap3Command = new DelegateCommand(Tap3);
            Tap4Command = new DelegateCommand(Tap4);
            Tap5Command = new DelegateCommand(Tap5);
            Tap1Command = new DelegateCommand(Tap1);
            Tap2Command = new DelegateCommand(Tap2);
            Tap6Command = new DelegateCommand(Tap6);
            SyralorCommand = new DelegateCommand(Syralor);

            // The payment flags are read only when an order exists; without one, all seven buttons
            // keep their default true. Each becomes true only when the matching AppData value is
            // exactly 1.
            if (AppData.Order != null)
            {
                ShowPayment1 = AppData.ShowPayment1 == 1;
                ShowPayment2 = AppData.ShowPayment2 == 1;
                ShowPayment3 = AppData.ShowPayment3 == 1;
                ShowPayment4 = AppData.ShowPayment4 == 1;
                ShowPayment5 = AppData.ShowPayment5 == 1;
                ShowPayment6 = AppData.ShowPayment6 == 1;
                ShowPayment7 = AppData.ShowPayment7 == 1;
            }

            // Only a SyralorEdda value of 0 hides the Syralor button; any other value leaves it
            // shown.
            if (AppData.SyralorEdda == 0)
            {
                ShowSyralor = false;
            }
        }

        /// <summary>
        /// Asks the server to create a pincode for the current order, under a loading dialog; the
        /// call's result is not checked, and AppData.Order must not be null.
        /// </summary>
        private async System.Threading.Tasks.Task LoadData()
        {
            using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                Data6Service service = new Data6Service();
                await service.CreatePincodeAsync(AppData.Order.OrderNo);
            }
        }
        /// <summary>
        /// Opens IDRPincodePage with no type; the other handlers add type=1 to type=5 as a query
        /// string, which Prism passes to the page as a navigation parameter.
        /// </summary>
        private async void Tap()
        {
            await NavigationService.NavigateAsync("IDRPincodePage");
        }
        private async void Tap1()
        {
            await NavigationService.NavigateAsync("IDRPincodePage?type=1");
        }

        private async void Tap2()
        {
            // The pincode is created first, so IDRPincodePage with type 2 opens only after the
            // server call finishes.
            await LoadData();
            await NavigationService.NavigateAsync("IDRPincodePage?type=2");
        }
        private async void Tap3()
        {
            await NavigationService.NavigateAsync("IDRPincodePage?type=3");
        }
        private async void Tap4()
        {
            await NavigationService.NavigateAsync("IDRPincodePage?type=4");
        }
        private async void Tap5()
        {
            await NavigationService.NavigateAsync("IDRPincodePage?type=5");
        }

        private async void Tap6()
        {

            // For order number 123 the address ends in "/pay/?no=123"; it and the From value "ATM"
            // are left in AppData for the barcode page.
            AppData.ViewURL = AppData.PaymentPageUrl + "/pay/?no=" + AppData.Order.OrderNo;
            AppData.From = "ATM";
            await NavigationService.NavigateAsync("IDRBarcodePage");
        }
        private async void Syralor()
        {
            await LoadPaymentWeb();
        }

        /// <summary>
        /// Requests a web payment session for the current order and opens SyralorWebPage only when
        /// the reply carries both a url and an Authorization value.
        /// </summary>
        private async System.Threading.Tasks.Task LoadPaymentWeb()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
                {


                    SyralorService service = new SyralorService();
                    var orderNo = AppData.Order.OrderNo;
                    var ret = await service.PaymentWebAsync(orderNo);
                    if (ret != null)
                    {
                        // "0000" means success; any other code shows the server's message, and a
                        // null reply shows "error".
                        if (ret.code == "0000")
                        {
                            
                            // A missing key gives a null token, so the matching AppData field
                            // becomes null and no navigation happens. A payload that is not a JSON
                            // object makes data null, and the indexer then throws into the catch
                            // below.
                            var data = ret.data as JObject;

                            AppData.ViewURLAuthorization = data["Authorization"]?.ToString();
                            AppData.ViewURL = data["url"]?.ToString();

                            // iOS 12 navigates relatively, later iOS versions absolutely
                            // (resetting the stack), and other platforms relatively.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {
                                    if (DeviceInfo.Version.Major == 12)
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
                            await DisplayAlertAsync("2", ret.message);
                        }


                    }
                    else
                    {
                        await DisplayAlertAsync("2", "error");
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception, from the network or from parsing, is shown with the title from
                // Language string "4".
                await DialogService.DisplayAlertAsync(Language.GetString("4"), exp.Message, "Ok");
            }

        }
    }
}
