/*
 * Backs the page where the user picks a payment mode. Next asks SyralorService whether the member
 * already has a linked account and stores the returned account in AppData.EddaSyralorAccount. It
 * then opens EddaAccountSettingsPage when an account is linked and EddaLinkBankAccountPage when
 * none is. Back goes to the IDR, VND or PHP main page and does nothing for any other country id.
 * The button image and texts are set once in the constructor.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class EddaPaymentModePageViewModel : ViewModelBase
    {
        private string btSyralor;
        private string titleString;
        private string selectString;
        /// <summary>
        /// Looked up once, when the instance is created.
        /// </summary>
        private string backStr = Language.GetString("228");

        public string BtSyralor
        {
            get => btSyralor;
            set => SetProperty(ref btSyralor, value);
        }        
        public string TitleString
        {
            get => titleString;
            set => SetProperty(ref titleString, value);
        }

        public string SelectString
        {
            get => selectString;
            set => SetProperty(ref selectString, value);
        }

        public string BackStr
        {
            get => backStr;
            set => SetProperty(ref backStr, value);
        }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand NextCommand { get; }
        public EddaPaymentModePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            
            // Any country other than IDR and VND gets the "_ph" image.
            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                BtSyralor = "edda_syralor_bank_account_indo";
            }
            else if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                BtSyralor = "edda_syralor_bank_account_vn";
            }
            else
            {
                BtSyralor = "edda_syralor_bank_account_ph";
            }            
            TitleString = Language.GetString("229");
            SelectString = Language.GetString("231");
            BackCommand = new DelegateCommand(OnBack);
            NextCommand = new DelegateCommand(next);
        }

        private async void OnBack()
        {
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

        /// <summary>
        /// A thrown service call or bad data is caught here and shown as an error.
        /// </summary>
        private async void next()
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                SyralorService service = new SyralorService();
                // Sends AppData.MemberID and AppData.DeviceID.
                Result result = await service.hasBindingSyralor(AppData.MemberID, AppData.DeviceID);
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        JObject obj = result.data as JObject;
                        // The cast needs "has" to be a JSON boolean. A missing or null "has", or
                        // data that is not a JObject, throws into the catch below.
                        bool has = (bool)obj["has"];
                        // Set before branching so EddaAccountSettingsPageViewModel can read it in
                        // its constructor. It is null when the response has no "account" field.
                        AppData.EddaSyralorAccount = obj["account"]?.ToString();

                        // All three inner branches navigate relatively to the same page, so the
                        // platform and version checks do not change the result.
                        if (!has)
                        {
                            if (Device.RuntimePlatform == "iOS")
                            {
                                if (DeviceInfo.Version.Major == 12)
                                {
                                    await NavigationService.NavigateAsync("EddaLinkBankAccountPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("EddaLinkBankAccountPage");
                                }
                            }
                            else
                            {
                                if (Device.RuntimePlatform != "iOS")
                                {
                                    await NavigationService.NavigateAsync("EddaLinkBankAccountPage");
                                }
                            }
                        }
                        
                        // has is a local that does not change, so exactly one of the two blocks
                        // runs.
                        if (has)
                        {

                            if (Device.RuntimePlatform == "iOS")
                            {
                                if (DeviceInfo.Version.Major == 12)
                                {
                                    await NavigationService.NavigateAsync("EddaAccountSettingsPage");
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("EddaAccountSettingsPage");
                                }
                            }
                            else
                            {
                                if (Device.RuntimePlatform != "iOS")
                                {
                                    await NavigationService.NavigateAsync("EddaAccountSettingsPage");
                                }
                            }
                            
                        }
                    }
                    else
                    {
                        // For any code other than "0000", the server's message is shown.
                        await DisplayAlertAsync("2", result.message);
                    }
                }
                else
                {
                    await DisplayAlertAsync("2", Language.GetString("4"));
                }
            }
            }
            catch (Exception)
            {
                // The exception message is not shown here; the user sees string "4" instead.
                await DisplayAlertAsync("2", Language.GetString("4"));
            }
        }
    }
}
