/*
 * Shows the service contract in a web address held in Url and, through two commands, decides where
 * the user goes next based on shared AppData flags. When AppData.NeedUpdateContract is 1,
 * OnNavigatedTo asks Data6Service for the latest contract and then shows a notice in the user's
 * language. The version it loads stays in contract_version. Both commands compare that value with
 * today's date written as a yyyyMMdd integer, and Agree sends it back to the server. Without a
 * pending update, Cancel returns to the language's exchange page and Agree moves on to its scan
 * page.
 */
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class ConsentPageViewModel : ViewModelBase
    {
        public string Url { get { return url; } set { SetProperty(ref url, value); } }
        public string ViewTitle { get { return viewTitle; } set { SetProperty(ref viewTitle, value); } }
        public string Cancel { get { return cancel; } set { SetProperty(ref cancel, value); } }
        public string Agree { get { return agree; } set { SetProperty(ref agree, value); } }
        public string Text46 { get { return text46; } set { SetProperty(ref text46, value); } }
        public string Text136 { get { return text136; } set { SetProperty(ref text136, value); } }

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand AgreeCommand { get; }

        string url;
        string viewTitle;
        string cancel;
        string agree;
        /// <summary>
        /// Resolved once, when the view model is constructed, from the current Language resources;
        /// later language changes do not refresh these two texts.
        /// </summary>
        string text46 = Language.GetString("46");
        string text136 = Language.GetString("136");

        /// <summary>
        /// Fallback contract version, kept unless OnNavigatedTo gets a "0000" response. Both it and
        /// today's value are eight-digit yyyyMMdd integers, so an ordinary integer comparison
        /// orders them the same way as the dates they spell.
        /// </summary>
        int contract_version = 20211029;

        public ConsentPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = Language.GetString("163");
            // The language is appended as the numeric AppData.Language value in the leng query
            // parameter, e.g. language 2 gives "<ContractUrl>?leng=2". OnNavigatedTo may later
            // replace the whole Url with the server's address.
            Url = string.Format("{0}?leng={1}", AppData.ContractUrl, AppData.Language);
            CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
            AgreeCommand = new DelegateCommand(OnAgreeCommandExecuted);
            // Runs after the commands exist, so the page title and commands are ready before the
            // view binds.
            BindLang();
        }

        /// <summary>
        /// Declared async void as a Prism override, so the awaits below run after navigation has
        /// returned to the caller. Nothing happens here unless a contract update is pending.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            //檢查是否有新的合约
            if (AppData.NeedUpdateContract == 1)
            {
                // The loading overlay covers only the server call; it is disposed at the end of
                // the using block, before any alert is shown.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    var ds = new Data6Service();
                    var result = await ds.LoadContractAsync();
                    // Only code "0000" with a non-null result updates the version and address; on
                    // any other outcome the defaults from the field and the constructor stay in
                    // place.
                    if (result != null && result.code == "0000")
                    {
                        var jobj = result.data as JObject;
                        // The JToken is cast straight to int, and the null-conditional below makes
                        // Url null when the response has no url entry.
                        contract_version = (int)jobj["version"];
                        Url = jobj["url"]?.ToString();
                    }
                }
                    // Picks between two alert texts for the same language. They differ only in the
                    // quotation marks around the agree label. A user whose language is none of the
                    // three sees no alert in either branch.
                    if (Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) >= contract_version)
                    {
                        if (AppData.Language == (int)Models.Language.Types.VND)
                        {
                            await DisplayAlertAsync("1", "Chào bạn, đây là hợp đồng mới của dịch vụ chuyển tiền Alreren, vui lòng đọc kỹ nội dung hợp đồng. Nếu không có vấn đề thắc mắc gì về điều khoản trong hợp đồng này, hãy bấm “ĐỒNG Ý” để tiếp tục đăng nhập vào ứng dụng. Cám ơn");
                        }
                        else if (AppData.Language == (int)Models.Language.Types.IDR)
                        {
                            await DisplayAlertAsync("1", "Halo, ini adalah kontrak baru persetujuan untuk layanan pengiriman uang ALREREN. Harap baca dengan seksam. Jika tidak ada masalah dengan ketentuan kontrak, silahkan klik tombol \"SETUJU\" untuk lanjut masuk ke akun ALREREN anda. Terima kasih");
                        }
                        else if (AppData.Language == (int)Models.Language.Types.PHP)
                        {
                            await DisplayAlertAsync("1", "Hello, this is Alreren’s new contract. Please read carefully. If you don’t have any questions about the contract terms, please click Agree and continue to log in app. Thank you.");
                        }
                    }
                    else
                    {
                        // Reached when contract_version is still later than today's yyyyMMdd
                        // value.
                        if (AppData.Language == (int)Models.Language.Types.VND)
                        {
                            await DisplayAlertAsync("1", "Chào bạn, đây là hợp đồng mới của dịch vụ chuyển tiền Alreren, vui lòng đọc kỹ nội dung hợp đồng. Nếu không có vấn đề thắc mắc gì về điều khoản trong hợp đồng này, hãy bấm 'ĐỒNG Ý' để tiếp tục đăng nhập vào ứng dụng. Cám ơn");
                        }
                        else if (AppData.Language == (int)Models.Language.Types.IDR)
                        {
                            await DisplayAlertAsync("1", "Halo, ini adalah kontrak baru persetujuan untuk layanan pengiriman uang ALREREN. Harap baca dengan seksam. Jika tidak ada masalah dengan ketentuan kontrak, silahkan klik tombol 'SETUJU' untuk lanjut masuk ke akun ALREREN anda. Terima kasih");
                        }
                        else if (AppData.Language == (int)Models.Language.Types.PHP)
                        {
                            await DisplayAlertAsync("1", "Hello, this is Alreren’s new contract. Please read carefully. If you don’t have any questions about the contract terms, please click Agree and continue to log in app. Thank you.");
                        }
                    }
            }
        }

        void BindLang()
        {
            // Writes the backing field directly, using the same resource key as text136.
            viewTitle = Language.GetString("136");
        }

        /// <summary>
        /// Chooses the next page in three routes. If an update is pending and the contract date has
        /// passed, it goes to the main page. If an update is pending and the date has not passed,
        /// or no update is pending, it goes to the language's exchange page. goLogin keeps
        /// "LoginPage" when the language is none of the three.
        /// </summary>
        async void OnCancelCommandExecuted()
        {
            string goLogin = "LoginPage";
            if (AppData.NeedUpdateContract == 1)
            {
                // Strictly less than: on the day that equals contract_version this goes to the
                // exchange-page branch, whereas OnNavigatedTo already treats that day as reached.
                if (contract_version < Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")))
                {
                    // iOS uses an absolute Prism route, which resets the navigation stack; other
                    // platforms use the route stored in AppData for that language.
                    if (AppData.Language == (int)Models.Language.Types.IDR) goLogin = Device.RuntimePlatform == "iOS" ? "/IDRMainPage" : AppData.MainURL;
                    if (AppData.Language == (int)Models.Language.Types.VND) goLogin = Device.RuntimePlatform == "iOS" ? "/VNDMainPage" : AppData.MainURL2;
                    if (AppData.Language == (int)Models.Language.Types.PHP) goLogin = Device.RuntimePlatform == "iOS" ? "/PHPMainPage" : AppData.MainURL3;
                    await NavigationService.NavigateAsync(goLogin);
                }
                else
                {
                    if (AppData.Language == (int)Models.Language.Types.IDR) goLogin = "IDRExchangePage";
                    if (AppData.Language == (int)Models.Language.Types.VND) goLogin = "VNDExchangePage";
                    if (AppData.Language == (int)Models.Language.Types.PHP) goLogin = "PHPExchangePage";
                    // iOS major version 12 pushes the page onto the existing stack. Every other
                    // iOS version and every other platform prefixes "/" to navigate absolutely,
                    // which in Prism replaces the stack.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync(goLogin);
                        }
                        else
                        {
                            goLogin = "/" + goLogin;
                            await NavigationService.NavigateAsync(goLogin);
                        }

                    }
                    else
                    {
                        goLogin = "/" + goLogin;
                        await NavigationService.NavigateAsync(goLogin);
                    }

                }

            }
            else
            {
                // Same routing as the pending-update exchange branch. With an unmatched language
                // the default becomes "/LoginPage" outside iOS 12.
                if (AppData.Language == (int)Models.Language.Types.IDR) goLogin = "IDRExchangePage";
                if (AppData.Language == (int)Models.Language.Types.VND) goLogin = "VNDExchangePage";
                if (AppData.Language == (int)Models.Language.Types.PHP) goLogin = "PHPExchangePage";
                if (Device.RuntimePlatform == "iOS")
                {
                    if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                    {
                        await NavigationService.NavigateAsync(goLogin);
                    }
                    else
                    {
                        goLogin = "/" + goLogin;
                        await NavigationService.NavigateAsync(goLogin);
                    }

                }
                else
                {
                    goLogin = "/" + goLogin;
                    await NavigationService.NavigateAsync(goLogin);
                }
            }
            
        }

        /// <summary>
        /// With a pending update, records agreement to contract_version on the server before
        /// entering the main page. Otherwise it continues to the language's scan page.
        /// </summary>
        async void OnAgreeCommandExecuted()
        {
            if (AppData.NeedUpdateContract == 1)
            {
                var ds = new Data6Service();
                try
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loging...."))
                    {
                        // Sends the version loaded in OnNavigatedTo, or the field default if that
                        // load did not succeed.
                        var result = await ds.UpdateContract(contract_version);
                        // A null result closes the overlay with no message and no navigation.
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                string goLogin = "LoginPage";
                                // Same main-page routing as Cancel, including the "LoginPage"
                                // default for other languages.
                                if (AppData.Language == (int)Models.Language.Types.IDR) goLogin = Device.RuntimePlatform == "iOS" ? "/IDRMainPage" : AppData.MainURL;
                                if (AppData.Language == (int)Models.Language.Types.VND) goLogin = Device.RuntimePlatform == "iOS" ? "/VNDMainPage" : AppData.MainURL2;
                                if (AppData.Language == (int)Models.Language.Types.PHP) goLogin = Device.RuntimePlatform == "iOS" ? "/PHPMainPage" : AppData.MainURL3;
                                await NavigationService.NavigateAsync(goLogin);
                            }
                            else
                            {
                                // Shows the server's own message when the code is not "0000"; the
                                // user stays on this page.
                                await DisplayAlertAsync("2", result.message);
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            else
            {
                // For each language, the ARC scan page replaces the plain one when
                // AppData.CanRunNewRegisterUI is 1. A language other than the three does nothing.
                if (AppData.Language == (int)Models.Language.Types.IDR)
                {
                    string goScan = "IDRScanPage";
                    if (AppData.CanRunNewRegisterUI == 1) goScan = "IDRScanARCPage";
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync(goScan);
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("/" + goScan);
                        }

                    }
                    else
                    {
                        // Outside iOS this pushes a relative route, unlike Cancel, which navigates
                        // absolutely on these platforms.
                        await NavigationService.NavigateAsync(goScan);
                    }
                }
                else if (AppData.Language == (int)Models.Language.Types.VND)
                {
                    string goScan = "VNDScanPage";
                    if (AppData.CanRunNewRegisterUI == 1) goScan = "VNDScanARCPage";
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync(goScan);
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("/" + goScan);
                        }

                    }
                    else
                    {
                        await NavigationService.NavigateAsync(goScan);
                    }
                }
                else if (AppData.Language == (int)Models.Language.Types.PHP)
                {
                    string goScan = "PHPScanPage";
                    if (AppData.CanRunNewRegisterUI == 1) goScan = "PHPScanARCPage";
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync(goScan);
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("/" + goScan);
                        }

                    }
                    else
                    {
                        await NavigationService.NavigateAsync(goScan);
                    }
                }
            }
        }

    }
}
