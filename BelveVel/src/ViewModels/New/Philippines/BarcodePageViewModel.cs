/*
 * Shows a barcode or ATM transfer page for a URL handed over through AppData.ViewURL or a "url"
 * navigation parameter, and blocks screenshots while it is built. The constructor consumes the
 * shared ViewURL and From values so they are not reused later. Close clears the shared order and
 * navigates back to PHPMainPage.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;

namespace BelveVel.ViewModels.New.Philippines
{
    public class BarcodePageViewModel : ViewModelBase
    {
        private string url;

        public string Url { get => url; set => SetProperty(ref url, value); }

        public DelegateCommand CloseCommand { get; }

        public BarcodePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService) 
        {
           
            CloseCommand = new DelegateCommand(Close);
            Url = AppData.ViewURL;
            // ViewURL is set to null as soon as it has been read, so only this page instance uses
            // it.
            AppData.ViewURL = null;
            Title = "Barcode Transfer";
            // A From value of "ATM" switches the title and is then reset to empty. Any other value
            // keeps the barcode title and is left unchanged.
            if(AppData.From == "ATM")
            {
                AppData.From = "";
                Title = "ATM Transfer";
            }
            // Screenshots are locked here. BankAccountPageViewModel unlocks them in its
            // constructor.
            Xamarin.Forms.DependencyService.Get<BelveVel.Service.ISystemService>().LockScreenshot();
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // A "url" navigation parameter overrides the AppData value.
            Url = parameters["url"]?.ToString() ?? Url;
        }


        // 结束按钮
        private async void Close()
        {
            AppData.Order = null; // 清除order
            await NavigationService.NavigateAsync("PHPMainPage");
        }
    }
}
