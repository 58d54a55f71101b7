/*
 * Backs the settings page for a bank account that is already linked: it shows the account and
 * offers forgot-password, change-password and remove actions. Forgot and change ask SyralorService
 * for a bank web page address and an authorization value. Both are stored in AppData and
 * SyralorWebPage is opened, and its view model reads them when it is created. Remove unbinds the
 * member through SyralorService and goes to the country's main page. Button image names are chosen
 * by country, and any country other than IDR and VND gets the "_ph" images.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Plugin.Popups;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class EddaAccountSettingsPageViewModel: ViewModelBase
    {
        private string account;
        private string infoString;
        private string imgTitle;
        private string btForgot;
        private string btChange;
        private string btRemove;
        private string titleString;
        /// <summary>
        /// Looked up once, when the instance is created.
        /// </summary>
        private string backStr = Language.GetString("228");

        public string Account
        {
            get => account;
            set => SetProperty(ref account, value);
        }
        
        public string InfoString
        {
            get => infoString;
            set => SetProperty(ref infoString, value);
        }
        public string ImgTitle
        {
            get => imgTitle;
            set => SetProperty(ref imgTitle, value);
        }
        public string BtForgot
        {
            get => btForgot;
            set => SetProperty(ref btForgot, value);
        }
        public string BtChange
        {
            get => btChange;
            set => SetProperty(ref btChange, value);
        }
        public string BtRemove
        {
            get => btRemove;
            set => SetProperty(ref btRemove, value);
        }
        public string TitleString
        {
            get => titleString;
            set => SetProperty(ref titleString, value);
        }
        public string BackStr
        {
            get => backStr;
            set => SetProperty(ref backStr, value);
        }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand ForgotCommand { get; }
        public DelegateCommand ChangeCommand { get; }
        public DelegateCommand RemoveCommand { get; }

        public EddaAccountSettingsPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            if(AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                BtForgot = "edda_forgot_button_indo";
                BtChange = "edda_change_button_indo";
                BtRemove = "edda_remove_button_indo";
            }
            else if(AppData.CountryId == (int)Models.Language.Types.VND)
            {
                BtForgot = "edda_forgot_button_vn";
                BtChange = "edda_change_button_vn";
                BtRemove = "edda_remove_button_vn";
            }
            else
            {
                BtForgot = "edda_forgot_button_ph";
                BtChange = "edda_change_button_ph";
                BtRemove = "edda_remove_button_ph";
            }            
            TitleString = Language.GetString("235");
            InfoString = Language.GetString("237");
            // Read once at construction. EddaPaymentModePageViewModel sets this value just before
            // it navigates here, and later changes to AppData do not reach this instance.
            Account = AppData.EddaSyralorAccount;

            BackCommand = new DelegateCommand(OnBack);
            ForgotCommand = new DelegateCommand(Forgot);
            ChangeCommand = new DelegateCommand(Change);
            RemoveCommand = new DelegateCommand(remove);
        }

        /// <summary>
        /// Unbinds AppData.MemberID. On code "0000" it navigates to the country's main page and
        /// then shows string "236". Any other code shows the server message, and a null result
        /// shows string "4". A thrown exception shows its own message. The loading indicator stays
        /// up until the using block ends, which includes the awaited navigation and alert.
        /// </summary>
        private async void remove()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    SyralorService service = new SyralorService();
                    Result result = await service.UnBind(AppData.MemberID);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Stays empty when the country id matches none of the three below.
                            string viewName = "";
                            if (AppData.CountryId == (int)Models.Language.Types.IDR)
                            {
                                viewName = "IDRMainPage";
                            }
                            else if (AppData.CountryId == (int)Models.Language.Types.VND)
                            {
                                viewName = "VNDMainPage";
                            }
                            else if (AppData.CountryId == (int)Models.Language.Types.PHP)
                            {
                                viewName = "PHPMainPage";
                            }

                            if (Device.RuntimePlatform == "iOS")
                            {
                                // On iOS the home page is opened whether or not the web values
                                // from a previous binding call are still set.
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync(viewName);
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync(viewName);
                                    }
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync(viewName);
                                }
                            }
                            else
                            {
                                await NavigationService.NavigateAsync(viewName);
                            }
                            // Shown only after the navigation has been awaited, so it appears over
                            // the main page.
                            await DisplayAlertAsync("", Language.GetString("236"));
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", Language.GetString("4"));
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Navigates forward to EddaPaymentModePage by name, not back through the stack.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.NavigateAsync($"EddaPaymentModePage");
        }
        /// <summary>
        /// "chgpwd" and "forgetpwd" are the action values that LoadAccountData sends to the
        /// service.
        /// </summary>
        private async void Change()
        {
            await LoadAccountData("chgpwd");
        }
        private async void Forgot()
        {
            await LoadAccountData("forgetpwd");
        } 

        /// <summary>
        /// Asks the server for the bank's web page for the given action ("chgpwd" or "forgetpwd")
        /// and opens it in SyralorWebPage.
        /// </summary>
        private async System.Threading.Tasks.Task LoadAccountData(string action)
        {
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    SyralorService service = new SyralorService();
                    // Sends the member id, the device id and the action.
                    Result result = await service.BindingAccountWebAsync(AppData.MemberID, AppData.DeviceID, action);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // If data is not a JObject, obj is null and the next line throws. The
                            // catch then shows the exception message under string "4".
                            JObject obj = result.data as JObject;
                            // Stored globally so SyralorWebPageViewModel can read them in its
                            // constructor; they must be set before navigating.
                            AppData.ViewURLAuthorization = obj["Authorization"]?.ToString();
                            AppData.ViewURL = obj["url"]?.ToString();

                            // Only iOS with a major version other than 12 uses the leading slash.
                            // Prism treats that as an absolute route that replaces the navigation
                            // stack, while the other branches push the page relatively.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                // If either value is missing, no page opens and no message is
                                // shown.
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {

                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync("SyralorWebPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/SyralorWebPage");
                                    }

                                }
                            }
                            else
                            {
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {
                                    await NavigationService.NavigateAsync("SyralorWebPage");
                                }
                            }
                        }
                        else
                        {
                            // The server's own message is shown for any code other than "0000".
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", Language.GetString("4"));
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync(Language.GetString("4"), ex.Message, "Ok");
            }
        }
    }
}
