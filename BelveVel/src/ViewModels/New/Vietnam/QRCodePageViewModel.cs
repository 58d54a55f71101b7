/*
 * Shows the QR code for the current order and lets the user close the payment flow. On arrival,
 * OnNavigatedTo asks the data service for the QR image by AppData.Order.OrderNo, so an order must
 * be set beforehand. A "0000" code turns the returned data into a data-URL image source. Other
 * codes, a null result and exceptions produce alerts. Close clears the order and resets navigation
 * to the main page, with the same platform branches as the pin code page.
 */
using System;
using System.Text;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using BelveVel.Models;
using BelveVel.Service;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class QRCodePageViewModel : ViewModelBase
    {

        private string totalAmount;
        private string bankName;
        private string bankCode;
        private string bankAccount;
        private string expireDate;
        private DataUrlImageSource imageSource;

        public string TotalAmount
        {
            get => totalAmount;
            set => SetProperty(ref totalAmount, value);
        }
        public string BankName
        {
            get => bankName;
            set => SetProperty(ref bankName, value);
        }

        public string BankCode
        {
            get => bankCode;
            set => SetProperty(ref bankCode, value);
        }


        public string BankAccount
        {
            get => bankAccount;
            set => SetProperty(ref bankAccount, value);
        }


        public string ExpireDate
        {
            get => expireDate;
            set => SetProperty(ref expireDate, value);
        }
        public DataUrlImageSource ImageSource { get => imageSource; set => SetProperty(ref imageSource, value); }
        public DelegateCommand CloseCommand { get; }
        public QRCodePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Language.GetString("47");
            CloseCommand = new DelegateCommand(Close);
            // Screenshots are unlocked as soon as the view model is created, before the QR code
            // has loaded.
            DependencyService.Get<ISystemService>().UnlockScreenshot();
        }
        private async void Close()
        {
            AppData.Order = null;
            // iOS 12 pushes the main page onto the current stack. Other iOS versions and other
            // platforms use absolute paths, which replace the navigation stack.
            if (Device.RuntimePlatform == "iOS")
            {
                if(DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("VNDMainPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("/VNDMainPage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("/NavigationPage/VNDMainPage");
            }
        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                // The loading dialog stays up until the request finishes and is disposed on every
                // exit from the block.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    Data3Service data3 = new Data3Service();
                    // A null AppData.Order throws here, and the exception is reported through
                    // ErrorNotice below.
                    Result result = await data3.GetQRCodeImage(AppData.Order.OrderNo);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // result.data is expected to be a data-URL string. If data is null,
                            // null is passed to the image source.
                            ImageSource = new DataUrlImageSource(result.data?.ToString());
                        }
                        else
                        {
                            // On a failure code the server's own message is shown and the previous
                            // image is left unchanged.
                            await DisplayAlertAsync("Thất bại", result.message);
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Thất bại", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
               await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
            }
        }
    }
}
