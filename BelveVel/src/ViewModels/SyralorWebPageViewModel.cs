/*
 * Backs the web page for the bank's account actions. Url and Token are copied from AppData.ViewURL
 * and ViewURLAuthorization at construction, and the EDDA pages set those values just before
 * navigating here. Both exits clear the two AppData values. OnBack simply goes back. OnBackAsync
 * goes back only when AppData.JsPageActive is BackPage and otherwise goes to the country's main
 * page; it resets JsPageActive to None in both cases.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Text;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace BelveVel.ViewModels
{
    public class SyralorWebPageViewModel : ViewModelBase
    {
       
        private string backStr = Language.GetString("228");
        private string token;
        private string url;

        public string Token
        {
            get => token;
            set => SetProperty(ref token, value);
        }
        public string Url
        {
            get => url;
            set => SetProperty(ref url, value);
        }
        public string BackStr
        {
            get => backStr;
            set => SetProperty(ref backStr, value);
        }

        public DelegateCommand BackCommand { get; }

        public SyralorWebPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(OnBack);
            // Copied once, so later changes to AppData do not reach this instance.
            Url = AppData.ViewURL;
            Token = AppData.ViewURLAuthorization;
        }

        public async void OnBack()
        {
            // Cleared before navigating, so both values are null afterwards whatever the
            // navigation does.
            AppData.ViewURL = null;
            AppData.ViewURLAuthorization = null;
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Returns once the work is queued on the main thread, so awaiting this method does not
        /// wait for the navigation.
        /// </summary>
        public async Task OnBackAsync()
        {
            AppData.ViewURL = null;
            AppData.ViewURLAuthorization = null;      

            Device.BeginInvokeOnMainThread(async () => { 
                
                if (AppData.JsPageActive == JsPageActive.BackPage)
                {
                    AppData.JsPageActive = JsPageActive.None;
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    AppData.JsPageActive = JsPageActive.None;
                    // A country id outside IDR, VND and PHP leaves the current page where it is.
                    if (AppData.CountryId == (int)Models.Language.Types.IDR)
                    {
                        await NavigationService.NavigateAsync("IDRMainPage");
                    }
                    else if (AppData.CountryId == (int)Models.Language.Types.VND)
                    {
                        await NavigationService.NavigateAsync("VNDMainPage");
                    }
                    else if (AppData.CountryId == (int)Models.Language.Types.PHP)
                    {
                        await NavigationService.NavigateAsync("PHPMainPage");
                    }
                }
            });
            
        }
    }
}
