/*
 * Handles a forgotten-password request. The user supplies phone, ARC and birthday, and Forget
 * sends them with the device id and language to Data3Service. The six Text properties expose
 * Language strings read once when the instance is created. ARC and Phone must both be non-empty
 * before any call is made. Code "0000" shows a confirmation and opens the login page; any other
 * code shows the server message, and a null result shows a generic error. Cancel goes back one
 * page.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using System;
using System.Text;
using BelveVel.Service;
using BelveVel.Models;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class ForgetPasswordPageViewModel : ViewModelBase
    {
        public string Text111
        {
            get { return this.text111; }
            set
            {
                this.SetProperty(ref this.text111, value);
            }
        }
        public string Text112
        {
            get { return this.text112; }
            set
            {
                this.SetProperty(ref this.text112, value);
            }
        }
        public string Text113
        {
            get { return this.text113; }
            set
            {
                this.SetProperty(ref this.text113, value);
            }
        }
        public string Text83
        {
            get { return this.text83; }
            set
            {
                this.SetProperty(ref this.text83, value);
            }
        }
        public string Text18
        {
            get { return this.text18; }
            set
            {
                this.SetProperty(ref this.text18, value);
            }
        }
        public string Text45
        {
            get { return this.text45; }
            set
            {
                this.SetProperty(ref this.text45, value);
            }
        }
        /// <summary>
        /// Field initializers run at construction, so these strings keep the language active then
        /// unless the properties are set again.
        /// </summary>
        private string text111 = Language.GetString("111");
        private string text112 = Language.GetString("112");
        private string text113 = Language.GetString("113");
        private string text83 = Language.GetString("83");
        private string text18 = Language.GetString("18");
        private string text45 = Language.GetString("45");
        private string phone = null;
        public string Phone
        {
            get { return this.phone; }
            set
            {
                this.SetProperty(ref this.phone, value);
            }
        }
        private string arc = null;
        public string ARC
        {
            get { return this.arc; }
            set
            {
                this.SetProperty(ref this.arc, value);
            }
        }

        /// <summary>
        /// Starts at today's date; Forget sends whatever value it holds, with no check of its own.
        /// </summary>
        private DateTime birthday = DateTime.Today;
        public DateTime Birthday
        {
            get { return this.birthday; }
            set
            {
                this.SetProperty(ref this.birthday, value);
            }
        }

        public DelegateCommand ForgetCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public ForgetPasswordPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.CancelCommand = new DelegateCommand(Cancel);
            this.ForgetCommand = new DelegateCommand(Forget);
        }

        private async void Forget()
        {
            try
            {
                // ARC is checked first, so when both fields are empty only the ARC alert is shown.
                if (string.IsNullOrEmpty(this.ARC))
                {
                    await DisplayAlertAsync("1", "137");
                    return;
                }
                if (string.IsNullOrEmpty(this.Phone))
                {
                    await DisplayAlertAsync("1", "138");
                    return;
                }
                // Both checks run before the loading dialog opens, so a rejected form never shows
                // it.
                using (UserDialogs.Instance.Loading("Check....", null, null, true))
                {
                    Data3Service service = new Data3Service();
                    // Birthday goes to the service as a DateTime; how it is encoded for the
                    // request is left to ForgetPassword.
                    Result result = await service.ForgetPassword(Phone, ARC, Birthday, AppData.DeviceID, AppData.Language);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            await DisplayAlertAsync("1", "139");
                            // The login page opens only after a success, once the confirmation
                            // alert's task has completed.
                            await this.NavigationService.NavigateAsync("VNDLoginPage");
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
            catch (Exception err)
            {
                // Exceptions, including any from the service call, end here with their message
                // shown through ErrorNotice.
                await ErrorNotice.Notice(this.DialogService, "2", err.Message, this.NavigationService);
            }
        }

        /// <summary>
        /// Goes back one page instead of navigating to a named page.
        /// </summary>
        private async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
