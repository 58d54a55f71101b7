/*
 * View model for a phone-verification page. It shows the registered number, checks a texted code,
 * asks for the code to be sent again, or replaces the number. Its three commands share state
 * through static AppData values: the phone number, login token, device identifiers and language.
 * Each command shows a loading indicator around one service call and treats code "0000" as
 * success. Otherwise it shows the returned message or "System Error", and exceptions go to
 * ErrorNotice.Notice_Guest. A successful Update writes the new number into AppData.Phone, so a
 * later ReSend targets that number.
 */
using System;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class SMSPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the bound properties below; SetProperty stores each value and
        /// notifies the view.
        /// </summary>
        private string sms;
        private string phoneMsg;
        private string phone;
        /// <summary>
        /// Code typed by the user; Check reads it through its backing field.
        /// </summary>
        public string SMS
        {
            get { return sms; }
            set { SetProperty(ref sms, value); }
        }

        /// <summary>
        /// Built from AppData.Phone in the constructor and rebuilt by Update after a successful
        /// change, so it does not keep showing the old number.
        /// </summary>
        public string PhoneMsg
        {
            get { return phoneMsg; }
            set { SetProperty(ref phoneMsg, value); }
        }
        /// <summary>
        /// Replacement number typed by the user; Update clears it after a successful change.
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        public DelegateCommand CheckCommand { get; }
        public DelegateCommand ReSendCommand { get; }
        public DelegateCommand UpdateCommand { get; }

        /// <summary>
        /// PhoneMsg reads AppData.Phone only here and in Update, so AppData.Phone must already hold
        /// the number when this view model is created.
        /// </summary>
        public SMSPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            PhoneMsg = " Đây là số điện thoại bạn vừa sử dụng để đăng ký: " + AppData.Phone + ". Nếu số điện thoại này không chính xác vui lòng nhập lại phía dưới, để có thể nhận được mã xác nhận gửi qua tin nhắn điện thoại";


            CheckCommand = new DelegateCommand(Check);
            ReSendCommand = new DelegateCommand(ReSend);
            UpdateCommand = new DelegateCommand(Update);
        }

        private async void Check()
        {
            // A null or empty code shows a prompt and returns without creating the service or
            // calling it.
            if (string.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("1", "Xin nhập mã xác nhận được gửi qua tin nhắn điện thoại. Thời hạn sử dụng mã: 5 phút");
                return;
            }

            var service = new Data3Service();

            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // Sends the code with the session values, including AppData.ChangePhone, which
                    // this class never sets.
                    var result = await service.VerifyAsync(
                       sms,
                        AppData.LoginToken,
                        AppData.ChangePhone,
                        AppData.DeviceID,
                        AppData.Language
                        );


                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // DeviceStatus is reset before any dialog, so it stays reset even if
                            // the later dialogs or navigation throw.
                            AppData.DeviceStatus = 0;

                            // The answer to this two-button dialog only decides whether a second
                            // alert appears; navigation happens either way.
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
            catch (Exception e)
            {
                // The using block disposes the loading indicator before this catch runs, so the
                // error notice is not hidden behind it.
                await ErrorNotice.Notice_Guest(DialogService, "2", e.Message, NavigationService);
            }

        }

        /// <summary>
        /// Resends to the stored AppData.Phone with AppData.DeviceToken rather than DeviceID, using
        /// DataService instead of Data3Service, and reads no input.
        /// </summary>
        private async void ReSend()
        {
           var service = new DataService();

            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    var result = await service.ReSendSMS(AppData.Phone,AppData.DeviceToken );


                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Success alert with an explicit OK button, shown through
                            // DialogService directly.
                            await DialogService.DisplayAlertAsync(
                                title: "Cảnh báo",
                                message: "Mã xác nhận đã được gửi lại thành công. Vui lòng kiểm tra tin nhắn điện thoại của bạn",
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
            catch (Exception e)
            {
                await ErrorNotice.Notice_Guest(DialogService, "Thất bại", e.Message, NavigationService);
            }
        }


        private async void Update()
        {
            var service = new Data3Service();

            try
            {
                // Validation runs before the loading indicator appears, so the prompts are not
                // covered by it.
                if (string.IsNullOrEmpty(Phone))
                {
                    await DisplayAlertAsync("1", "Xin nhập số điện thoại của bạn");
                    return;
                }

                // Only the length is checked: "091234567" (9 characters) is rejected, while
                // "0912345678" and any longer entry pass.
                if (Phone.Length < 10)
                {
                    await DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác. Số điện thoại gồm 10 chữ số. Ví dụ: 0912345678");
                    return;
                }

                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // Sends the old number from AppData.Phone alongside the new one typed into
                    // Phone.
                    var result = await service.UpdatePhoneAsync(
                        AppData.Phone,
                        Phone,
                        AppData.LoginToken,
                        AppData.DeviceID,
                        AppData.Language
                        );


                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // AppData.Phone is updated before PhoneMsg is rebuilt, so the message
                            // shows the new number.
                            AppData.Phone = Phone;
                            PhoneMsg =  " Đây là số điện thoại bạn vừa sử dụng để đăng ký: " + AppData.Phone + ". Nếu số điện thoại này không chính xác vui lòng nhập lại phía dưới, để có thể nhận được mã xác nhận gửi qua tin nhắn điện thoại";

                            await DialogService.DisplayAlertAsync(
                                title: "Cảnh báo",
                                message: "Mã xác nhận đã được gửi lại thành công. Vui lòng kiểm tra tin nhắn điện thoại của bạn",
                                "Ok");

                            // Clears the entry field only after the alert has been dismissed.
                            Phone = "";
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Thất bại", "System Error");
                    }
                }
            }
            catch (Exception e)
            {
                await ErrorNotice.Notice_Guest(DialogService, "Thất bại", e.Message, NavigationService);
            }
        }

    }
}
