/*
 * Shows a web message from AppData.DisplayMessage, then on confirm sends the user either to a
 * consent page or to a country-specific main page. The constructor reads Url and
 * showCheckNextDisplay from AppData.DisplayMessage, so that object must already be set when the
 * view model is created. Confirm first optionally records, through Data3Service, that the message
 * should not be shown again. It then picks the target from AppData.NeedUpdateContract, then
 * AppData.Language and the platform.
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
using Xamarin.Forms.Xaml;

namespace BelveVel.ViewModels
{
    public class MessageUrlWebPageViewModel : ViewModelBase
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


        public MessageUrlWebPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Language.GetString("163");
            Url = AppData.DisplayMessage.Url;
            ConfirmCommand = new DelegateCommand(Confirm);
            BackCommand = new DelegateCommand(OnBack);
            ShowCheck = AppData.DisplayMessage.showCheckNextDisplay;
        }

        /// <summary>
        /// Chooses the login page by AppData.CountryId, while Confirm goes by AppData.Language.
        /// Values other than IDR, VND or PHP leave the page where it is.
        /// </summary>
        public async void OnBack()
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

        public async void Confirm()
        {
            var page = "LoginPage";
            // The no-show request, with the message id and login token, is awaited before any
            // navigation.
            if (IsCheck)
            {
                Service.Data3Service d = new Service.Data3Service();
                await d.NoShowMessage(AppData.DisplayMessage.Id, AppData.LoginToken);
            }

            // A pending contract update (value 1) takes priority over the main page. The leading
            // "/" makes the navigation absolute, so it resets the stack to the consent page.
            if (AppData.NeedUpdateContract == 1)
            {
                await NavigationService.NavigateAsync("/ConsentPage");
            }
            else
            {
                // The three language checks are separate ifs, but Language holds one value, so at
                // most one of them sets page. If none matches, page stays "LoginPage".
                if (AppData.Language == (int)Models.Language.Types.IDR)
                {
                    // On iOS 12 the bare page name is used, which Prism pushes onto the current
                    // stack. Other iOS versions prefix "/" for an absolute navigation that resets
                    // the stack.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            page = "IDRMainPage";
                        }
                        else
                        {
                            page = "/IDRMainPage";
                        }
                    }
                    else
                    {
                        // Non-iOS platforms take the target from AppData: MainURL for IDR,
                        // MainURL2 for VND and MainURL3 for PHP.
                        page = AppData.MainURL;
                    }
                }
                if (AppData.Language == (int)Models.Language.Types.VND)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            page = "VNDMainPage";
                        }
                        else
                        {
                            page = "/VNDMainPage";
                        }
                    }
                    else
                    {
                        page = AppData.MainURL2;
                    }
                }
                if (AppData.Language == (int)Models.Language.Types.PHP)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            page = "PHPMainPage";
                        }
                        else
                        {
                            page = "/PHPMainPage";
                        }
                    }
                    else
                    {
                        page = AppData.MainURL3;
                    }
                }
                // Navigates to whichever target the checks above left in page.
                await NavigationService.NavigateAsync(page);
            }
        }
    }

}
