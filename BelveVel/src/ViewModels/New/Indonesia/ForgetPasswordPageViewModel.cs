/*
 * Collects a phone number, ARC and birthday for a password reset and sends them, with the device
 * ID and current language from AppData, to Data3Service.ForgetPassword. Forget stops with an alert
 * if ARC or Phone is empty. Otherwise it runs the request behind a "Check...." loading indicator
 * and reports the outcome through the base-class DisplayAlertAsync. The label texts are read from
 * Models.Language once, at construction. Exceptions go to ErrorNotice.Notice, and CancelCommand
 * simply goes back one page.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Text;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class ForgetPasswordPageViewModel : ViewModelBase
    {
        private string text111 = Models.Language.GetString("111");
        public string Text111
        {
            get { return text111; }
            set { SetProperty(ref text111, value); }
        }
        private string text112 = Models.Language.GetString("112");
        public string Text112
        {
            get { return text112; }
            set { SetProperty(ref text112, value); }
        }
        private string text113 = Models.Language.GetString("113");
        public string Text113
        {
            get { return text113; }
            set { SetProperty(ref text113, value); }
        }

        private string text83 = Models.Language.GetString("83");
        public string Text83
        {
            get { return text83; }
            set { SetProperty(ref text83, value); }
        }
        private string text18 = Models.Language.GetString("18");
        public string Text18
        {
            get { return text18; }
            set { SetProperty(ref text18, value); }
        }
        private string text45 = Models.Language.GetString("45");
        public string Text45
        {
            get { return text45; }
            set { SetProperty(ref text45, value); }
        }

        private string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        private string arc;
        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
        }

        /// <summary>
        /// Starts at today's date. Forget sends whatever value is here, because only ARC and Phone
        /// are checked.
        /// </summary>
        private DateTime birthday = DateTime.Today;
        public DateTime Birthday
        {
            get { return birthday; }
            set { SetProperty(ref birthday, value); }
        }
        public DelegateCommand ForgetCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public ForgetPasswordPageViewModel(INavigationService navigationService, IPageDialogService dialogService) :
           base(navigationService, dialogService)
        {

            CancelCommand = new DelegateCommand(Cancel);
            ForgetCommand = new DelegateCommand(Forget);
        }

        private async void Forget()
        {
            try
            {
                // ARC is checked before Phone, so when both are empty only the ARC alert appears.
                // Whitespace-only input passes string.IsNullOrEmpty and is sent as it is.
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
                using (UserDialogs.Instance.Loading("Check....", null, null, true))
                {
                    Service.Data3Service ds = new Service.Data3Service();
                    // The loading indicator stays up until this call and every awaited alert
                    // inside the using block have completed.
                    var result = await ds.ForgetPassword(this.Phone, this.ARC, this.Birthday, AppData.DeviceID, AppData.Language);
                    if (result != null)
                    {

                        if (result.code == "0000")
                        {
                            await DisplayAlertAsync("1", "139");
                            // This is relative navigation, so the login page is pushed onto the
                            // existing stack rather than replacing it.
                            await NavigationService.NavigateAsync("IDRLoginPage");
                        }
                        await DisplayAlertAsync("2", result.message);
                    }
                    else
                    {
                        // A null response gets a fixed message, because there is no server message
                        // to show.
                        await DisplayAlertAsync("2", "System Error");
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions from the request or from the alerts are passed to ErrorNotice.Notice
                // along with both the dialog service and the navigation service.
                await ErrorNotice.Notice(DialogService, "2", e.Message, NavigationService);
            }
        }
        private async void Cancel()
        {
            // Goes back one page and leaves the entered values unchanged.
            await NavigationService.GoBackAsync();
        }
    }
}
