/*
 * Shows the pending order's amount and pin code after a store payment is chosen, and sends the
 * user on to barcode, store or help web pages. The constructor reads AppData.Order once, so that
 * order must be set before the page is built. OnNavigatedTo reads the "type" parameter, uses it to
 * decide whether the barcode option is visible, and keeps it for Barcode to build its URL. The
 * store commands all pass through Open, which picks a URL from AppData, records it in
 * AppData.ViewURL and navigates to WebPage. Close clears the order and payment state in AppData
 * and returns to the main page.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.Views.New.Philippines;
using Rg.Plugins.Popup.Services;
using System;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace BelveVel.ViewModels.New.Philippines
{
    public class PincodePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Localized texts are fetched once, when the view model is created, keyed by id; the
        /// paired Text properties below expose them for binding.
        /// </summary>
        string text48 = Language.GetString("48");
        string text49 = Language.GetString("49");
        string text50 = Language.GetString("50");
        string text51 = Language.GetString("51");
        string text52 = Language.GetString("52");
        string text53 = Language.GetString("53");
        string text147 = Language.GetString("147");

        string totalAmount;
        string pinCode;

        /// <summary>
        /// The navigation "type" parameter saved by OnNavigatedTo; it stays empty until then, so a
        /// Barcode call made before navigation would build a URL with no type suffix.
        /// </summary>
        string type = "";

        public string TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        public string PinCode
        {
            get { return pinCode; }
            set { SetProperty(ref pinCode, value); }
        }

        public string Text48
        {
            get { return text48; }
            set { SetProperty(ref text48, value); }
        }

        public string Text49
        {
            get { return text49; }
            set { SetProperty(ref text49, value); }
        }

        public string Text50
        {
            get { return text50; }
            set { SetProperty(ref text50, value); }
        }

        public string Text51
        {
            get { return text51; }
            set { SetProperty(ref text51, value); }
        }

        public string Text52
        {
            get { return text52; }
            set { SetProperty(ref text52, value); }
        }

        public string Text53
        {
            get { return text53; }
            set { SetProperty(ref text53, value); }
        }

        public string Text147
        {
            get { return text147; }
            set { SetProperty(ref text147, value); }
        }

        bool showBarcode;
        public bool ShowBarcode
        {
            get { return showBarcode; }
            set { SetProperty(ref showBarcode, value); }
        }

        public DelegateCommand CloseCommand { get; }
        public DelegateCommand OkTapCommand { get; }
        public DelegateCommand HilifeTapCommand { get; }
        public DelegateCommand SevenTapCommand { get; }
        public DelegateCommand FamiTapCommand { get; }
        public DelegateCommand OpenCommand { get; }
        public DelegateCommand WelldoneTapCommand { get; set; }
        public DelegateCommand BarcodeCommand { get; set; }

        public PincodePageViewModel(INavigationService navigationService,
    IPageDialogService dialogService) : base(navigationService,dialogService)
        {
            Title = Language.GetString("47");

            this.CloseCommand = new DelegateCommand(Close);

            // The amount is turned into text with ToString and given a fixed currency suffix;
            // AppData.Order must be non-null here or the constructor throws.
            TotalAmount = AppData.Order.TotalAmount.ToString() + "元";
            PinCode = AppData.Order.PinCode;

            OkTapCommand = new DelegateCommand(Ok);
            HilifeTapCommand = new DelegateCommand(hilife);
            SevenTapCommand = new DelegateCommand(seven);
            FamiTapCommand = new DelegateCommand(fami);
            WelldoneTapCommand = new DelegateCommand(welldone);
            BarcodeCommand = new DelegateCommand(Barcode);
            // Reset here so that only a URL chosen from this page is recorded in AppData.ViewURL.
            AppData.ViewURL = "";
            // Asks the platform ISystemService to unlock screenshots for this page.
            DependencyService.Get<ISystemService>().UnlockScreenshot();
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A null value gives a null type, which the else branch below treats the same as an
            // empty one.
            type = parameters["type"]?.ToString();

            if (!string.IsNullOrEmpty(type))
            {
                if (type == "5")
                {
                    ShowBarcode = false;

                }

                // Only types "1", "2" and "3" show the barcode button; any other non-empty value,
                // "5" included, hides it. For example, type "2" sets ShowBarcode to true, and
                // Barcode later requests "/barcode2".
                if (type == "1" || type == "2" || type == "3")
                {
                    ShowBarcode = true;
                }else
                {
                    ShowBarcode = false;
                }
            }
            else {
                ShowBarcode = false;
            }
        }

        private async void Close()
        {

            // All order and payment selections are reset to null or zero before leaving, so the
            // next payment flow starts from a clean AppData.
            AppData.Order = null;
            AppData.PaymentType = 0;
            AppData.PaymentMode = 0;
            AppData.PaymentLevel1 = 0;
            AppData.PaymentLevel2 = 0;
            AppData.MinLimitPrice = 0;

            
            // On iOS with major version 12 the main page is pushed relatively. On other iOS
            // versions the leading slash makes Prism navigate absolutely, replacing the navigation
            // stack with PHPMainPage. Other platforms push it relatively.
            if (Device.RuntimePlatform == "iOS")
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPMainPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/PHPMainPage");
                }
            }
            else {
                await NavigationService.NavigateAsync("PHPMainPage");

            }

        }

        private async void Barcode()
        {

            // Worked example: with type "1" and order number N, the URL is PaymentPageUrl +
            // "/barcode1?no=" + N. The URL is passed as the "url" parameter and also stored in
            // AppData.ViewURL.
            string url = AppData.PaymentPageUrl + "/barcode" + type + "?no=" + AppData.Order.OrderNo;
            NavigationParameters parameters = new NavigationParameters();

            parameters.Add("url", url);

            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("PHPBarcodePage", parameters);
        }

        /// <summary>
        /// Builds the barcode URL without a type suffix and opens PHPBarcodePage with it, recording
        /// it in AppData.ViewURL as Barcode does.
        /// </summary>
        private async void Tap4()
        {
            string url = AppData.PaymentPageUrl + "/barcode?no=" + AppData.Order.OrderNo;
            NavigationParameters parameters = new NavigationParameters();

            parameters.Add("url", AppData.PaymentPageUrl + "/barcode?no=" + AppData.Order.OrderNo);

            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("PHPBarcodePage", parameters);
        }

        /// <summary>
        /// Each store command is a thin wrapper that passes a fixed key to Open.
        /// </summary>
        private void Ok()
        {
            Open("ok");
        }

        private void fami()
        {
            Open("fami");
        }

        private void hilife()
        {
            Open("hilife");
        }

        private void seven()
        {
            Open("seven");
        }

        private void welldone()
        {
            Open("welldone");
        }

        /// <summary>
        /// The parameter shadows the type field, so the keys compared here are store keys, not the
        /// navigation type.
        /// </summary>
        private async void Open(string type)
        {

            // Store keys map to AppData URLs as follows: "ok" to Store1Url, "hilife" to Store2Url,
            // "fami" to Store3Url and "seven" to Store4Url.
            string store1Url = AppData.Store1Url;
            string store2Url = AppData.Store2Url;
            string store3Url = AppData.Store3Url;
            string store4Url = AppData.Store4Url;

            string Url = "";
            NavigationParameters parameters = new NavigationParameters();

            if (type == "ok")
            {

                Url = store1Url;

            }

            if (type == "fami")
            {
                Url = store3Url;
            }

            if (type == "hilife")
            {
                Url = store2Url;
            }

            if (type == "seven")
            {
                Url = store4Url;
            }

            // The help page depends on AppData.CountryId, which is compared against Language.Types
            // values and the literal 4; a country that matches none of them leaves Url empty.
            if (type == "welldone")
            {
                if (AppData.CountryId == (int)Models.Language.Types.IDR)
                {
                    Url = "https://help-id.example/pembayaran-minimarket";
                }

                if (AppData.CountryId == (int)Models.Language.Types.VND)
                {
                    Url = "https://help-vn.example/2727882a-ch7880-c7916a-hagraveng.html";
                }

                if (AppData.CountryId == (int)Models.Language.Types.PHP)
                {
                    Url = "https://help-ph.example/pay-via-store";
                }
                if (AppData.CountryId == 4)
                {
                    Url = "https://help-th.example/blank-9";
                }
            }

            // Nothing happens when no URL was chosen, as with an unknown key or an empty store URL
            // in AppData.
            if (!string.IsNullOrEmpty(Url))
            {
                parameters.Add("url", Url);
                AppData.ViewURL = Url;
                await NavigationService.NavigateAsync("WebPage", parameters);
            }
        }
    }
}
