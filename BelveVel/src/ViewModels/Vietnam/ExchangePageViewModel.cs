/*
 * Entry screen for the VND flow that shows exchange rates and routes to login, registration or
 * language selection. Construction sets AppData.Language to 2. Each arrival reloads the language
 * strings for language 2 into AppData.LangObjects, then fetches the VND and USD rates into Line1
 * and Line2. It then jumps straight to the login page when AppData has a discount or promo. These
 * steps run in order under one loading dialog, and any exception stops the remaining steps and
 * shows the message in an alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;

namespace BelveVel.ViewModels.Vietnam
{
    public class ExchangePageViewModel : ViewModelBase
    {
        private string line1;

        public string Line1
        {
            get { return this.line1; }
            set { this.SetProperty(ref this.line1, value); }
        }

        private string line2;

        public string Line2
        {
            get { return this.line2; }
            set { this.SetProperty(ref this.line2, value); }
        }

        public DelegateCommand LoginCommand { get; }
        public DelegateCommand RegisterCommand { get; }
        public DelegateCommand LangCommand { get; }
        public ExchangePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
                this.LoginCommand = new DelegateCommand(this.Login);
                this.RegisterCommand = new DelegateCommand(this.Register);
                this.LangCommand = new DelegateCommand(this.Lang);
                // Language 2 is chosen here, matching the id that Load requests from Data3Service.
                AppData.Language = 2;
        }

        private async void Login()
        {
            await NavigationService.NavigateAsync("VNDLoginPage");
        }

        private async void Register()
        {
            await NavigationService.NavigateAsync("VNDScanARCPage");
        }

        private async void Lang()
        {
            await NavigationService.NavigateAsync("LanguagePage");
        }

        /// <summary>
        /// async void override: the try block is the only handler for errors, and Prism does not
        /// wait for this method to finish.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    // Load runs first, so the language list is rebuilt before the rates are
                    // requested. If it throws, the rate lines keep their previous values.
                    await Load();
                    DataService service = new DataService();
                    Result newrate = await service.LoadRateAsync("VND");
                    // Code "0000" means success. Any other code, or a null result, shows "System
                    // Error" for that line only, and the next request still runs.
                    if (newrate != null && newrate.code == "0000")
                    {
                        // Unboxes data to double, so a rate of 800.5 shows as "1 NTD = 800.5 VND".
                        // data of another runtime type throws, and the catch below reports it.
                        double newr = (double)newrate.data;
                        Line1 = string.Format("1 NTD = {0} VND", newr);
                    } else
                    {
                        Line1 = "System Error";
                    }
                    newrate = await service.LoadRateAsync("USD");
                    if (newrate != null && newrate.code == "0000")
                    {
                        // The null-conditional call turns a null data into an empty rate, giving
                        // "1 USD =  NTD" rather than an exception.
                        Line2 = "1 USD = " + newrate.data?.ToString() + " NTD";
                    }
                    else
                    {
                        Line2 = "System Error";
                    }
                    // Runs after both rates are set, while the loading dialog is still open. A
                    // promo ID of 0 counts as no promo.
                    if (AppData.HasDiscount || AppData.PromoID != 0)
                    {
                        await NavigationService.NavigateAsync("VNDLoginPage");
                    }
                }
                
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }
        private async Task Load()
        {
            // The list is replaced before the request, so it stays empty if the call fails or
            // returns a non-"0000" code. A null result throws at the code check, and the caller's
            // catch handles it.
            AppData.LangObjects = new List<LangObject>();
            Data3Service service2 = new Data3Service();
            Result result = await service2.LoadLangDataAsync(2);
            if (result.code == "0000")
            {
                // data must be a JArray. Each item adds one LangObject, and a missing "key" or
                // "value" field becomes null instead of failing.
                foreach (JToken tkj in (JArray)result.data)
                {
                    string key = tkj["key"]?.ToString();
                    string value = tkj["value"]?.ToString();
                    AppData.LangObjects.Add(new LangObject()
                    {
                        key = key,
                        value = value,
                    });
                }
            }
        }
    }
}
