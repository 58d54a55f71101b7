/*
 * Shows a message whose URL comes from AppData.DisplayMessage and offers two ways out: back to a
 * country login page, or on to the message's own route. The constructor copies Url and
 * showCheckNextDisplay from AppData.DisplayMessage, so that object must be set before this view
 * model is created. Confirm first optionally tells the server, through Data3Service, not to show
 * the message again, and only then navigates.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class MessageUrlPageViewModel : ViewModelBase
    {
        private string url;
        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }

        private bool isCheck;
        public bool IsCheck
        {
            get { return isCheck; }
            set { SetProperty(ref isCheck, value); }
        }

        private string checkText = Language.GetString("217");
        public string CheckText
        {
            get { return checkText; }
            set { SetProperty(ref checkText, value); }
        }

        private string btText = Language.GetString("218");
        public string BtText
        {
            get { return btText; }
            set { SetProperty(ref btText, value); }
        }

        private bool showCheck;
        public bool ShowCheck
        {
            get { return showCheck; }
            set { SetProperty(ref showCheck, value); }
        }


        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand BackCommand { get; }


        public MessageUrlPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Language.GetString("163");
            Url = AppData.DisplayMessage.Url;
            ConfirmCommand = new DelegateCommand(Confirm);
            BackCommand = new DelegateCommand(OnBack);
            ShowCheck = AppData.DisplayMessage.showCheckNextDisplay;
        }

        /// <summary>
        /// Chooses the login page by AppData.CountryId. A value other than IDR, VND or PHP does not
        /// navigate at all.
        /// </summary>
        private async void OnBack()
        {

            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                await NavigationService.NavigateAsync("IDRLoginPage");
            }
            else if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                await NavigationService.NavigateAsync("VNDLoginPage");
            }
            else if (AppData.CountryId == (int)Models.Language.Types.PHP)
            {
                await NavigationService.NavigateAsync("PHPLoginPage");
            }
        }

        private async void Confirm()
        {
            var page = "LoginPage";
            // When the box is ticked, the message id and login token are sent, and the call is
            // awaited before navigation starts.
            if (IsCheck)
            {
                Service.Data3Service d = new Service.Data3Service();
                await d.NoShowMessage(AppData.DisplayMessage.Id, AppData.LoginToken);
            }

            // On iOS 12 the route is used as-is, with null becoming empty; for example, Route "A"
            // gives "/NavigationPage/A". Other iOS versions put "/" in front of the route.
            if (Device.RuntimePlatform == "iOS")
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    page = AppData.DisplayMessage.Route ?? "";
                }
                else
                {
                    page = "/" + AppData.DisplayMessage.Route;
                }
            }
            else
            {
                page = AppData.DisplayMessage.Route;
            }

            // The leading "/" makes this an absolute Prism navigation, which replaces the current
            // navigation stack with a NavigationPage and the chosen route.
            await NavigationService.NavigateAsync("/NavigationPage/" + page);
        }
    }

}
