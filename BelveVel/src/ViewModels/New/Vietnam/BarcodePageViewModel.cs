/*
 * Displays a barcode page whose URL is taken once from AppData.ViewURL, which is then set to null,
 * and asks the platform service to lock screenshots while it is shown. The title starts as a fixed
 * caption and switches to an ATM caption when AppData.From is "ATM"; that flag is then cleared, so
 * the switch applies once. Closing drops any pending AppData.Order and navigates to the main page.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using System;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class BarcodePageViewModel : ViewModelBase
    {
        private string url = null;
        public string Url
        {
            get { return this.url; }
            set
            {
                this.SetProperty(ref this.url, value);
            }
        }



        public DelegateCommand CloseCommand { get; }

        public BarcodePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.CloseCommand = new DelegateCommand(Close);
            this.Url = AppData.ViewURL;
            AppData.ViewURL = null;
            DependencyService.Get<ISystemService>().LockScreenshot();
            this.Title = "Mã vạch đóng tiền";
            if (AppData.From == "ATM")
            {
                AppData.From = "";
                this.Title = "THANH TOÁN BẰNG ATM";
            }
        }


        private async void Close()
        {
            AppData.Order = null;
            await this.NavigationService.NavigateAsync("VNDMainPage");
        }
    }
}
