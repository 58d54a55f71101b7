/*
 * Backs the Indonesian SMS verification page. The user can submit the SMS code, ask for it to be
 * resent, or replace a wrong phone number. Each command reads session values from AppData, calls a
 * backend service under a loading indicator, and treats result code "0000" as success. Other codes
 * show the server's message, a null result shows "System Error", and exceptions go to
 * ErrorNotice.Notice_Guest. Verifying resets AppData.DeviceStatus and moves to IDRLoginTempPage; a
 * successful number change writes the new number into AppData and rebuilds the prompt.
 */
using Acr.UserDialogs;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using BelveVel.Models;
using BelveVel.Service;

using System;

using Xamarin.Forms;

namespace BelveVel.ViewModels.Indonesia
{
    /// <summary>
    /// 印尼簡訊驗證
    /// </summary>
    public class SMSPageViewModel : ViewModelBase
    {

        #region 列印屬性     
        /// <summary>
        /// Verification code typed by the user; Check requires it to be non-empty.
        /// </summary>
        string sms;
        public string SMS
        {
            get { return sms; }
            set { SetProperty(ref sms, value); }
        }
        /// <summary>
        /// Prompt that quotes the phone number on record. It is built in the constructor and
        /// rebuilt only by a successful Update.
        /// </summary>
        string phoneMsg;
        public string PhoneMsg { get { return phoneMsg; } set { SetProperty(ref phoneMsg, value); } }
        /// <summary>
        /// Replacement phone number typed by the user; it is cleared after a successful change.
        /// </summary>
        string phone;
        public string Phone { get { return phone; } set { SetProperty(ref phone, value); } }
        #endregion

        #region Command
        public DelegateCommand CheckCommand { get; }
        public DelegateCommand ReSendCommand { get; }
        public DelegateCommand UpdateCommand { get; }
        #endregion

        public SMSPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            
            // Uses AppData.Phone as it is at construction; later changes elsewhere are not
            // reflected until Update rebuilds this text.
            PhoneMsg = "Cek ulang No HP anda apakah betul "+ AppData.Phone+ ". Bila salah, silahkan untuk ganti No HP anda di kolom bawah";

            CheckCommand = new DelegateCommand(Check);
            ReSendCommand = new DelegateCommand(ReSend);
            UpdateCommand = new DelegateCommand(Update);
        }

        private async void Check()
        {
            // An empty code stops here, before any service call or loading indicator.
            if (string.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("1", "Harap masukkan kode verifikasi yang dikirim melalui SMS. Batas waktu kode verifikasi selama 5 menit");
                return;
            }

            Data3Service service = new Data3Service();
            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {

                    // Sends the code together with AppData.ChangePhone and the session's token,
                    // device ID and language.
                    Result result = await service.VerifyAsync(SMS, AppData.LoginToken, AppData.ChangePhone, AppData.DeviceID, AppData.Language);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Device status is reset before the permission prompt and the
                            // navigation below.
                            AppData.DeviceStatus = 0;

                            #region 是否開啟裝置權限
                            // A four-argument prompt; a true result shows one follow-up alert, and
                            // navigation happens either way.
                            if (await DisplayAlertAsync("1", "251", "128", "129"))
                            {
                                await DisplayAlertAsync("1", "252");
                            }
                            #endregion
                            await NavigationService.NavigateAsync("IDRLoginTempPage");

                        }
                        else
                        {
                            //error
                            await DisplayAlertAsync("Peringatan", result.message);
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
                // Any exception from the service call or navigation is passed on with the dialog
                // and navigation services.
                await ErrorNotice.Notice_Guest(DialogService, "2", e.Message, NavigationService);
            }
        }

        /// <summary>
        /// Asks the backend to send the code again to the number on record. There is no input
        /// check, and it uses DataService with the device token instead of the login token.
        /// </summary>
        private async void ReSend()
        {
            DataService service = new DataService();
            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {

                    Result result = await service.ReSendSMS(AppData.Phone, AppData.DeviceToken);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Calls the dialog service directly with an explicit "Ok" button
                            // instead of the base helper.
                            await DialogService.DisplayAlertAsync("Peringatan", "Kode verifikasi telah dikirimkan ke No HP anda, silahkan cek SMS anda", "Ok");
                        }
                        else
                        {
                            //error
                            await DisplayAlertAsync("Peringatan", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Peringatan", "System Error");
                    }
                }
            }
            catch (Exception e)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", e.Message, NavigationService);
            }
        }


        /// <summary>
        /// Changes the registered phone number. Input is checked first (empty, then unchanged), so
        /// no request is sent for those cases.
        /// </summary>
        private async void Update()
        {
            Data3Service service = new Data3Service();
            try
            {
                if (string.IsNullOrEmpty(Phone))
                {
                    await DisplayAlertAsync("Peringatan", "No HP anda masih kosong (belum diisi), silahkan masukkan No HP baru anda");
                    return;
                }
                // Entering the current number again is rejected, because verifying it needs only
                // the SMS already sent.
                if (AppData.Phone == Phone)
                {
                    await DialogService.DisplayAlertAsync("Peringatan", "No HP yang anda masukkan sama dengan pendaftaran, mohon cek ulang pengisian No HP anda. Bila No HP sudah benar, silahkan cek kode verifikasi yang ada di SMS anda", "Ok");
                    return;
                }

                using (UserDialogs.Instance.Loading("Check...."))
                {

                    // Passes the old number first, then the new one.
                    Result result = await service.UpdatePhoneAsync(AppData.Phone, this.Phone, AppData.LoginToken, AppData.DeviceID, AppData.Language);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // AppData.Phone is updated only after the server accepts, so a later
                            // ReSend targets the new number.
                            AppData.Phone = Phone;
                            PhoneMsg = "Cek ulang No HP anda apakah betul " + AppData.Phone + ". Bila salah, silahkan untuk ganti No HP anda di kolom bawah";

                            await DialogService.DisplayAlertAsync("Peringatan", "No HP telah berhasil diubah, kode verifikasi telah dikirimkan ke No HP anda, silahkan cek SMS anda", "Ok");
                            // Cleared after the alert so the field is empty for another change.
                            this.Phone = "";
                        }
                        else
                        {
                            //error
                            await DisplayAlertAsync("Peringatan", result.message);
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
                await ErrorNotice.Notice_Guest(DialogService, "2", e.Message, NavigationService);
            }
        }
    }
}
