/*
 * Holds the address for a page that has a single close command. The address comes from
 * AppData.ViewURL, or from the "url" navigation parameter when that is present. The constructor
 * also calls LockScreenshot on the platform ISystemService, and Close clears AppData.Order before
 * going to the main page.
 */
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class ShareFBPageViewModel : ViewModelBase
    {
        private string url;
        public string Url
        {
            get { return url; }
            set { this.SetProperty(ref url, value); }
        }

        public Prism.Commands.DelegateCommand CloseCommand { get; }

        public ShareFBPageViewModel(
            Prism.Navigation.INavigationService navigationService,
            Prism.Services.IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            CloseCommand = new Prism.Commands.DelegateCommand(Close);
            Url = AppData.ViewURL;
            // Cleared right after it is read, so a later page does not pick up the same address.
            AppData.ViewURL = null;
            DependencyService.Get<ISystemService>().LockScreenshot();
        }

        public override void OnNavigatingTo(Prism.Navigation.INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Runs after the constructor and replaces the address from AppData. If the "url"
            // parameter is missing, the address from AppData is kept.
            var parameterUrl = parameters["url"]?.ToString();
            if (parameterUrl != null)
                Url = parameterUrl;
        }

        private async void Close()
        {
            AppData.Order = null;
            await NavigationService.NavigateAsync("IDRMainPage");
        }
    }
}
