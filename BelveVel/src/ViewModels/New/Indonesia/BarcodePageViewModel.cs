/*
 * Shows a payment barcode whose URL comes from AppData.ViewURL at construction, or from a "url"
 * navigation parameter when one is passed. The constructor clears ViewURL, consumes an "ATM" From
 * marker to switch the title, and blocks screenshots. Close clears the shared order and opens the
 * main page.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class BarcodePageViewModel : ViewModelBase
    {
        private string url;
        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }
        public DelegateCommand CloseCommand { get; }
        public BarcodePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            CloseCommand = new DelegateCommand(Close);
            Url = AppData.ViewURL;
            
            AppData.ViewURL = null;
            Title = "Barcode Pembayaran";
            if (AppData.From == "ATM")
            {
                AppData.From = "";
                this.Title = "Bayar lewat ATM";
            }
            DependencyService.Get<ISystemService>().LockScreenshot();
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // A "url" parameter takes priority; without one, the value from ViewURL stays.
            Url = parameters["url"]?.ToString() ?? Url;
        }
        private async void Close()
        {
            AppData.Order = null;
            await NavigationService.NavigateAsync("IDRMainPage");
        }

    }
}
