/*
 * Entry page for the Indonesian flow. It offers login, registration (via ConsentPage) and language
 * selection, and it loads the NTD to IDR rate into Line5 on every arrival. Line1 to Line4 are
 * never set here. After the rate loads, a pending discount or promo in AppData sends the user
 * straight to the login page.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class ExchangePageViewModel : ViewModelBase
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

        public DelegateCommand LoginCommand { get; }
        public DelegateCommand RegisterCommand { get; }
        public DelegateCommand LangCommand { get; }

        public ExchangePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            LoginCommand = new DelegateCommand(Login);
            RegisterCommand = new DelegateCommand(Register);
            LangCommand = new DelegateCommand(Lang);
        }

        private async void Login()
        {
            await NavigationService.NavigateAsync("IDRLoginPage");
        }
        private async void Register()
        {
            await NavigationService.NavigateAsync("ConsentPage");
        }
        private async void Lang()
        {
            await NavigationService.NavigateAsync("LangPage");
        }

        /// <summary>
        /// Runs on every arrival, so the rate is fetched again each time the page is shown.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var dataService = new DataService();
                    var result = await dataService.LoadRateAsync("IDR");
                    if (result != null && result.code == "0000")
                    {
                        // The explicit double cast throws if data is not numeric, and the catch
                        // below reports it. For example, 550.5 gives "1 NTD = 550.5 IDR".
                        var m = (double)result.data;
                        Line5 = string.Format("1 NTD = {0} IDR", m); 
                    }
                    else
                        Line5 = "System Error";
                    // This check runs even when the rate failed to load, so the redirect does not
                    // depend on the rate.
                    if (AppData.HasDiscount || AppData.PromoID != 0)
                    {
                        await NavigationService.NavigateAsync("IDRLoginPage");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message,NavigationService);
            }
        }
    }
}
