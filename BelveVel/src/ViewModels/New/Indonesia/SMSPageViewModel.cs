/*
 * View model for a screen where the user confirms a code sent by SMS, asks for the code to be sent
 * again, or changes the phone number it goes to. Each of the three commands bound in the
 * constructor makes a new service object, shows a loading overlay while it awaits the server, and
 * treats result code "0000" as success. Any other code shows the server's message, a null result
 * shows a generic error, and exceptions go to ErrorNotice.Notice_Guest. State is shared through
 * AppData: Phone, LoginToken, DeviceID and Language are read, while Phone and DeviceStatus are
 * written on success.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.Views;
using System;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class SMSPageViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Code typed by the user; Check reads it through this backing field when calling the
        /// service.
        /// </summary>
        private String _sms;
        public String SMS { set => SetProperty(ref _sms, value); get => _sms; }

        /// <summary>
        /// Prompt that embeds the current AppData.Phone; it is plain text, so it must be rebuilt
        /// whenever that number changes.
        /// </summary>
        private String _phoneMsg;
        public String PhoneMsg { set => SetProperty(ref _phoneMsg, value); get => _phoneMsg; }

        /// <summary>
        /// New number entered by the user for Update; it is cleared after a successful change.
        /// </summary>
        private String _phone;
        public String Phone { set => SetProperty(ref _phone, value); get => _phone; }
        #endregion 属性

        #region 命令
        public DelegateCommand CheckCommand { get; }

        public DelegateCommand ReSendCommand { get; }

        public DelegateCommand UpdateCommand { get; }
        #endregion 命令

        public SMSPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // Built once from AppData.Phone, so a later change made elsewhere shows here only if
            // Update rebuilds it.
            this.PhoneMsg = "Cek ulang No HP anda apakah betul " + AppData.Phone + ". Bila salah, silahkan untuk ganti No HP anda di kolom bawah";
            this.CheckCommand = new DelegateCommand(Check);
            this.ReSendCommand = new DelegateCommand(ReSend);
            this.UpdateCommand = new DelegateCommand(Update);

        }

        /// <summary>
        /// 检查短信验证码
        /// </summary>
        private async void Check()
        {
            // A null or empty code stops here, before any service object or network call is made.
            if(String.IsNullOrEmpty(SMS))
            {
                await DisplayAlertAsync("1", "Harap masukkan kode verifikasi yang dikirim melalui SMS. Batas waktu kode verifikasi selama 5 menit");
                return;
            }

            Data3Service dataService = new Data3Service();

            try
            {
                // The overlay is disposed when the block exits, including when an exception leaves
                // it before the catch runs.
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    var result = await dataService.VerifyAsync(_sms, AppData.LoginToken, AppData.ChangePhone, AppData.DeviceID, AppData.Language);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // The device status is reset to 0 only on success, before the
                            // confirmation dialogs.
                            AppData.DeviceStatus = 0;

                            // The second alert appears only if the user picks the accepting
                            // button, but navigation below happens either way.
                            var ret = await DisplayAlertAsync("1", "251", "128", "129");
                            if (ret)
                            {
                                await DisplayAlertAsync("1", "252");
                            }



                            await this.NavigationService.NavigateAsync("IDRExchangePage");
                        }
                        else
                        {
                            await DisplayAlertAsync("Peringatan", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Peringatan", "Error");
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures from the service call or from the dialogs and navigation inside the try
                // all end here.
                await ErrorNotice.Notice_Guest(DialogService, "Peringatan", ex.Message, NavigationService); ;
            }
        }

        /// <summary>
        /// 重新发送短信验证码
        /// </summary>
        private async void ReSend()
        {
            // Resending has no input check because the number comes from AppData.Phone. It uses
            // DataService with DeviceToken, where the other commands use Data3Service with
            // DeviceID.
            DataService dataService = new DataService();

            try
            {
                using (UserDialogs.Instance.Loading("Check...."))
                {
                    var result = await dataService.ReSendSMS(AppData.Phone, AppData.DeviceToken);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            await DialogService.DisplayAlertAsync("Peringatan", "Kode verifikasi telah dikirimkan ke No HP anda, silahkan cek SMS anda", "Ok");
                        }
                        else
                        {
                            await DisplayAlertAsync("Peringatan", result.message);
                        }

                    }
                    else
                    {
                        await DisplayAlertAsync("Peringatan", "Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService); ;

            }
        }

        /// <summary>
        /// 修改手机号
        /// </summary>
        private async void Update()
        {
            Data3Service dataService = new Data3Service();

            try
            {
                // An empty entry is rejected before the comparison below, so an empty string never
                // reaches the service.
                if (String.IsNullOrEmpty(this.Phone))
                {
                    await DisplayAlertAsync("Peringatan", "No HP anda masih kosong (belum diisi), silahkan masukkan No HP baru anda");
                    return;
                }

                // Ordinal string equality, so the same number typed with extra spaces or another
                // prefix still passes to the server.
                if (AppData.Phone == this.Phone)
                {
                    await DialogService.DisplayAlertAsync("Peringatan", "No HP yang anda masukkan sama dengan pendaftaran, mohon cek ulang pengisian No HP anda. Bila No HP sudah benar, silahkan cek kode verifikasi yang ada di SMS anda", "Ok");
                    return;
                }

                using (UserDialogs.Instance.Loading("Check...."))
                {
                    // Both the stored number and the new one are sent, so AppData.Phone must still
                    // hold the old value here.
                    var result = await dataService.UpdatePhoneAsync(AppData.Phone, this.Phone, AppData.LoginToken, AppData.DeviceID, AppData.Language);

                    if(result != null)
                    {
                        if(result.code == "0000")
                        {
                            // AppData.Phone is set before PhoneMsg is rebuilt so that the prompt
                            // shows the new number rather than the old one.
                            AppData.Phone = this.Phone;
                            this.PhoneMsg = "Cek ulang No HP anda apakah betul " + AppData.Phone + ". Bila salah, silahkan untuk ganti No HP anda di kolom bawah";
                            await DialogService.DisplayAlertAsync("Peringatan", "No HP telah berhasil diubah, kode verifikasi telah dikirimkan ke No HP anda, silahkan cek SMS anda", "Ok");

                            // Clearing the entry after the alert lets the user type a fresh number
                            // for any further change.
                            this.Phone = "";
                        }
                        else
                        {
                            await DisplayAlertAsync("Peringatan", result.message);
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
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService); ;
            }
        }
    }
}
