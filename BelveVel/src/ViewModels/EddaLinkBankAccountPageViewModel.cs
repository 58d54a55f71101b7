/*
 * Backs the page that offers to link a bank account. The constructor picks the title and button
 * images by country, and any country other than IDR and VND gets the "_ph" images. Next asks
 * SyralorService for the "bind" web page and stores the returned address and authorization in
 * AppData.ViewURL and ViewURLAuthorization. It then opens SyralorWebPage, which reads both values
 * when it is created. Back navigates to EddaPaymentModePage.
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
    public class EddaLinkBankAccountPageViewModel: ViewModelBase
    {        
        /// <summary>
        /// Looked up once, when the instance is created.
        /// </summary>
        private string backStr = Language.GetString("228");
        private string imgTitle;
        private string btNext;
        private string titleString;
        private string selectString;

        public string ImgTitle
        {
            get => imgTitle;
            set => SetProperty(ref imgTitle, value);
        }
        public string BtNext
        {
            get => btNext;
            set => SetProperty(ref btNext, value);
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
        public EddaLinkBankAccountPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                ImgTitle = "edda_link_bank_title_indo";
                BtNext = "edda_link_bank_button_indo";
            }
            else if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                ImgTitle = "edda_link_bank_title_vn";
                BtNext = "edda_link_bank_button_vn";
            }
            else
            {
                ImgTitle = "edda_link_bank_title_ph";
                BtNext = "edda_link_bank_button_ph";
            }

            // SelectString is not set here, so it stays null.
            TitleString = Language.GetString("232");
            
            BackCommand = new DelegateCommand(OnBack);
            NextCommand = new DelegateCommand(next);
        }

        private async void OnBack()
        {
            await NavigationService.NavigateAsync($"EddaPaymentModePage");
        }

        /// <summary>
        /// Exceptions are caught inside LoadAccountData, so they do not escape this async void
        /// method.
        /// </summary>
        private async void next()
        {
            await LoadAccountData();
        }

        /// <summary>
        /// Requests the web page for action "bind" using AppData.MemberID and AppData.DeviceID.
        /// Code "0000" with both values present opens SyralorWebPage. Code "0000" with either value
        /// missing does nothing visible. Other codes show the server message, and a null result
        /// shows string "4".
        /// </summary>
        private async System.Threading.Tasks.Task LoadAccountData()
        {
            try
            {
                // The indicator stays up until the awaited navigation or alert inside the block
                // has finished.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    SyralorService service = new SyralorService();
                    Result result = await service.BindingAccountWebAsync(AppData.MemberID, AppData.DeviceID, "bind");
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Data that is not a JObject makes obj null, so the next line throws
                            // and the catch shows the exception message under string "4".
                            JObject obj = result.data as JObject;
                            // SyralorWebPageViewModel reads these when it is created, so they are
                            // set before navigating.
                            AppData.ViewURLAuthorization = obj["Authorization"]?.ToString();
                            AppData.ViewURL = obj["url"]?.ToString();

                            // Every branch, on iOS 12, other iOS versions and other platforms
                            // alike, navigates relatively to "SyralorWebPage". The platform checks
                            // do not change the route.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                if (AppData.ViewURL != null && AppData.ViewURLAuthorization != null)
                                {

                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync("SyralorWebPage");                                        
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("SyralorWebPage");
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
