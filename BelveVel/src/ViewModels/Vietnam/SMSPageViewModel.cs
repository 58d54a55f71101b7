/*
 * Handles the SMS verification step: it shows the phone number held in AppData.Phone, checks the
 * code the user types, can ask for the code to be resent, and can replace the phone number on
 * record. Each action calls a service method behind a loading dialog and treats result code "0000"
 * as success. Other codes show result.message, a null result shows "System Error", and exceptions
 * go to ErrorNotice.Notice_Guest. AppData.Phone is the shared value: resend and update read it,
 * and a successful update overwrites it and rebuilds PhoneMsg.
 */
using System;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.Vietnam
{
    public class SMSPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Verification code bound from the page; Check reads it.
        /// </summary>
        private string sms;
        public string SMS
        {
            get { return sms; }
            set { SetProperty(ref sms, value); }
        }

        private string phoneMsg;
        public string PhoneMsg
        {
            get { return phoneMsg; }
            set { SetProperty(ref phoneMsg, value); }
        }

        /// <summary>
        /// New phone number typed by the user; it is cleared after a successful update.
        /// </summary>
        private string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        public DelegateCommand CheckCommand { get; }
        public DelegateCommand ReSendCommand { get; }
        public DelegateCommand UpdateCommand { get; }

        public SMSPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // Built once from AppData.Phone at construction; Update rebuilds the same text after
            // changing the number, so the two strings must be kept in step.
            PhoneMsg = " Đây là số điện thoại bạn vừa sử dụng để đăng ký: " + AppData.Phone + ". Nếu số điện thoại này không chính xác vui lòng nhập lại phía dưới, để có thể nhận được mã xác nhận gửi qua tin nhắn điện thoại";
            CheckCommand = new DelegateCommand(Check);
            ReSendCommand = new DelegateCommand(ReSend);
            UpdateCommand = new DelegateCommand(Update);
        }

        private async void Check()
        {
            // A null or empty code stops before any service call, but whitespace-only input is
            // still sent to the server.
            if (String.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("1", "Xin nhập mã xác nhận được gửi qua tin nhắn điện thoại. Thời hạn sử dụng mã: 5 phút");
                return;
            }

            Data3Service _dataService = new Data3Service();

            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // Passes the backing field sms, which holds the same value as SMS, together
                    // with the session, device and language values from AppData.
                    Result result = await _dataService.VerifyAsync(sms, AppData.LoginToken, AppData.ChangePhone, AppData.DeviceID, AppData.Language);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Success resets AppData.DeviceStatus to 0 before any dialog is shown.
                            AppData.DeviceStatus = 0;

                            // The four-argument DisplayAlertAsync returns a bool; when it is true
                            // a second alert follows, and in both cases navigation to
                            // VNDExchangePage continues.
                            if (await DisplayAlertAsync("1", "251", "128", "129"))
                            {
                                await DisplayAlertAsync("1", "252");
                            }

                            await NavigationService.NavigateAsync("VNDExchangePage");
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
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }

        private async void ReSend()
        {
            // Resend goes through DataService, not Data3Service, and sends the number currently in
            // AppData.Phone with the device token.
            DataService _dataService = new DataService();

            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    Result result = await _dataService.ReSendSMS(AppData.Phone, AppData.DeviceToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Success is reported through DialogService directly, with an explicit
                            // Ok button, instead of the base helper.
                            await DialogService.DisplayAlertAsync("Cảnh báo", 
                                "Mã xác nhận đã được gửi lại thành công. Vui lòng kiểm tra tin nhắn điện thoại của bạn",
                                "Ok");
                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", result.message);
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
                await ErrorNotice.Notice_Guest(DialogService, "Thất bại", ex.Message, NavigationService);
            }
        }

        private async void Update()
        {
            Data3Service _dataService = new Data3Service();

            try
            {
                // Validation sits inside the try, so a failing dialog here is also routed to
                // Notice_Guest.
                if (String.IsNullOrEmpty(Phone))
                {
                    await DisplayAlertAsync("1", "Xin nhập số điện thoại của bạn");
                    return;
                }

                // Only the length is checked: 0912345678 (10 characters) passes and 091234567 (9)
                // is rejected, while longer strings and strings of 10 or more non-digit characters
                // also go on to the server.
                if (Phone.Length < 10)
                {
                    await DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác. Số điện thoại gồm 10 chữ số. Ví dụ: 0912345678");
                    return;
                }

                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // The old number from AppData.Phone and the new one from Phone are both sent,
                    // so AppData.Phone must not be overwritten before this call.
                    Result result = await _dataService.UpdatePhoneAsync(AppData.Phone, Phone, AppData.LoginToken, AppData.DeviceID, AppData.Language);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // AppData.Phone is updated first so that the rebuilt PhoneMsg shows
                            // the new number and later ReSend calls use it.
                            AppData.Phone = Phone;
                            PhoneMsg = " Đây là số điện thoại bạn vừa sử dụng để đăng ký: " + AppData.Phone + ". Nếu số điện thoại này không chính xác vui lòng nhập lại phía dưới, để có thể nhận được mã xác nhận gửi qua tin nhắn điện thoại";

                            await DialogService.DisplayAlertAsync("Cảnh báo", 
                                "Mã xác nhận đã được gửi lại thành công. Vui lòng kiểm tra tin nhắn điện thoại của bạn",
                                "Ok");

                            // Clearing the entry leaves the input empty for any further change.
                            Phone = "";
                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", result.message);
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
                await ErrorNotice.Notice_Guest(DialogService, "Thất bại", ex.Message, NavigationService);
            }
        }
    }
}
