/*
 * Copies the chosen currency and a payment-type code into AppData and then returns to the previous
 * page.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;

namespace BelveVel.ViewModels
{
    public class CurrencyPopupPageViewModel : ViewModelBase
    {
        public string Currency { get { return currency; } set { SetProperty(ref currency, value); } }
        public string PaymentType { get { return paymentType; } set { SetProperty(ref paymentType, value); } }

        public DelegateCommand BackCommand { get; }

        string currency;
        string paymentType;

        public CurrencyPopupPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(OnNavigateBackCommandExecuted);
        }

        async void OnNavigateBackCommandExecuted()
        {
            AppData.Currency = Currency;
            AppData.PaymentType = 0;
            // The three labels map to 1, 2 and 3 by exact match; any other text, or none, leaves
            // 0. Currency is stored unchecked, even when empty.
            if (PaymentType == "臨櫃取款") AppData.PaymentType = 1;
            if (PaymentType == "到帳戶") AppData.PaymentType = 2;
            if (PaymentType == "到戶") AppData.PaymentType = 3;
            await NavigationService.GoBackAsync();
        }

    }
}
