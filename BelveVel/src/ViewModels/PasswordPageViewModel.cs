/*
 * Lets a user set a new password, sends it to the server, and then opens a login page chosen by
 * language. On each arrival, OnNavigatedTo shows an instruction message picked by country. Next
 * checks that the two entries are filled and identical before calling UpdatePasswordAsync with the
 * session and device values from AppData. On failure it shows either the server message or a fixed
 * localized one. Show1Command and Show2Command each toggle a flag and its icon glyph for one
 * entry, and Cancel opens the country's login page.
 */
using System;
using System.Text;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Service;
using BelveVel.Models;

namespace BelveVel.ViewModels
{
    public class PasswordPageViewModel : ViewModelBase
    {
        private string password;
        public string Password { get => password; set => SetProperty(ref password, value); }

        private string password1;
        public string Password1 { get => password1; set => SetProperty(ref password1, value); }

        private string password2;
        public string Password2 { get => password2; set => SetProperty(ref password2, value); }



        /// <summary>
        /// Each flag and glyph pair is kept in step. Show1 and Show2 flip the flag and swap the
        /// glyph together, so the two start matched and stay matched.
        /// </summary>
        string passwordType1 = "\ue965";
        public string PasswordType1 { get => passwordType1; set => SetProperty(ref passwordType1, value); }
        public DelegateCommand Show1Command { get; set; }
        bool showPassword1 = true;
        public bool ShowPassword1 { get => showPassword1; set => SetProperty(ref showPassword1, value); }
        string passwordType2 = "\ue965";
        public string PasswordType2 { get => passwordType2; set => SetProperty(ref passwordType2, value); }
        public DelegateCommand Show2Command { get; set; }
        bool showPassword2 = true;
        public bool ShowPassword2 { get => showPassword2; set => SetProperty(ref showPassword2, value); }


        /// <summary>
        /// Labels are read from Language once, at construction. Text81_1 is the only one replaced
        /// afterwards, in the constructor.
        /// </summary>
        string text81 = Language.GetString("81");
        public string Text81 { get => text81; set => SetProperty(ref text81, value); }
        string text81_1 = Language.GetString("194");
        public string Text81_1 { get => text81_1; set => SetProperty(ref text81_1, value); }
        string text108 = Language.GetString("108");
        public string Text108 { get => text108; set => SetProperty(ref text108, value); }
        string text18 = Language.GetString("18");
        public string Text18 { get => text18; set => SetProperty(ref text18, value); }
        string text45 = Language.GetString("45");
        public string Text45 { get => text45; set => SetProperty(ref text45, value); }
        public string txtRemark = Language.GetString("286");
        public string TxtRemark { get => txtRemark; set => SetProperty(ref txtRemark, value); }

        public PasswordPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        : base(navigationService, dialogService)
        {
            Title = Language.GetString("109");
            SendCommand = new DelegateCommand(Next);
            CancelCommand = new DelegateCommand(Cancel);
            Show1Command = new DelegateCommand(Show1);
            Show2Command = new DelegateCommand(Show2);
            // This check uses AppData.Language rather than AppData.CountryId, so the fixed text
            // appears whenever the interface language is IDR.
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                Text81_1 = "Isi ulang kata sandi baru sama seperti diatas";
            }
        }


        private void Show1()
        {
            if (ShowPassword1)
            {
                ShowPassword1 = false;
                PasswordType1 = "\ue964";
            }
            else
            {
                ShowPassword1 = true;
                PasswordType1 = "\ue965";
            }
        }
        private void Show2()
        {
            if (ShowPassword2)
            {
                ShowPassword2 = false;
                PasswordType2 = "\ue964";
            }
            else
            {
                ShowPassword2 = true;
                PasswordType2 = "\ue965";
            }
        }

        public DelegateCommand SendCommand { get; }
        public DelegateCommand CancelCommand { get; }

