/*
 * A view model for a page that shows an order's total and pin code, with buttons that open store
 * pages in a web view. The constructor reads AppData.Order, so an order must be set before this
 * page is created. Every tap command calls Open with a type string, which picks a URL and
 * navigates to WebPage with it. Close clears the order and returns to a main page chosen by
 * AppData.CountryId.
 */
using System;
using System.Text;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using BelveVel.Models;

namespace BelveVel.ViewModels
{
    public class PincodePageViewModel : ViewModelBase
    {
        /// <summary>
        /// The order total converted to text with a fixed suffix appended.
        /// </summary>
        private string totalAmount;
        public string TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }

        private string pinCode;
        public string PinCode
        {
            get { return pinCode; }
            set { SetProperty(ref pinCode, value); }
        }

        /// <summary>
        /// The Text labels and the title are read from Language once, at construction.
        /// </summary>
        private string text48 = Language.GetString("48");
        public string Text48
        {
            get { return text48; }
            set { SetProperty(ref text48, value); }
        }

        private string text49 = Language.GetString("49");
        public string Text49
        {
            get { return text49; }
            set { SetProperty(ref text49, value); }
        }

        private string text50 = Language.GetString("50");
        public string Text50
        {
            get { return text50; }
            set { SetProperty(ref text50, value); }
        }

        private string text51 = Language.GetString("51");
        public string Text51
        {
            get { return text51; }
            set { SetProperty(ref text51, value); }
        }

        private string text52 = Language.GetString("52");
        public string Text52
        {
            get { return text52; }
            set { SetProperty(ref text52, value); }
        }

        private string text53 = Language.GetString("53");
        public string Text53
        {
            get { return text53; }
            set { SetProperty(ref text53, value); }
        }

        private string text147 = Language.GetString("147");
        public string Text147
        {
            get { return text147; }
            set { SetProperty(ref text147, value); }
        }
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand OkTapCommand { get; }
        public DelegateCommand HilifeTapCommand { get; }
        public DelegateCommand SevenTapCommand { get; }
        public DelegateCommand FamiTapCommand { get; }
        public DelegateCommand OpenCommand { get; }

        public DelegateCommand WelldoneTapCommand { get; set; }


        /// <summary>
        /// If AppData.Order is null, reading TotalAmount throws before any command is created.
        /// ViewURL is cleared so that no URL from an earlier page remains before a store button is
        /// tapped.
        /// </summary>
        public PincodePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Language.GetString("47");
            CloseCommand = new DelegateCommand(Close);
            TotalAmount = AppData.Order.TotalAmount.ToString()+"元";
            PinCode = AppData.Order.PinCode;
            OkTapCommand = new DelegateCommand(Ok);
            HilifeTapCommand = new DelegateCommand(hilife);
            SevenTapCommand = new DelegateCommand(seven);
            FamiTapCommand = new DelegateCommand(fami);
            WelldoneTapCommand = new DelegateCommand(welldone);
            AppData.ViewURL = "";
        }

        /// <summary>
        /// The order is cleared before navigating in every branch. IDR and country id 4 go to
        /// MainURL. PHP first resets the same payment fields that the payment form resets and then
        /// goes to MainURL3. Every other country goes to MainURL2.
        /// </summary>
        private async void Close()
        {
            AppData.Order = null;
            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                await NavigationService.NavigateAsync(AppData.MainURL);
            }
            else if (AppData.CountryId == (int)Models.Language.Types.PHP)
            {
                AppData.PaymentType = 0;
                AppData.PaymentMode = 0;
                AppData.PaymentLevel1 = 0;
                AppData.PaymentLevel2 = 0;
                await NavigationService.NavigateAsync(AppData.MainURL3);
            }
            else if (AppData.CountryId == 4)
            {
                await NavigationService.NavigateAsync(AppData.MainURL);
            }
            else
            {
                await NavigationService.NavigateAsync(AppData.MainURL2);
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
        /// <summary>
        /// The type checks are separate ifs, but at most one can match because the type strings
        /// differ. The mapping is "ok" to Store1Url, "hilife" to Store2Url, "fami" to Store3Url and
        /// "seven" to Store4Url, which is not the order in which the locals are declared.
        /// "welldone" picks a fixed URL by CountryId, and any other country leaves the URL empty.
        /// </summary>
        private async void Open(string type)
        {
            string okUrl = AppData.Store1Url;
            string hilifeUrl = AppData.Store2Url;
            string famiUrl = AppData.Store3Url;
            string sevenUrl = AppData.Store4Url;
            string url = "";
            NavigationParameters p = new NavigationParameters();
           
            if (type == "ok")
            {
                url = okUrl;
            }
            if (type == "fami")
            {
                url = famiUrl;
            }
            if (type == "hilife")
            {
                url = hilifeUrl;
            }
            if (type == "seven")
            {
                url = sevenUrl;
            }
            if(type == "welldone")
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
                     url = "https://store-guide-ph.example/pay-via-store";
                }
                if (AppData.CountryId == 4)
                {
                    url = "https://store-guide-th.example/store-payment";
                }
                    
            }
            // An empty URL, from an unmatched country or from an empty store URL in AppData, means
            // no navigation and leaves ViewURL empty. Otherwise the URL is both passed as the
            // "url" parameter and stored in AppData.ViewURL.
            if (!string.IsNullOrEmpty(url))
            {
                p.Add("url", url);
                AppData.ViewURL = url;
                await NavigationService.NavigateAsync("WebPage", p);
            }
        }
    }
}
