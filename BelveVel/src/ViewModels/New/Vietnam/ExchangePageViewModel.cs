/*
 * Drives a start page that opens login, registration consent or language pages, and on each
 * arrival loads two exchange rates from DataService into two display lines. The constructor sets
 * the current culture to en-US, which governs how the numeric rate is written into Line1, and
 * unlocks screenshots. When AppData shows a pending discount or a non-zero promo id, the page
 * moves on to login once both rates have been loaded.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using System;
using BelveVel.Service;
using BelveVel.Models;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class ExchangePageViewModel : ViewModelBase
    {
        private string line1 = null;
        public string Line1
        {
            get { return this.line1; }
            set
            {
                this.SetProperty(ref this.line1, value);
            }
        }

        private string line2 = null;
        public string Line2
        {
            get { return this.line2; }
            set
            {
                this.SetProperty(ref this.line2, value);
            }
        }

        public DelegateCommand LoginCommand { get; }
        public DelegateCommand RegisterCommand { get; }
        public DelegateCommand LangCommand { get; }

        public ExchangePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.LoginCommand = new DelegateCommand(Login);
            this.RegisterCommand = new DelegateCommand(Register);
            this.LangCommand = new DelegateCommand(Lang);
            // Setting CurrentCulture affects later formatting on the current thread; for example,
            // a rate of 0.5 prints as 0.5 rather than 0,5.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            Xamarin.Forms.DependencyService.Get<ISystemService>().UnlockScreenshot();
        }

        private async void Login()
        {
            await NavigationService.NavigateAsync("VNDLoginPage");
        }

        private async void Register()
        {
            await NavigationService.NavigateAsync("ConsentPage");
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
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {
                    DataService service = new DataService();
                    var result = await service.LoadRateAsync("VND");
                    if (result != null && result.code == "0000")
                    {
                        // The double cast requires numeric data. A non-numeric value throws into
                        // the catch, so Line2 is then never set and no redirect happens.
                        double rate = (double)result.data;
                        this.Line1 = $"1 NTD = {rate} VND";
                    }
                    else
                    {
                        this.Line1 = $"System Error";
                    }

                    // The same result variable is reused for the second rate; each line checks its
                    // own call.
                    result = await service.LoadRateAsync("USD");
                    if (result != null && result.code == "0000")
                    {
                        // The USD rate is printed as the returned text, with no numeric parsing.
                        string rate = result.data?.ToString();
                        this.Line2 = $"1 USD = " + rate + " NTD";
                    }
                    else
                    {
                        this.Line2 = $"System Error";
                    }
                    // The redirect runs inside the loading block, after both lines are set, and
                    // uses OR, so either condition alone is enough.
                    if (AppData.HasDiscount || AppData.PromoID!=0)
                    {
                        await this.NavigationService.NavigateAsync("VNDLoginPage");
                    }

                }
            }
            catch (Exception err)
            {
                await ErrorNotice.Notice(this.DialogService, "Error", err.Message, this.NavigationService);
            }
        }
    }
}
