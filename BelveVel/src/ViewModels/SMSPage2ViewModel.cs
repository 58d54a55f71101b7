/*
 * Drives a page where the user types a received SMS code and either submits it for checking or
 * asks for the SMS again. Each arrival on the page shows an alert. CheckCommand runs Ok, which
 * sends the code through Data3Service; on a "0000" reply it shows another alert and calls Back,
 * which leaves for a page chosen from AppData.Language. ReSendCommand runs ReSend, which asks
 * Data6Service to send the SMS again using AppData.Phone and AppData.LoginToken. Both handlers
 * keep a loading dialog open during the request and turn a null reply or an exception into an
 * alert.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class SMSPage2ViewModel : ViewModelBase
    {
        /// <summary>
        /// Each Text field is read from Language.GetString once, when the instance is built, so a
        /// later language change reaches the view only if the matching setter is called.
        /// </summary>
        string text101 = Language.GetString("101");

        public string Text101
        {
            get { return text101; }
            set { SetProperty(ref text101, value); }
        }
        string text102 = Language.GetString("102");

        public string Text102
        {
            get { return text102; }
            set { SetProperty(ref text102, value); }
        }
        string text103 = Language.GetString("103");

        public string Text103
        {
            get { return text103; }
            set { SetProperty(ref text103, value); }
        }
        string text104 = Language.GetString("104");

        public string Text104
        {
            get { return text104; }
            set { SetProperty(ref text104, value); }
        }
        string text150 = Language.GetString("150");

        public string Text150
        {
            get { return text150; }
            set { SetProperty(ref text150, value); }
        }


        bool isShow = true;
        public bool IsShow
        {
            get { return isShow; }
            set { SetProperty(ref isShow, value); }
        }


        string sms;/// sms text

        public string SMS
        {
            get { return sms; }
            set { SetProperty(ref sms, value); }
        }

        public DelegateCommand CheckCommand { get; }
        public DelegateCommand ReSendCommand { get; }
        public DelegateCommand BackCommand { get; }

        /// <summary>
        /// Only CheckCommand and ReSendCommand are created here. Both wrap async void handlers, so
        /// running a command returns before its request has finished.
        /// </summary>
        public SMSPage2ViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            CheckCommand = new DelegateCommand(Ok);
            ReSendCommand = new DelegateCommand(ReSend);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The base handling runs first; the alert then appears on every navigation to this
            // page, including a return to it.
            base.OnNavigatedTo(parameters);
            await DisplayAlertAsync("1", "187");
        }

        /// <summary>
        /// Chooses the target from AppData.Language: IDR, VND and PHP each map to their exchange
        /// page, and any other value keeps LoginPage.
        /// </summary>
        private async void Back()
        {
            var url = "LoginPage";
            if (AppData.Language == (int)Models.Language.Types.IDR)
                url = "IDRExchangePage";
            if (AppData.Language == (int)Models.Language.Types.VND)
                url = "VNDExchangePage";
            if (AppData.Language == (int)Models.Language.Types.PHP)
                url = "PHPExchangePage";


            // On iOS major version 12, and on every other platform, the name is used as is. Other
            // iOS versions get a leading "/", which Prism treats as an absolute path that replaces
            // the navigation stack. For example, VND on iOS 13 navigates to "/VNDExchangePage".
            if (Device.RuntimePlatform == "iOS")
            {
                if (DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync(url);
                }
                else
                {
                    url = "/" + url;
                    await NavigationService.NavigateAsync(url);
                }
            }
            else
            {
                await NavigationService.NavigateAsync(url);
            }
        }

        private async void Ok()
        {
            // A null or empty code stops here with an alert, and no request is made.
            if (String.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("1", "100");
                return;
            }
            Data3Service data3 = new Data3Service();
            try
            {
                // The loading dialog is disposed on leaving the using block. So it closes on every
                // return path, and it is already closed before the catch shows an exception alert.
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // On this page the third argument is always 2.
                    var result = await data3.VerifyAsync(SMS, AppData.LoginToken, 2, AppData.DeviceID, AppData.Language);
                    if (result != null)
                    {
                        // Only "0000" counts as success. Any other code shows the server's message
                        // under title "2".
                        if (result.code == "0000")
                        {
                            await DisplayAlertAsync("1", "188");
                            Back();
                            return;
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);
                            return;
                        }

                    }
                    {
                        await DisplayAlertAsync("2", "Error");
                        return;
                    }

                }
            }
            catch (Exception e)
            {
                await DisplayAlertAsync("2", e.Message);
            }
        }
        private async void ReSend()
        {
            Data6Service data6 = new Data6Service();
            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // For a non-null reply, the same message is shown under title "1" for "0000"
                    // and under title "2" otherwise.
                    var result = await data6.ReSendSMS(AppData.Phone, AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            await DialogService.DisplayAlertAsync("1", result.message, "Ok");
                            return;
                        }
                        await DialogService.DisplayAlertAsync("2", result.message, "Ok");
                        return;
                    }

                    // Reached only when ReSendSMS returned null.
                    await DialogService.DisplayAlertAsync("2", "Error", "Ok");
                    return;

                }
            }
            catch (Exception e)
            {
                await DialogService.DisplayAlertAsync("2", e.Message, "Ok");
            }
        }
    }
}