        private async void Next()
        {
            // Only Password1 is checked for emptiness. An empty or null Password2 then fails the
            // equality check below and shows the mismatch alert.
            if (string.IsNullOrEmpty(Password1))
            {
                await DisplayAlertAsync("2", "72");
                return;
            }

            // The comparison is case-sensitive, so "Abc" and "ABC" do not match, and Password1 is
            // sent exactly as typed.
            if (!Password1.Equals(Password2, StringComparison.Ordinal))
            {
                await DisplayAlertAsync("2", "73");
                return;
            }

            try
            {
                DataService service = new DataService();
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Register...."))
                {
                    // Sends Password1 together with the login token, device ID, version and
                    // language held in AppData.
                    var data = await service.UpdatePasswordAsync(Password1, AppData.LoginToken, AppData.DeviceID, AppData.Version, AppData.Language);
                    if(data != null)
                    {
                        if(data.code == "0000")
                        {
                            // On success the target login page follows AppData.Language. The
                            // absolute paths reset the navigation stack for IDR, VND and PHP,
                            // while any other language pushes the relative LoginPage onto the
                            // existing stack.
                            if (AppData.Language == (int)Models.Language.Types.IDR)
                            {
                                await NavigationService.NavigateAsync("/IDRLoginPage");
                            }
                            else if (AppData.Language == (int)Models.Language.Types.VND)
                            {
                                await NavigationService.NavigateAsync("/VNDLoginPage");
                            }
                            else if (AppData.Language == (int)Models.Language.Types.PHP)
                            {
                                await NavigationService.NavigateAsync("/PHPLoginPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("LoginPage");
                            }
                            
                        }
                        else
                        {
                            // For VND and IDR, the server's message is replaced by a fixed
                            // localized text saying the temporary password entered was wrong.
                            // Other languages show the server message as it is.
                            if(AppData.Language == (int)Models.Language.Types.VND)
                            {
                                data.message = "Mật khẩu tạm thời bạn vừa nhập không chính xác, vui lòng nhập lại";
                            }
                            if (AppData.Language == (int)Models.Language.Types.IDR)
                            {
                                data.message = "KATA SANDI SEMENTARA yang dimasukkan salah, mohon cek ulang kata sandi di SMS anda";
                            }
                            await DialogService.DisplayAlertAsync(Language.GetString("2"), data.message, "Ok");
                        }
                    }
                    else
                    {
                        // A null reply is reported as a system error rather than as a rejected
                        // password.
                        await DialogService.DisplayAlertAsync(Language.GetString("2"), "System Error", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync(Language.GetString("2"), ex.Message, "Ok");
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The default text stays "Error" for any country other than IDR, VND and PHP.
            string remark = "Error";


            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                remark = "Buat kata sandi baru. Mohon ingat baik-baik kata sandi yang anda masukkan. Karena selanjutnya kata sandi ini yang akan digunakan untuk masuk akun QPAY, Terima Kasih";
            }
            else if(AppData.CountryId == (int)Models.Language.Types.VND)
            {
                remark = "Vui lòng thiết lập mật khẩu mới. Mật khẩu mới này sẽ được sử dụng để đăng nhập vào ứng dụng Qpay vào những lần sau. Vui lòng thiết lập và nhớ kỹ mật khẩu mới này. Cám ơn";
            }
            else if (AppData.CountryId == (int)Models.Language.Types.PHP)
            {
                remark = "Please create a NEW password. It will be your password to be entered when you log in Qpay app. Please set & remember your password. Thank you.";
            }
            // Shown each time the page is navigated to, not only on first arrival.
            await DisplayAlertAsync("1", remark);
        }


        private async void Cancel()
        {
            // Uses relative paths, so the login page is pushed onto the existing stack. At most
            // one branch runs because CountryId holds a single value, and for any other country
            // Cancel does nothing.
            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                await NavigationService.NavigateAsync("IDRLoginPage");
            }else
            if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                await NavigationService.NavigateAsync("VNDLoginPage");
            }
            if (AppData.CountryId == (int)Models.Language.Types.PHP)
            {
                await NavigationService.NavigateAsync("PHPLoginPage");
            }
        }
    }
}
