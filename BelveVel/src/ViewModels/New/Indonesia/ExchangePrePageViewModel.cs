/*
 * Shows the current NTD-to-IDR rate on a pre-registration screen and lets registration proceed
 * only after a server location check passes. On each arrival, OnNavigatedTo fetches the IDR rate
 * behind a loading indicator and writes it into Line5. RegisterCommand calls the location check
 * and moves on to the passport scan page only when the answer has code "0000". LangCommand opens
 * the language page.
 */
using RestSharp;
using System;
using System.Text;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Service;
using BelveVel.Models;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class ExchangePrePageViewModel : ViewModelBase
    {
        private string line1;
        public string Line1
        {
            get { return line1; }
            set { SetProperty(ref line1, value); }
        }
        private string line2;
        public string Line2
        {
            get { return line2; }
            set { SetProperty(ref line2, value); }
        }
        private string line3;
        public string Line3
        {
            get { return line3; }
            set { SetProperty(ref line3, value); }
        }

        private string line4;
        public string Line4
        {
            get { return line4; }
            set { SetProperty(ref line4, value); }
        }

        private string line5;
        public string Line5
        {
            get { return line5; }
            set { SetProperty(ref line5, value); }
        }
        /// <summary>
        /// Read from Models.Language once, when the view model is built.
        /// </summary>
        private string txtRegister = Models.Language.GetString("267");
        public string TxtRegister
        {
            get { return txtRegister; }
            set { SetProperty(ref txtRegister, value); }
        }
       
        public DelegateCommand LoginCommand { get; }
        public DelegateCommand RegisterCommand { get; }
        public DelegateCommand LangCommand { get; }

        public ExchangePrePageViewModel(INavigationService navigationService, IPageDialogService dialogService) :
           base(navigationService, dialogService)
        {
            
            RegisterCommand = new DelegateCommand(Register);
            LangCommand = new DelegateCommand(Lang);
        }

        private async void Register()
        {
            PreRegisterService ps = new PreRegisterService();
            // A null response and a non-"0000" code get separate alerts; only code "0000" leads
            // on.
            var rs = await ps.CheckIPLocation();
            if (rs != null)
            {
                if (rs.code == "0000")
                {
                    // The leading slash makes this an absolute Prism navigation, so the scan page
                    // replaces the current navigation stack instead of being pushed onto it.
                    await NavigationService.NavigateAsync("/IDRScanPassportPage");
                }
                else
                {
                    await DialogService.DisplayAlertAsync("Error", rs.message, "Ok");
                }
            }
            else
            {
                await DialogService.DisplayAlertAsync("Error", "IP Error", "Ok");
            }
        }


        private async void Lang()
        {

            await NavigationService.NavigateAsync("LangPage");
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {

            base.OnNavigatedTo(parameters);
            try
            {
                // The loading indicator is disposed when the using block exits, including on the
                // early return after a successful load and when an exception jumps to the catch.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading....", null, null, true))
                {

                    DataService ds = new DataService();
                    var result = await ds.LoadRateAsync("IDR");
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            double rate = (double)result.data;
                            // For example, a rate of 510.5 gives "1 NTD = 510.5 IDR";
                            // string.Format is called without a fixed culture.
                            this.Line5 = string.Format("1 NTD = {0} IDR", rate);
                            return;

                        }
                    }
                    // Reached only when the response is null or its code is not "0000", because
                    // the successful path returned above.
                    this.Line5 = "System Error";
                }
            }
            catch (Exception e)
            {
                // Any failure in the rate request, including the cast of result.data, ends here as
                // an alert with the exception message, and Line5 keeps its previous value.
                await DialogService.DisplayAlertAsync("錯誤", e.Message, "確認");
            }
        }

    }
}
