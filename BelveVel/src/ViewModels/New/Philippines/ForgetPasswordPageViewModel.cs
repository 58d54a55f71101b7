/*
 * Collects an ARC number, a phone number and a birthday and asks Data3Service to reset the
 * password, then returns to the login page. The Text properties hold captions read from Language
 * when the view model is created. Forget checks the ARC first and the phone second. It sends both
 * with the birthday, device ID and language, then shows a confirmation and navigates to
 * PHPLoginPage. Failures show the service message or a generic error.
 */
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using BelveVel.Models;
using Acr.UserDialogs;
using BelveVel.Service;
using System;

namespace BelveVel.ViewModels.New.Philippines
{
    public class ForgetPasswordPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The captions are fetched once, when the field initializers run. A language change
        /// afterwards does not update them unless a setter is called.
        /// </summary>
        private string text111 = Language.GetString("111");
        private string text112 = Language.GetString("112");
        private string text113 = Language.GetString("113");
        private string text83 = Language.GetString("83");
        private string text18 = Language.GetString("18");
        private string text45 = Language.GetString("45");

        public string Text111 { get => text111; set => this.SetProperty(ref text111, value); }
        public string Text112 { get => text112; set => this.SetProperty(ref text112, value); }
        public string Text113 { get => text113; set => this.SetProperty(ref text113, value); }
        public string Text83 { get => text83; set => this.SetProperty(ref text83, value); }
        public string Text18 { get => text18; set => this.SetProperty(ref text18, value); }
        public string Text45 { get => text45; set => this.SetProperty(ref text45, value); }


        private string phone;
        public string Phone { get => phone; set => SetProperty(ref phone, value); }

        private string arc;
        public string ARC { get => arc; set => SetProperty(ref arc, value); }

        /// <summary>
        /// The birthday starts as today, so today's date is sent if the user never changes it.
        /// </summary>
        private DateTime birthday = DateTime.Today;
        public DateTime Birthday { get => birthday; set => SetProperty(ref birthday, value); }

        public DelegateCommand ForgetCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public ForgetPasswordPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {

            CancelCommand = new DelegateCommand(Cancel);
            ForgetCommand = new DelegateCommand(Forget);
        }

        // 找回登录密码
        private async void Forget()
        {
            try
            {
                // Only the first empty field is reported: an empty ARC is shown even when the
                // phone is empty too.
                if (string.IsNullOrEmpty(ARC))
                {
                    await DisplayAlertAsync("1", "137");//ARC can not be empty
                    return;
                }
                if (string.IsNullOrEmpty(Phone))
                {
                    await DisplayAlertAsync("1", "138");//phone can not be empty
                    return;
                }

                using (UserDialogs.Instance.Loading("Check...."))
                {
                    Data3Service service = new Data3Service();
                    // The device ID and language come from AppData and are sent with the user's
                    // input.
                    Result result = await service.ForgetPassword(Phone, ARC, Birthday, AppData.DeviceID, AppData.Language);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            await DisplayAlertAsync("1", "139");//New password will send to mobile phone. Please waiting for few moment
                            // The confirmation is awaited, so the user dismisses it before the
                            // relative navigation pushes the login page.
                            await NavigationService.NavigateAsync("PHPLoginPage");
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        // A null result gets a generic message, while a returned error code shows
                        // the server's text.
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "2", ex.Message, NavigationService);
            }
        }

        // 取消
        private async void Cancel()
        {
            // Cancel goes back one page without sending anything.
            await NavigationService.GoBackAsync();
        }

    }
}
