/*
 * Shows a page for a URL handed over through AppData.ViewURL or a "url" navigation parameter, and
 * returns to the main page when closed.
 */
using System;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class ShareFBPageViewModel : ViewModelBase
    {
        private string url = null;

        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }

        public DelegateCommand CloseCommand { get; }

        public ShareFBPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            CloseCommand = new DelegateCommand(Close);

            // The URL is taken once and cleared, so a later page does not pick up the same value.
            Url = AppData.ViewURL;

            AppData.ViewURL = null;

            Xamarin.Forms.DependencyService.Get<ISystemService>().LockScreenshot();
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // A "url" parameter wins over the AppData value; when it yields null, the value from
            // the constructor stays.
            Url = parameters["url"]?.ToString() ?? Url;
        }

        private async void Close()
        {
            // The current order in AppData is cleared before leaving for the main page.
            AppData.Order = null;
            await NavigationService.NavigateAsync("PHPMainPage");
        }
    }
}
