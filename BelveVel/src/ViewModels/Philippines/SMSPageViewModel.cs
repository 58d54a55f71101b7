/*
 * Verifies the SMS code sent to the user and lets them request another code or change the
 * registered phone number. The three commands share AppData.Phone, LoginToken and Language, and
 * Check and Update also send DeviceID, while ReSend sends DeviceToken. A successful Update
 * replaces AppData.Phone and rebuilds PhoneMsg, so a later ReSend goes to the new number. A
 * successful Check sets AppData.DeviceStatus to 0 and then moves to PHPExchangePage.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using Xamarin.Essentials;
using BelveVel.Models;
using BelveVel.ViewModels;
using BelveVel.Service;

namespace BelveVel.ViewModels.Philippines
{
    public class SMSPageViewModel : ViewModelBase
    {
        public string SMS
        {
            get { return sms; }
            set { SetProperty(ref sms, value); }
        }
        string sms;

        public string PhoneMsg
        {
            get { return phoneMsg; }
            set { SetProperty(ref phoneMsg, value); }
        }
        string phoneMsg;

        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }
        string phone;


        public DelegateCommand CheckCommand { get; }

        public DelegateCommand ReSendCommand { get; }
        public DelegateCommand UpdateCommand { get; }

        public SMSPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // The same message template is rebuilt in Update after a phone change, so the two
            // texts must be kept in step.
            PhoneMsg = "The mobile no. you registered is : " + AppData.Phone + ". If it is incorrect, please enter the correct mobile no. below so that you will be able to receive a verification code via sms.";
            CheckCommand = new DelegateCommand(Check);
            ReSendCommand = new DelegateCommand(ReSend);
            UpdateCommand = new DelegateCommand(Update); ;
        }

        /// <summary>
        /// An empty code shows a warning and makes no call. On code "0000", DeviceStatus becomes 0
        /// and a confirmation dialog appears, with a second alert only when the user accepts.
        /// Navigation to PHPExchangePage then happens whether or not the user accepts.
        /// </summary>
        async void Check()
        {
            if (string.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("Warning", "Please enter the vertification code sent via SMS message, and is valid for only 5 minutes");
            }
            else
            {
                Data3Service service = new Data3Service();

                try
                {
                    using (UserDialogs.Instance.Loading("Check...."))
                    {
                        // Reads the backing field, which always holds the same value as SMS, and
                        // sends it with AppData.ChangePhone and the device and language values.
                        var result = await service.VerifyAsync(sms, AppData.LoginToken, AppData.ChangePhone, AppData.DeviceID, AppData.Language);

                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                AppData.DeviceStatus = 0;
                                if (await DisplayAlertAsync("1", "251", "128", "129"))
                                {
                                    await DisplayAlertAsync("1", "252");
                                }

                                await NavigationService.NavigateAsync("PHPExchangePage");
                            }
                            else
                            {
                                await DisplayAlertAsync("2", result.message);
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
                    await ErrorNotice.Notice_Guest(DialogService, ("2"), ex.Message, NavigationService);
                }
            }

        }

        /// <summary>
        /// Asks DataService to send a new code to the currently registered AppData.Phone. A
        /// non-"0000" code shows the server message, and a null reply shows a system error.
        /// </summary>
        async void ReSend()
        {
            DataService service = new DataService();

            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    var result = await service.ReSendSMS(AppData.Phone, AppData.DeviceToken);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            await DialogService.DisplayAlertAsync("Warning", "Resend your verification code, please check your SMS inbox immediately.", "Ok");

                        }
                        else
                        {
                            await DisplayAlertAsync("Error", result.message);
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
                await ErrorNotice.Notice_Guest(DialogService, ("2"), ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Checks run in this order: empty input, fewer than 10 characters, then the same number as
        /// the registered one. For example, "0912345" has 7 characters and is rejected before any
        /// call. The server is asked only when all three pass.
        /// </summary>
        async void Update()
        {
            Data3Service service = new Data3Service();
            try
            {

                if (string.IsNullOrEmpty(Phone))
                {
                    await DisplayAlertAsync("Failed", "Please enter the correct phone number");
                }
                else
                {
                    if (Phone.Length < 10)
                    {
                        await DisplayAlertAsync("1", "Please enter the correct Phone (09123456789)");
                    }
                    else
                    {

                        if (AppData.Phone == Phone)
                        {
                            await DisplayAlertAsync("Failed", "The phone number you enter is the same  as your registered phone number, please check it again");
                            return;
                        }

                        using (UserDialogs.Instance.Loading("Check...."))
                        {
                            var result = await service.UpdatePhoneAsync(AppData.Phone, Phone, AppData.LoginToken, AppData.DeviceID, AppData.Language);

                            if (result != null)
                            {
                                if (result.code == "0000")
                                {
                                    // Only a "0000" reply changes the stored phone. The message is
                                    // then rebuilt from the new value and the input box is
                                    // cleared, so a repeat tap needs a fresh number.
                                    AppData.Phone = Phone;

                                    PhoneMsg = "The mobile no. you registered is : " + AppData.Phone + ". If it is incorrect, please enter the correct mobile no. below so that you will be able to receive a verification code via sms.";

                                    await DialogService.DisplayAlertAsync("Warning", result.message, "Ok");
                                    Phone = "";
                                }
                                else
                                {
                                    await DisplayAlertAsync("2", result.message);
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("Failed", "System Error");
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice_Guest(DialogService, ("2"), ex.Message, NavigationService);
            }
        }





    }
}
