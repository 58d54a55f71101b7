/*
 * Shows a pending order's pickup pin code and amount, and sends the user on to one of several
 * payment pages. The constructor reads the amount and pin from AppData.Order, so AppData.Order
 * must be set before this view model is built. OnNavigatedTo stores the "type" parameter, which
 * decides whether the barcode option is visible and later becomes part of the barcode URL. Each
 * store command funnels into Open, which resolves a URL and sets AppData.ViewURL before moving to
 * the shared WebPage. Close clears AppData.Order and returns to the main page.
 */
using System;
using System.Text;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class PincodePageViewModel : ViewModelBase
    {
        private string totalAmount;

        private string pinCode;

        private bool showBarcode;
        public string TotalAmount { get => totalAmount; set => SetProperty(ref totalAmount, value); }
        public string PinCode { get => pinCode; set => SetProperty(ref pinCode, value); }

        public string Text48
        {
            get => text48;
            set => SetProperty(ref text48, value);
        }
        public string Text49
        {
            get => text49;
            set => SetProperty(ref text49, value);
        }
        public string Text50
        {
            get => text50;
            set => SetProperty(ref text50, value);
        }
        public string Text51
        {
            get => text51;
            set => SetProperty(ref text51, value);
        }
        public string Text52
        {
            get => text52;
            set => SetProperty(ref text52, value);
        }
        public string Text53
        {
            get => text53;
            set => SetProperty(ref text53, value);
        }
        public string Text147
        {
            get => text147;
            set => SetProperty(ref text147, value);
        }


        public bool ShowBarcode { get => showBarcode; set => SetProperty(ref showBarcode, value); }
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand OkTapCommand { get; }
        public DelegateCommand HilifeTapCommand { get; }
        public DelegateCommand SevenTapCommand { get; }
        public DelegateCommand FamiTapCommand { get; }
        public DelegateCommand OpenCommand { get; }
        public DelegateCommand WelldoneTapCommand { get; set; }
        public DelegateCommand BarcodeCommand { get; set; }

        /// <summary>
        /// Localized labels are fetched once, by key, when the view model is created, and are
        /// exposed through the Text48 to Text147 properties for binding.
        /// </summary>
        private string text48 = Language.GetString("48");
        private string text49 = Language.GetString("49");
        private string text50 = Language.GetString("50");
        private string text51 = Language.GetString("51");
        private string text52 = Language.GetString("52");
        private string text53 = Language.GetString("53");
        private string text147 = Language.GetString("147");
        /// <summary>
        /// Holds the "type" navigation parameter between OnNavigatedTo and Barcode; starts empty so
        /// Barcode never concatenates null before navigation has run.
        /// </summary>
        private string type = "";
        public PincodePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = Language.GetString("47");
            CloseCommand = new DelegateCommand(Close);
            // The amount is shown with a currency suffix appended; for example, a TotalAmount of
            // 300 displays as "300元".
            TotalAmount = AppData.Order.TotalAmount + "元";
            PinCode = AppData.Order.PinCode;
            OkTapCommand = new DelegateCommand(Ok);
            HilifeTapCommand = new DelegateCommand(hilife);
            SevenTapCommand = new DelegateCommand(seven);
            FamiTapCommand = new DelegateCommand(fami);
            WelldoneTapCommand = new DelegateCommand(welldone);
            BarcodeCommand = new DelegateCommand(Barcode);
            // AppData.ViewURL is cleared on arrival and set again only when a web or barcode page
            // is about to open.
            AppData.ViewURL = "";
            DependencyService.Get<ISystemService>().UnlockScreenshot();

        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            type = parameters["type"]?.ToString();
            if (!string.IsNullOrEmpty(type))
            {
                
                if(type == "5")
                {
                    ShowBarcode = false;
                }

                // Only "1", "2" and "3" show the barcode option; "5", any other value, null and
                // empty all leave ShowBarcode false.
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
        /// Dropping AppData.Order first means no later page sees the finished order.
        /// </summary>
        private async void Close()
        {
            AppData.Order = null;
            // On iOS 12 the main page is pushed onto the current stack. Other iOS versions use an
            // absolute path, which replaces the stack. Other platforms also use an absolute path,
            // wrapping the main page in a NavigationPage.
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDMainPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/VNDMainPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/NavigationPage/VNDMainPage");
            }
        }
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
        private async void Barcode()
        {
            // The stored type becomes part of the path; for example, type "2" and order number
            // "A1" give PayhubUrl + "/barcode2?no=A1".
            string url = AppData.PayhubUrl + "/barcode"+ type + "?no=" + AppData.Order.OrderNo;
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("url", url);
            // ViewURL is written before navigating, so it matches the "url" parameter the barcode
            // page receives.
            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("VNDBarcodePage", parameters);
        }
        private async void Tap4()
        {
            string url = AppData.PayhubUrl + "/barcode?no=" + AppData.Order.OrderNo;
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("url", AppData.PayhubUrl + "/barcode?no=" + AppData.Order.OrderNo);
            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("VNDBarcodePage", parameters);
        }
        /// <summary>
        /// The parameter hides the type field, so this method compares store keys, not the page
        /// type received in OnNavigatedTo.
        /// </summary>
        private async void Open(string type)
        {
            string ok = AppData.Store1Url;
            string hilife = AppData.Store2Url;
            string fami = AppData.Store3Url;
            string seven = AppData.Store4Url;
            // Starts empty, so an unknown key leaves it empty and no navigation happens.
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
            if (type == "welldone")
            {
                url = "https://transfer-guide.example/welldone-guide.html";
            }
            // A store whose configured URL is null or empty is skipped in the same way, so its tap
            // does nothing.
            if (!string.IsNullOrEmpty(url))
            {
                parameters.Add("url", url);
                AppData.ViewURL = url;
                await NavigationService.NavigateAsync("WebPage", parameters);
            }
        }

    }
}
