/*
 * Offers the payment methods for the order in AppData.Order. The constructor sets each ShowPayment
 * flag from AppData only when an order exists; otherwise all flags keep their initial true. It
 * also hides the Syralor option when SyralorEdda is 0. On navigation to the page, a pincode is
 * requested for the order, and a server error only shows an alert. The commands then open
 * PHPPincodePage with types 1 to 5, PHPBarcodePage with a URL built from the order number, or
 * SyralorWebPage after fetching a payment URL and authorization.
 */
using System;
using System.Text;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Net;
using SkiaSharp;
using Newtonsoft.Json.Linq;
using BelveVel.Service;
using BelveVel.Models;

namespace BelveVel.ViewModels.New.Philippines
{
    public class MarketPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Texts are read once from Language when the view model is created.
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
        /// <summary>
        /// Each ShowPayment flag starts true. The constructor makes it false unless the matching
        /// AppData value is exactly 1, and does so only when an order exists.
        /// </summary>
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

        /// <summary>
        /// The flags are set here, before OnNavigatedTo, so the page shows the right options as
        /// soon as it binds.
        /// </summary>
        public MarketPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Tap3Command = new DelegateCommand(Tap3);
            Tap4Command = new DelegateCommand(Tap4);
            Tap5Command = new DelegateCommand(Tap5);
            Tap1Command = new DelegateCommand(Tap1);
            Tap2Command = new DelegateCommand(Tap2);
            Tap6Command = new DelegateCommand(Tap6);
            SyralorCommand = new DelegateCommand(Syralor);


            if (AppData.Order != null)
            {
                var order = AppData.Order;
                ShowPayment1 = AppData.ShowPayment1 == 1;
                ShowPayment2 = AppData.ShowPayment2 == 1;
                ShowPayment3 = AppData.ShowPayment3 == 1;
                ShowPayment4 = AppData.ShowPayment4 == 1;
                ShowPayment5 = AppData.ShowPayment5 == 1;
                ShowPayment6 = AppData.ShowPayment6 == 1;
                ShowPayment7 = AppData.ShowPayment7 == 1;


                
            }

            // The Syralor option is hidden only when SyralorEdda is exactly 0.
            if(AppData.SyralorEdda == 0)
            {
                ShowSyralor = false;
            }


        }

        /// <summary>
        /// LoadData is awaited, so its exceptions are reported by this catch.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                await LoadData();
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Requires AppData.Order. When it is null, the call throws, and OnNavigatedTo reports the
        /// error through ErrorNotice.
        /// </summary>
        async Task LoadData()
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data6Service dataService6 = new Data6Service();
                Result result = await dataService6.CreatePincodeAsync(AppData.Order.OrderNo);

                if (result != null)
                {
                    // A success code shows nothing and the user stays on the page. Any other code
                    // shows the server message.
                    if(result.code != "0000")
                    {
                        await DisplayAlertAsync("Error", result.message);
                    }
                }
                else
                {
                    await DisplayAlertAsync("Error", "System Error");
                }
            }
        }

        async void Tap()
        {
            if (Device.RuntimePlatform == "iOS")
            {

                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPPincodePage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/PHPPincodePage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/PHPPincodePage");
            }
        }

        /// <summary>
        /// Tap1 to Tap5 differ only in the type query value. Prism passes "type" to PHPPincodePage
        /// as a navigation parameter.
        /// </summary>
        async void Tap1()
        {
            await NavigationService.NavigateAsync("PHPPincodePage?type=1");
        }

        async void Tap2()
        {
            await NavigationService.NavigateAsync("PHPPincodePage?type=2");
        }

        async void Tap3()
        {
            await NavigationService.NavigateAsync("PHPPincodePage?type=3");
        }

        async void Tap4()
        {
            await NavigationService.NavigateAsync("PHPPincodePage?type=4");
        }

        async void Tap5()
        {
            await NavigationService.NavigateAsync("PHPPincodePage?type=5");
        }

        async void Tap6()
        {
            // For an order number "A1" this gives GarbeviaPaymentUrl + "/TSIB/?no=A1". A null
            // Order throws here, and the exception is not caught in this method.
            AppData.ViewURL = AppData.GarbeviaPaymentUrl + "/TSIB/?no=" + AppData.Order.OrderNo;
            AppData.From = "ATM";
            await NavigationService.NavigateAsync("PHPBarcodePage");
        }
        async void Syralor()
        {
            // LoadPaymentWeb catches its own exceptions, so this async void wrapper surfaces no
            // errors.
            await LoadPaymentWeb();
        }

        /// <summary>
        /// Fetches a Syralor payment URL and an authorization value for the order, stores both in
        /// AppData, and opens SyralorWebPage.
        /// </summary>
        async Task LoadPaymentWeb()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    SyralorService dataService = new SyralorService();
                    string no = AppData.Order.OrderNo;

                    Result result = await dataService.PaymentWebAsync(no);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // When data is not a JObject, it is null, and the indexer below throws
                            // into the catch.
                            var data = result.data as JObject;

                            AppData.ViewURLAuthorization = data["Authorization"]?.ToString();
                            AppData.ViewURL = data["url"]?.ToString();

                            if (Device.RuntimePlatform == "iOS")
                            {
                                // Navigation happens only when both values were returned.
                                // Otherwise the method ends with no message.
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {
                                    // iOS 12 pushes the page relative, other iOS versions use an
                                    // absolute route, and Android always pushes it relative.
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
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "error");
                    }

                }

            }
            catch (Exception ex)
            {
                // Any exception, including a null Order, ends here, with the Language text "4" as
                // the title.
                await DialogService.DisplayAlertAsync(Language.GetString("4"), ex.Message, "Ok");
            }
        }

    }

}
