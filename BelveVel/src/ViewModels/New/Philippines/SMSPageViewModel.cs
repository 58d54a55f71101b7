/*
 * Backs a verification screen that shows the registered mobile number from AppData.Phone, sends
 * the code the user typed for checking, asks the server to resend a code, and replaces the
 * registered number. Each of the three commands calls a service and keeps a loading indicator up
 * for the whole exchange, including the alerts that follow. Each treats code "0000" as success, a
 * null result as a system error and a thrown exception as a guest error notice. Update writes the
 * new number back to AppData.Phone, which ReSend reads, so a resend after a successful update goes
 * to the new number.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.New.Philippines
{
    public class SMSPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Verification code typed by the user; Check refuses to call the server while it is null
        /// or empty.
        /// </summary>
        private string sms;
        public string SMS
        {
            get => sms;
            set => SetProperty(ref sms, value);
        }
        /// <summary>
        /// Text naming the registered number; built in the constructor and rebuilt by Update after
        /// the server accepts a new number.
        /// </summary>
        private string phoneMsg;
        public string PhoneMsg
        {
            get => phoneMsg;
            set => SetProperty(ref phoneMsg, value);
        }
        /// <summary>
        /// Replacement number typed by the user; Update validates it and clears it once the server
        /// accepts it.
        /// </summary>
        private string phone;
        public string Phone
        {
            get => phone;
            set => SetProperty(ref phone, value);
        }

        public DelegateCommand CheckCommand { get; }
        public DelegateCommand ReSendCommand { get; }

        public DelegateCommand UpdateCommand { get; }
        public SMSPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // AppData.Phone is read once here, so this text only changes again when Update
            // rebuilds it.
            PhoneMsg = "The mobile no. you registered is : "+AppData.Phone+". If it is incorrect, please enter the correct mobile no. below so that you will be able to receive a verification code via sms.";
            CheckCommand = new DelegateCommand(Check);
            ReSendCommand = new DelegateCommand(ReSend);
            UpdateCommand = new DelegateCommand(Update);
        }

        /// <summary>
        /// Sends the code with the login token, AppData.ChangePhone, the device ID and the
        /// language; on success sets AppData.DeviceStatus to 0 and moves to PHPExchangePage.
        /// </summary>
        private async void Check()
        {
            // Checked before the try block and the loading indicator, so an empty code only shows
            // the warning.
            if (string.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("Warning","Please enter the vertification code sent via SMS message, and is valid for only 5 minutes");
                return;
            }
            Data3Service dataService = new Data3Service();
            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    Result res = await dataService.VerifyAsync(SMS, AppData.LoginToken, AppData.ChangePhone, AppData.DeviceID, AppData.Language);
                    if (res != null)
                    {
                        if (res.code == "0000")
                        {
                            AppData.DeviceStatus = 0;
                            // The answer to this confirmation only decides whether the second
                            // alert appears; the navigation below runs either way.
                            if (await DisplayAlertAsync("1", "251", "128", "129"))
                            {
                                await DisplayAlertAsync("1", "252");
                            }
                            await NavigationService.NavigateAsync("PHPExchangePage");
                        }
                        else
                        {
                            await DisplayAlertAsync("2", res.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }
        /// <summary>
        /// Uses DataService rather than Data3Service and identifies the user by AppData.Phone and
        /// AppData.DeviceToken instead of the login token.
        /// </summary>
        private async void ReSend()
        {
            DataService dataService = new DataService();
            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    Result res = await dataService.ReSendSMS(AppData.Phone, AppData.DeviceToken);
                    if (res != null)
                    {
                        if (res.code == "0000")
                        {
                            await DialogService.DisplayAlertAsync("Warning", "Resend your verification code, please check your SMS inbox immediately.", "Ok");
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("Error", res.message, "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Failed", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice_Guest(DialogService, "Failed", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Checks run in order: empty, shorter than 10 characters, identical to the registered
        /// number. For example "091234567" (9 characters) stops at the length check, while
        /// "09123456789" passes it and reaches the server only if it differs from AppData.Phone.
        /// </summary>
        private async void Update()
        {
            Data3Service dataService = new Data3Service();
            try
            {
                if (string.IsNullOrEmpty(Phone))
                {
                    await DisplayAlertAsync("Failed", "Please enter the correct phone number");
                    return;
                }
                // Only the length is tested here; any 10 or more characters pass, digits or not.
                if (Phone.Length < 10)
                {
                    await DisplayAlertAsync("1", "Please enter the correct Phone (09123456789)");
                    return;
                }
                if (AppData.Phone == Phone)
                {
                    await DisplayAlertAsync("Failed", "The phone number you enter is the same  as your registered phone number, please check it again");
                    return;
                }
                // Validation runs before this block, so rejected input never shows the loading
                // indicator.
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    Result res = await dataService.UpdatePhoneAsync(AppData.Phone, Phone, AppData.LoginToken, AppData.DeviceID, AppData.Language);
                    if (res != null)
                    {
                        if (res.code == "0000")
                        {
                            // AppData.Phone is updated first so the rebuilt message and any later
                            // ReSend use the new number.
                            AppData.Phone = Phone;
                            PhoneMsg = "The mobile no. you registered is : " + AppData.Phone + ". If it is incorrect, please enter the correct mobile no. below so that you will be able to receive a verification code via sms.";
                            await DialogService.DisplayAlertAsync("Warning", res.message, "Ok");
                            // Cleared only after the alert is dismissed, leaving the field empty
                            // for another entry.
                            Phone = "";
                        }
                        else
                        {
                            await DisplayAlertAsync("Failed", res.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Failed", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice_Guest(DialogService, "Failed", ex.Message, NavigationService);
            }
        }
    }
}
