/*
 * Lets the user submit an SMS code, ask for the SMS again or leave the page, with
 * AppData.ChangePhone sent along as the verify mode. The constructor wires CheckCommand to Ok,
 * ReSendCommand to ReSend and BackCommand to Back, and sets IsShow from ChangePhone. Ok calls
 * Data3Service.VerifyAsync. On a "0000" reply it clears AppData.DeviceStatus, resets ChangePhone
 * from 1 to 0, shows an alert and calls Back, which navigates to a page chosen from
 * AppData.Language. ReSend goes through DataService with AppData.Phone and AppData.DeviceToken.
 * Null replies and exceptions end in alerts.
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
    public class SMSPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each Text field is filled from Language.GetString once per instance, so later language
        /// changes reach the view only if a setter is called.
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

        public SMSPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            CheckCommand = new DelegateCommand(Ok);
            ReSendCommand = new DelegateCommand(ReSend);
            BackCommand = new DelegateCommand(Back);
            // IsShow is set only here, so it reflects ChangePhone as it was when this instance was
            // built: 0 gives true, and any other value gives false.
            IsShow = AppData.ChangePhone == 0;
        }


        /// <summary>
        /// Maps AppData.Language to a page: IDR, VND and PHP each go to their exchange page, and
        /// any other value stays on LoginPage.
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

            // On iOS major version 12, and on non-iOS platforms, the name is used as is. Other iOS
            // versions prefix "/", which makes Prism replace the whole navigation stack. For
            // example, PHP on iOS 14 navigates to "/PHPExchangePage".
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
            // A null or empty code shows an alert and sends nothing.
            if (String.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("1", "100");
                return;
            }
            Data3Service data3 = new Data3Service();
            try
            {
                // Disposing the loading dialog at the end of the using block closes it on every
                // return, and it is already closed before the catch alert appears.
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // The current ChangePhone value is sent as the third argument.
                    var result = await data3.VerifyAsync(SMS, AppData.LoginToken, AppData.ChangePhone, AppData.DeviceID, AppData.Language);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Every successful check clears DeviceStatus. A ChangePhone of 1 is
                            // reset to 0, so the next SMS page built shows IsShow as true and
                            // verifies with 0.
                            AppData.DeviceStatus = 0;
                            if (AppData.ChangePhone == 1)
                            {
                                AppData.ChangePhone = 0;
                                await DisplayAlertAsync("1", "更新電話號碼成功");
                            }
                            else
                            {
                                await DisplayAlertAsync("1", "149");
                            }
                            // Back is an async void method, so navigation starts after the success
                            // alert has been awaited.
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
                // An exception from the request or from an awaited alert inside the try ends here
                // as an alert under title "2".
                await DisplayAlertAsync("2", e.Message);
            }
        }
        private async void ReSend()
        {
            DataService data2 = new DataService();
            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // AppData.DeviceToken is sent with AppData.Phone. The reply message is shown
                    // under title "1" for "0000" and under title "2" for any other code.
                    var result = await data2.ReSendSMS(AppData.Phone, AppData.DeviceToken);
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
