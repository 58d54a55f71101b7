/*
 * Builds the address of the ECPay page for the current order and returns to the main page on
 * cancel. Url is built once in the constructor and built again on navigation with the country
 * parameter "c" added.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System;

namespace BelveVel.ViewModels
{
    public class EcpayPageViewModel : ViewModelBase
    {
        private string url;

        public string Url
        {
            get => url;
            set => SetProperty(ref url, value);
        }
        public DelegateCommand CancelCommand { get; }
        public EcpayPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            CancelCommand = new DelegateCommand(Canceled);            
            Url = AppData.EcpayUrl + "?no=" + AppData.Order.OrderNo;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            int CountryId = parameters.GetValue<int>("c");
            // Replaces the constructor's Url. For example, order number "A1" with c = 2 gives
            // AppData.EcpayUrl + "?no=A1&c=2".
            Url = AppData.EcpayUrl + "?no=" + AppData.Order.OrderNo + "&c=" + CountryId.ToString();
        }

        private async void Canceled()
        {
            await NavigationService.NavigateAsync(AppData.MainURL);
        }
    }
}
