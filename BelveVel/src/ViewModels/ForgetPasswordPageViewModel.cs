/*
 * Backs the forgot-password form. It holds localized labels along with the phone, ARC and birthday
 * the user enters. Forget checks ARC and Phone, then sends them with Birthday, the device id and
 * the language to Data3Service.ForgetPassword. Success shows message "139" and goes back to the
 * previous page. Other outcomes show the server message, "System Error", or go through
 * ErrorNotice.Notice_Guest for exceptions.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Text;

namespace BelveVel.ViewModels
{
    public class ForgetPasswordPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each label is looked up once, when the view model is created, so a language change while
        /// the page is open is not reflected.
        /// </summary>
        private string text111 = Language.GetString("111");
        private string text112 = Language.GetString("112");
        private string text113 = Language.GetString("113");
        private string text83 = Language.GetString("83");
        private string text18 = Language.GetString("18");
        private string text45 = Language.GetString("45");
        private string backStr = Language.GetString("228");
        private string phone;
        private string arc;
        /// <summary>
        /// Starts at today's date, so if the picker is never touched, today's date is sent.
        /// </summary>
        private DateTime birthday = DateTime.Today;

        public string Text111
        {
            get => text111;
            set => SetProperty(ref text111, value);
        }

        public string Text112
        {
            get => text112;
            set => SetProperty(ref text112, value);
        }

        public string Text113
        {
            get => text113;
            set => SetProperty(ref text113, value);
        }

        public string Text83
        {
            get => text83;
            set => SetProperty(ref text83, value);
        }

        public string Text18
        {
            get => text18;
            set => SetProperty(ref text18, value);
        }

        public string Text45
        {
            get => text45;
            set => SetProperty(ref text45, value);
        }

        public string BackStr
        {
            get => backStr;
            set => SetProperty(ref backStr, value);
        }

        public string Phone
        {
            get => phone;
            set => SetProperty(ref phone, value);
        }

        public string ARC
        {
            get => arc;
            set => SetProperty(ref arc, value);
        }

        public DateTime Birthday
        {
            get => birthday;
            set => SetProperty(ref birthday, value);
        }

        public DelegateCommand ForgetCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public ForgetPasswordPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            CancelCommand = new DelegateCommand(Cancel);
            ForgetCommand = new DelegateCommand(Forget);
        }

        private async void Forget()
        {            
            try
            {
                // ARC is checked before Phone, so when both are empty only "137" is shown. Null
                // and "" count as empty, but a string of spaces passes.
                if (string.IsNullOrEmpty(ARC))
                {
                    await DisplayAlertAsync("1", "137");
                    return;
                }

                if (string.IsNullOrEmpty(Phone))
                {
                    await DisplayAlertAsync("1", "138");
                    return;
                }

                using (UserDialogs.Instance.Loading("Check...."))
                {
                    Data3Service dataService = new Data3Service();
                    Result result = await dataService.ForgetPassword(Phone, ARC, Birthday, AppData.DeviceID, AppData.Language);
                    
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // GoBackAsync runs only after this alert call has completed.
                            await DisplayAlertAsync("1", "139");
                            await NavigationService.GoBackAsync();
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                       // A null result shows the literal text "System Error" rather than a
                       // localized string.
                       await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
               // Any exception in the method, including one from the alerts or the loading dialog,
               // is passed to ErrorNotice.Notice_Guest together with the dialog and navigation
               // services.
               await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }            
        }
        private async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
