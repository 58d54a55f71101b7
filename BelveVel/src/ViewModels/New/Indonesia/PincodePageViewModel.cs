/*
 * Shows the payment code and total for the order just created and sends the user to the matching
 * payment guide or barcode page. The constructor reads AppData.Order at once, clears
 * AppData.ViewURL and unlocks screenshots through ISystemService. OnNavigatedTo stores the "type"
 * parameter, which both switches the barcode button on or off and becomes part of the barcode URL.
 * Each store tap funnels into Open, which picks a URL and opens it in WebPage, while Close drops
 * the order and returns to the main page.
 */
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using System;
using System.Text;
using BelveVel.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using BelveVel.Service;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class PincodePageViewModel : ViewModelBase
    {
        private string totalAmount;
        public string TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref this.totalAmount, value); }
        }

        private string pinCode;
        public string PinCode
        {
            get { return pinCode; }
            set { SetProperty(ref this.pinCode, value); }
        }

        private string text48 = Language.GetString("48");
        public string Text48
        {
            get { return text48; }
            set { SetProperty(ref this.text48, value); }
        }

        private string text49 = Language.GetString("49");
        public string Text49
        {
            get { return text49; }
            set { SetProperty(ref this.text49, value); }
        }

        private string text50 = Language.GetString("50");
        public string Text50
        {
            get { return text50; }
            set { SetProperty(ref this.text50, value); }
        }

        private string text51 = Language.GetString("51");
        public string Text51
        {
            get { return text51; }
            set { SetProperty(ref this.text51, value); }
        }

        private string text52 = Language.GetString("52");
        public string Text52
        {
            get { return text52; }
            set { SetProperty(ref this.text52, value); }
        }

        private string text53 = Language.GetString("53");
        public string Text53
        {
            get { return text53; }
            set { SetProperty(ref this.text53, value); }
        }

        private string text147 = Language.GetString("147");
        public string Text147
        {
            get { return text147; }
            set { SetProperty(ref this.text147, value); }
        }

        /// <summary>
        /// Holds the navigation "type" value; Barcode appends it to the barcode path, so it must be
        /// set by OnNavigatedTo before the barcode button is used.
        /// </summary>
        private string type = "";

        private bool showBarcode;
        public bool ShowBarcode
        {
            get { return showBarcode; }
            set { SetProperty(ref this.showBarcode, value); }
        }

        public DelegateCommand CloseCommand { get; }
        public DelegateCommand OkTapCommand { get; }
        public DelegateCommand HilifeTapCommand { get; }
        public DelegateCommand SevenTapCommand { get; }
        public DelegateCommand FamiTapCommand { get; }
        public DelegateCommand WelldoneTapCommand { get; set; }
        public DelegateCommand OpenCommand { get; }
        public DelegateCommand BarcodeCommand { get; set; }


        public PincodePageViewModel(INavigationService navigationService
            , IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = Language.GetString("47");
            CloseCommand = new DelegateCommand(Close);
            // Reads AppData.Order in the constructor, so a null order throws here; the total is
            // shown with a fixed currency suffix.
            TotalAmount = AppData.Order.TotalAmount.ToString() + "元";
            PinCode = AppData.Order.PinCode;
            OkTapCommand = new DelegateCommand(Ok);
            HilifeTapCommand = new DelegateCommand(hilife);
            SevenTapCommand = new DelegateCommand(seven);
            FamiTapCommand = new DelegateCommand(fami);
            WelldoneTapCommand = new DelegateCommand(welldone);
            BarcodeCommand = new DelegateCommand(Barcode);

            // Cleared so a URL from an earlier web page is not left behind; Barcode and Open set
            // it again when they navigate.
            AppData.ViewURL = "";
            DependencyService.Get<ISystemService>().UnlockScreenshot();
        }

        /// <summary>
        /// The barcode button is shown only for types "1", "2" and "3". A missing, empty or other
        /// value, "5" included, leaves it hidden.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A missing "type" key gives null through the ?. operator instead of throwing.
            type = parameters["type"]?.ToString();
            if (!string.IsNullOrEmpty(type))
            {
                if (type == "5")
                {
                    ShowBarcode = false;
                }
                if (type == "1" || type == "2" || type == "3")
                {
                    ShowBarcode = true;
                }
                else
                {
                    ShowBarcode = false;
                }
            }
            else
            {
                ShowBarcode = false;
            }
        }


        /// <summary>
        /// Unlike the iOS branch, other platforms navigate to whatever path AppData.MainURL holds.
        /// </summary>
        async void Close()
        {
            AppData.Order = null;
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                    await NavigationService.NavigateAsync("IDRMainPage");
                else
                    await NavigationService.NavigateAsync("/IDRMainPage");
            }
            else
            {
                await NavigationService.NavigateAsync(AppData.MainURL);
            }
        }

        async private void Barcode()
        {
            // With type "2" and order number N1 the URL is PaymentPageUrl followed by
            // "/barcode2?no=N1".
            string url = $"{AppData.PaymentPageUrl + "/barcode" + type}?no={AppData.Order.OrderNo}";

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("url", url);

            AppData.ViewURL = url;

            await NavigationService.NavigateAsync("IDRBarcodePage", parameters);
        }

        void Ok()
        {
            Open("ok");
        }

        void fami()
        {
            Open("fami");
        }

        void hilife()
        {
            Open("hilife");
        }

        void seven()
        {
            Open("seven");
        }

        private void welldone()
        {
            Open("welldone");
        }

        /// <summary>
        /// The parameter type hides the field of the same name, so this method never reads the
        /// barcode type.
        /// </summary>
        async void Open(string type)
        {
            var ok = AppData.Store1Url;
            var hilife = AppData.Store2Url;
            var fami = AppData.Store3Url;
            var seven = AppData.Store4Url;
            string url = "";
            NavigationParameters parameters = new NavigationParameters();
            if (type == "ok")
            {
                url = ok;
            }
            if (type == "fami")
            {
                url = fami;
            }
            if (type == "hilife")
            {
                url = hilife;
            }
            if (type == "seven")
            {
                url = seven;
            }
            // The guide page is picked by AppData.CountryId, and country 4 is matched by its
            // number, not by a Language.Types value.
            if (type == "welldone")
            {
                if (AppData.CountryId == (int)Models.Language.Types.IDR)
                {
                    url = "https://store-guide-id.example/minimarket-payment";
                }
                if (AppData.CountryId == (int)Models.Language.Types.VND)
                {
                    url = "https://store-guide-vn.example/store-payment.html";
                }
                if (AppData.CountryId == (int)Models.Language.Types.PHP)
                {
                    url = "https://store-guide-ph.example/store-payment";
                }
                if (AppData.CountryId == 4)
                {
                    url = "https://store-guide-th.example/store-payment";
                }
            }
            // An unknown key, or a country with no guide, leaves url empty, so nothing opens.
            if (!string.IsNullOrEmpty(url))
            {
                parameters.Add("url", url);

                AppData.ViewURL = url;

                await NavigationService.NavigateAsync(nameof(Views.WebPage), parameters);
            }
        }
    }
}
