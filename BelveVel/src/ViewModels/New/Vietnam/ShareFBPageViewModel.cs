using BelveVel.Models;
using BelveVel.Service;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using Plugin.Share;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    /// <summary>
    /// Page view model that shows a given URL and blocks screenshots while it is built.
    /// </summary>
    public class ShareFBPageViewModel : ViewModelBase
    {
        private string url;
        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }

        public DelegateCommand CloseCommand { get; }

        public ShareFBPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            CloseCommand = new DelegateCommand(Close);

            // The URL is taken from AppData once and cleared; a "url" navigation parameter then
            // overrides it when present, so a missing parameter keeps the stored URL.
            Url = AppData.ViewURL;
            AppData.ViewURL = null;
            DependencyService.Get<ISystemService>().LockScreenshot();
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            Url = parameters["url"]?.ToString() ?? Url;
        }

        private async void Close()
        {
            AppData.Order = null;
            await NavigationService.NavigateAsync("VNDMainPage");
        }
    }
}
