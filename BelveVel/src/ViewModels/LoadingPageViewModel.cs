/*
 * Runs at startup on the loading page. It checks which API can be reached, points AppData at the
 * matching base URL, loads the server's app info and language strings, and then picks the first
 * page to open. OnNavigatedTo does the check on the main thread under a loading overlay. It then
 * hands off to Load for the full flow or to PreLoad for the pre-registration flow. Both flows
 * write their results into the static AppData and route by AppData.Language. Load retries itself
 * on any exception, up to a budget kept in error_count. PreLoad passes its failures to
 * OnNavigatedTo, which shows them as an alert.
 */
using Acr.UserDialogs;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;

namespace BelveVel.ViewModels
{
    /// <summary>
    /// Holds only the retry counter. All results of the startup work go into the static AppData and
    /// show up as navigation or alerts.
    /// </summary>
    public class LoadingPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Counts failed Load attempts during the current visit to this page. The recursive retries
        /// of Load share it, and OnNavigatedTo resets it to zero, so each arrival starts with a
        /// fresh budget.
        /// </summary>
        private int error_count;
        /// <summary>
        /// Hands both services to ViewModelBase. The methods below reach them through
        /// NavigationService and DialogService.
        /// </summary>
        public LoadingPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
        }

        /// <summary>
        /// Prism calls this when the page is shown. It is async void, so Prism does not wait for
        /// it. All real work is queued into the main-thread callback below, and that callback's own
        /// catch turns failures into an alert.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Resets the budget before Load runs. A page shown again after an earlier failed run
            // can therefore retry ten more times.
            error_count = 0;

            // Queued to the main thread because the overlay, the alerts and the navigation all
            // touch the UI. The queued lambda is async, so this call returns at once and
            // OnNavigatedTo ends before the work finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The overlay is disposed when this using block ends. That happens only after Load
                // or PreLoad has completed or thrown, including all of Load's retries, so the
                // overlay stays up for the whole startup.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    try
                    {
                        PreRegisterService preRegisterService = new PreRegisterService();
                        // The reachability check chooses between the two flows. ApiUrl and
                        // isPreRegister are written before the chosen flow is awaited, so they
                        // already hold the chosen mode when that flow creates its services.
                        if (await preRegisterService.CheckCanConnectTW())
                        {
                            AppData.ApiUrl = AppData.ApiUrlForTawainIP;
                            AppData.isPreRegister = false;
                            await Load();
                        }
                        else
                        {
                            // The pre-registration API is used whenever the check returns false.
                            // If the check itself throws, neither flow runs and the catch below
                            // shows the error.
                            AppData.ApiUrl = AppData.PreRegisterApiUrl;
                            AppData.isPreRegister = true;
                            await PreLoad();
                        }

                    }
                    catch (Exception e)
                    {
                        // Reached when CheckCanConnectTW throws, when PreLoad throws, or when Load
                        // gives up after its retries. The exception message is shown as is and no
                        // navigation follows, so the loading page stays.
                        await DialogService.DisplayAlertAsync("Error", e.Message, "Ok");
                    }
                }

            });

        }

        /// <summary>
        /// Full startup flow. It resets the token and the language list, fetches app info, and
        /// copies optional flags from the response into AppData. It then follows the first matching
        /// rule: update mode, pending SMS registration or phone change, stored login, no language,
        /// then per-language pages. Every path ends in a navigation, an alert, or a silent return
        /// that leaves the loading page shown.
        /// </summary>
        private async System.Threading.Tasks.Task Load()
        {
            try
            {
                // A new GUID is made on every call, each retry included, so the token is never
                // kept across attempts.
                AppData.DeviceToken = Guid.NewGuid().ToString();
                // Emptied up front so that no strings from an earlier attempt remain. The SMS
                // branch below appends to this list, while the main route replaces it.
                AppData.LangObjects = new List<LangObject>();
                Data6Service serviceApi6 = new Data6Service();
                // A code of "0000" leads to routing and "9012" to the update branch. Any other
                // code is shown with the server's message.
                Result result = await serviceApi6.LoadInfoAsync();

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        // CustomUrl is written only when CountryId matches the VND type; otherwise
                        // it keeps its earlier value.
                        if (AppData.CountryId == (int)Models.Language.Types.VND)
                        {
                            //Indonesia
                            AppData.CustomUrl = "https://line.me/R/ti/p/%40example";
                        }

                        // rData is null when data is not a JObject. The first lookup below would
                        // then throw, and the call would go into the retry catch.
                        JObject rData = result.data as JObject;

                        //IOS
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // The JObject indexer returns null for an absent key, so each field
                            // below is optional and a missing one leaves its AppData value
                            // unchanged. A present value that cannot convert to int throws and
                            // leads to a retry.
                            if (rData["IOSRegisterUI"] != null)
                            {
                                AppData.CanRunNewRegisterUI = (int)rData["IOSRegisterUI"];
                            }
                        }
                        else
                        {
                            //Android
                            if (rData["AndroidRegisterUI"] != null)
                            {
                                AppData.CanRunNewRegisterUI = (int)rData["AndroidRegisterUI"];
                            }
                        }



                        if (rData["RegisterScreen"] != null)
                        {
                            AppData.RegisterScreen = (int)rData["RegisterScreen"];
                        }

                        if (rData["CameraCaptrue"] != null)
                        {
                            // The key is read under the spelling CameraCaptrue. The token is
                            // turned back into JSON text and deserialized as a list of
                            // AppCameraCapture, which replaces the whole list.
                            AppData.CameraCapture = JsonConvert.DeserializeObject<List<AppCameraCapture>>(rData["CameraCaptrue"].ToString());
                        }

                        if (rData["CustNotice"] != null)
                        {
                            AppData.CustNotice = (int)rData["CustNotice"];
                        }

                        // Update mode comes before every routing rule below. Example: UpdateMode
                        // given as the string "1" or the number 1 passes the test, because
                        // ToString gives "1" for both.
                        if (rData.ContainsKey("UpdateMode") == true)
                        {
                            if (rData["UpdateMode"]?.ToString() == "1")
                            {
                                Data3Service serviceApi3 = new Data3Service();
                                Result result_12 = await serviceApi3.LoadLangDataAsync(AppData.Language);

                                // If the language call returns another code, LangObjects stays
                                // empty, yet the navigation below still runs.
                                if (result_12.code == "0000")
                                {
                                    foreach (var item in (JArray)result_12.data)
                                    {
                                        string key = item["key"]?.ToString();
                                        string value = item["value"]?.ToString();
                                        AppData.LangObjects.Add(new LangObject()
                                        {
                                            key = key,
                                            value = value,
                                        });
                                    }
                                }

                                // An absolute path with a NavigationPage wrapper, so the loading
                                // page is replaced rather than kept on the stack. The return means
                                // CanUseOldVersion, RegisterStatus and the flags after them are
                                // not read in this mode.
                                await NavigationService.NavigateAsync("/NavigationPage/UploadPhotoPage");
                                return;
                            }
                        }

                        // The server's register status, 0 when RegisterStatus is absent. It is
                        // separate from AppData.LoginStatus, which is checked further down.
                        int loginstatus = 0;
                        if (rData["CanUseOldVersion"] != null)
                        {
                            AppData.CanUseOldVersion = (int)rData["CanUseOldVersion"];
                        }

                        if (rData["RegisterStatus"] != null)
                        {
                            //0] ．App下載－執行登入判別
                            //1] ．身份證與本人－進入「開始使用」
                            //2] ．身份證與本人－進入驗證碼頁面
                            //3] ．直接交易－執行現有的App動作
                            loginstatus = (int)rData["RegisterStatus"];
                        }

                        if (rData["CanThai"] != null)
                        {
                            AppData.CanThai = (int)rData["CanThai"];
                        }
                        if (rData["EddaButton"] != null)
                        {
                            // Stored as text, unlike the int flags around it.
                            AppData.EddaButton = rData["EddaButton"]?.ToString();
                        }
                        if (rData["SyralorEdda"] != null)
                        {
                            AppData.SyralorEdda = (int)rData["SyralorEdda"];
                        }

                        // Status 1 or a phone change sends the user to SMS verification before any
                        // login or language rule. Example: RegisterStatus 3 with ChangePhone 0
                        // skips this branch, while RegisterStatus 0 with ChangePhone 1 enters it.
                        if (loginstatus == 1 || AppData.ChangePhone == 1)
                        {
                            // Phone becomes null when RegisterPhone is absent.
                            AppData.Phone = rData["RegisterPhone"]?.ToString();

                            //Language
                            Data3Service serviceLang = new Data3Service();
                            // Strings are appended to the list emptied at the top of Load. A
                            // non-success code or null data returns without navigating, which
                            // leaves the loading page on screen.
                            Result result_2 = await serviceLang.LoadLangDataAsync(AppData.Language);
                            if (result_2.code == "0000")
                            {
                                JArray lang = (JArray)result_2.data;
                                if (lang != null)
                                {
                                    foreach (var item in lang)
                                    {
                                        string key = item["key"]?.ToString();
                                        string value = item["value"]?.ToString();
                                        AppData.LangObjects.Add(new LangObject()
                                        {
                                            key = key,
                                            value = value,
                                        });
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }

                            // The three language-specific pages are used only when ChangePhone is
                            // 0. Example: Language IDR with ChangePhone 1 fails the first three
                            // tests and opens SMSPage.
                            if (AppData.Language == (int)Models.Language.Types.VND && AppData.ChangePhone == 0)
                            {
                                //VN
                                await DisplayAlertAsync("1", "Chào bạn, bạn chưa đăng ký thành viên Alreren thành công, do không nhập Mã xác nhận. Vui lòng bấm vào 'GỬI LẠI MÃ XÁC NHẬN', mã sẽ được gửi vào tin nhắn điện thoại và nhập lại trong 5 phút");
                                // A relative path, so the new page is pushed on top of the loading
                                // page instead of replacing the stack.
                                await NavigationService.NavigateAsync("VNDSMSPage2");
                                return;
                            }
                            else if (AppData.Language == (int)Models.Language.Types.IDR && AppData.ChangePhone == 0)
                            {
                                //ID
                                await DisplayAlertAsync("1", "member anda belum berhasil, karena anda belum memasukkan kode verifikasi. Silakan klik tombol 'KIRIM KODE VERIFIKASI', kode akan dikirim melalui SMS dan batas kode berlaku selama 5 menit");
                                await NavigationService.NavigateAsync("IDRSMSPage2");
                                return;
                            }
                            else if (AppData.Language == (int)Models.Language.Types.PHP && AppData.ChangePhone == 0)
                            {
                                //PH
                                await DisplayAlertAsync("1", "Hello, you have not registered Alreren member successfully, because you did not enter your verification code.  Please click on 'Resend the verification code', the code will be sent to your phone number by sms and re-enter in 5 minutes");
                                await NavigationService.NavigateAsync("PHPSMSPage2");
                                return;
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("SMSPage");
                            }
                            // This return keeps the SMS branch from reaching the login and
                            // language rules.
                            return;
                        }
                        else if (AppData.LoginStatus == 1)
                        {
                            // Uses the stored AppData.LoginStatus, not the server's
                            // RegisterStatus. The target is whatever route MainURL holds.
                            await NavigationService.NavigateAsync(AppData.MainURL);
                            return;
                        }
                        else if (AppData.Language == 0)
                        {
                            // A Language of 0 goes to LangPage before any strings are loaded,
                            // because the load below is keyed by AppData.Language.
                            await NavigationService.NavigateAsync("/LangPage");
                            return;
                        }

                        //Language
                        Data3Service serviceLang1 = new Data3Service();
                        Result result_1 = await serviceLang1.LoadLangDataAsync(AppData.Language);
                        if (result_1.code == "0000")
                        {
                            JArray lang = (JArray)result_1.data;
                            if (lang != null)
                            {
                                // A fresh list replaces the one from the top of Load, so only this
                                // response's strings remain.
                                AppData.LangObjects = new List<LangObject>();
                                foreach (var item in lang)
                                {
                                    string key = item["key"]?.ToString();
                                    string value = item["value"]?.ToString();
                                    AppData.LangObjects.Add(new LangObject()
                                    {
                                        key = key,
                                        value = value,
                                    });
                                }

                                // When ShowPage is set, routing stops here once (it is cleared), but
                                // the page opens only if a login token exists. Without a token the
                                // loading page stays on screen.
                                if (!string.IsNullOrEmpty(AppData.ShowPage))
                                {
                                    var showPage = AppData.ShowPage;
                                    AppData.ShowPage = null;
                                    if (!string.IsNullOrEmpty(AppData.LoginToken))
                                        await NavigationService.NavigateAsync(showPage);
                                    return;
                                }

                                // Routing by language. For IDR, VND and PHP alike, RegisterPage 0
                                // opens the exchange page, and any other value restores the stored
                                // member and resumes registration. Any other language goes to the
                                // login page.
                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    // 檢查是否跑過科技
                                    var preMemberStatus = await LoadPreMemberData();
                                    // Only IDR checks pre-registration, and a true answer opens
                                    // ConsentPage ahead of any registration state. Exceptions from
                                    // that check land in the retry catch below.
                                    if (preMemberStatus == true)
                                    {
                                        await NavigationService.NavigateAsync("ConsentPage");
                                        return;
                                    }

                                    //ID
                                    if (AppData.RegisterPage == 0)
                                    {
                                        // If Prism reports the navigation as failed, the login
                                        // page is opened instead, so the user does not stay on the
                                        // loading page.
                                        var navigationResult = await NavigationService.NavigateAsync("/NavigationPage/IDRExchangePage");
                                        if (navigationResult.Success)
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/LoginPage");
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // A saved member replaces AppData.member. When nothing is
                                        // stored, the previous value is kept.
                                        Member reader = AppData.LoadObject<Member>("AppMember");
                                        if (reader != null)
                                        {
                                            AppData.member = reader;
                                        }

                                        // CanRunNewRegisterUI comes from the platform-specific
                                        // flag read above. RegisterPage 1 and 2 each map to one
                                        // page. Any other nonzero value, such as 3, matches
                                        // neither test, so no navigation happens and the loading
                                        // page stays.
                                        if (AppData.CanRunNewRegisterUI == 1)
                                        {
                                            //New Style
                                            if (AppData.RegisterPage == 1)
                                            {
                                                await NavigationService.NavigateAsync("/IDRRegisterPage2");
                                            }

                                            if (AppData.RegisterPage == 2)
                                            {
                                                await NavigationService.NavigateAsync("/IDRRegisterInputPage");
                                            }
                                        }
                                        else
                                        {
                                            //Original Style
                                            if (AppData.RegisterPage == 1)
                                            {
                                                await NavigationService.NavigateAsync("/IDRScanPreviewPage");
                                            }

                                            if (AppData.RegisterPage == 2)
                                            {
                                                await NavigationService.NavigateAsync("/IDRRegister2Page");
                                            }
                                        }
                                    }
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {//VN
                                    // Same rules as the IDR branch, except that no
                                    // pre-registration check is made.
                                    if (AppData.RegisterPage == 0)
                                    {
                                        var navigationResult = await NavigationService.NavigateAsync("/NavigationPage/VNDExchangePage");
                                        if (navigationResult.Success)
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/LoginPage");
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        Member reader = AppData.LoadObject<Member>("AppMember");
                                        if (reader != null)
                                        {
                                            AppData.member = reader;
                                        }

                                        if (AppData.CanRunNewRegisterUI == 1)
                                        {
                                            //New Style
                                            if (AppData.RegisterPage == 1)
                                            {
                                                await NavigationService.NavigateAsync("/VNDRegisterPage2");
                                            }

                                            if (AppData.RegisterPage == 2)
                                            {
                                                await NavigationService.NavigateAsync("/VNDRegisterInputPage");
                                            }
                                        }
                                        else
                                        {
                                            //Original Style
                                            if (AppData.RegisterPage == 1)
                                            {
                                                await NavigationService.NavigateAsync("/VNDScanPreviewPage");
                                            }

                                            if (AppData.RegisterPage == 2)
                                            {
                                                await NavigationService.NavigateAsync("/VNDRegister2Page");
                                            }
                                        }
                                    }
                                }
                                else if (AppData.Language == (int)Models.Language.Types.PHP)
                                {
                                    //PH
                                    if (AppData.RegisterPage == 0)
                                    {
                                        // Same rules again, with the PHP pages.
                                        var navigationResult = await NavigationService.NavigateAsync("/NavigationPage/PHPExchangePage");
                                        if (navigationResult.Success)
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/LoginPage");
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        Member reader = AppData.LoadObject<Member>("AppMember");
                                        if (reader != null)
                                        {
                                            AppData.member = reader;
                                        }

                                        if (AppData.CanRunNewRegisterUI == 1)
                                        {
                                            //New Style
                                            if (AppData.RegisterPage == 1)
                                            {
                                                await NavigationService.NavigateAsync("/PHPRegisterPage2");
                                            }

                                            if (AppData.RegisterPage == 2)
                                            {
                                                await NavigationService.NavigateAsync("/PHPRegisterInputPage");
                                            }
                                        }
                                        else
                                        {
                                            //Original Style
                                            if (AppData.RegisterPage == 1)
                                            {
                                                await NavigationService.NavigateAsync("/PHPScanPreviewPage");
                                            }

                                            if (AppData.RegisterPage == 2)
                                            {
                                                await NavigationService.NavigateAsync("/PHPRegister2Page");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other nonzero Language goes straight to the login page
                                    // without reading RegisterPage or the stored member.
                                    await NavigationService.NavigateAsync("/LoginPage");
                                }

                            }
                            else
                            {
                                // The language data is null, so the alert is shown and no
                                // navigation follows.
                                await DisplayAlertAsync("Error", "Language Error");
                            }
                        }
                        else
                        {
                            // A non-success code from the language service ends the flow with the
                            // same alert.
                            await DisplayAlertAsync("Error", "Language Error");
                        }
                    }
                    else if (result.code == "9012")
                    {
                        //APP有新版本
                        JObject info = result.data as JObject;
                        // The alert text depends on AppData.Language, and the store is opened
                        // afterwards. No navigation follows, so the loading page stays behind the
                        // store.
                        if (AppData.Language == (int)Models.Language.Types.IDR)
                        {
                            //ID
                            await DisplayAlertAsync("1", "Perbaharui aplikasi ALREREN ke versi terbaru", "perbaharui");
                        }
                        else if (AppData.Language == (int)Models.Language.Types.VND)
                        {
                            //VN
                            await DisplayAlertAsync("1", "Cập nhật ứng dụng Alreren lên phiên bản mới nhất", "Cập nhật");
                        }
                        else
                        {
                            //Default English
                            await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                        }

                        // UpdateURL is read on every platform but opened only on Android. If the
                        // key is absent, the ToString call throws and the retry catch handles it.
                        string route = info["UpdateURL"].ToString();

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Xamarin.Essentials.Launcher.OpenAsync(route);
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            // iOS opens a fixed store link instead of UpdateURL. Other platforms
                            // open nothing.
                            await Xamarin.Essentials.Launcher.OpenAsync("https://itunes.apple.com/us/app/app/id0000000000?l=zh&ls=1&mt=8");
                        }
                    }
                    else
                    {
                        // Any other code shows the server's message. No retry is made, because
                        // nothing is thrown.
                        await DisplayAlertAsync("Error", result.message);
                    }
                }
                else
                {
                    // A null result from the info service is shown as a generic error, again
                    // without a retry.
                    await DisplayAlertAsync("Error", "System Error");
                }
            }
            catch
            {
                // Any exception above restarts Load from the top, whether it came from a service,
                // a dialog or a navigation. Example: error_count goes 1, 2, up to 10 with a retry
                // each time, so at most eleven attempts run; the eleventh failure makes it 11 and
                // the exception is rethrown.
                error_count++;
                if (error_count <= 10)
                {
                    // The retry starts at once, with no wait, and repeats every service call and
                    // AppData write.
                    await Load();
                }
                else
                {
                    // The rethrow passes through the catch of each outer recursive call, which
                    // increments the count again and rethrows, until it reaches the alert in
                    // OnNavigatedTo.
                    throw;
                }

            }

        }

        /// <summary>
        /// Pre-registration flow, used when the reachability check returns false. It fetches app
        /// info but reads only RegisterScreen and CameraCaptrue from it, then loads strings. It
        /// routes either to WebPage at PreRegisterUrl or to a language or exchange page, and unlike
        /// Load it never retries.
        /// </summary>
        private async System.Threading.Tasks.Task PreLoad()
        {
            try
            {
                // Token and list are reset just as in Load.
                AppData.DeviceToken = Guid.NewGuid().ToString();
                AppData.LangObjects = new List<LangObject>();
                Data6Service serviceApi6 = new Data6Service();
                Result result = await serviceApi6.LoadInfoAsync();

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        if (AppData.CountryId == (int)Models.Language.Types.VND)
                        {
                            //Indonesia
                            AppData.CustomUrl = "https://line.me/R/ti/p/%40example";
                        }

                        JObject rData = result.data as JObject;

                        if (rData["RegisterScreen"] != null)
                        {
                            AppData.RegisterScreen = (int)rData["RegisterScreen"];
                        }

                        if (rData["CameraCaptrue"] != null)
                        {
                            AppData.CameraCapture = JsonConvert.DeserializeObject<List<AppCameraCapture>>(rData["CameraCaptrue"].ToString());
                        }
                        //Language
                        Data3Service serviceApi3 = new Data3Service();
                        // Unlike in Load, the strings are loaded before the Language 0 check, so
                        // this call runs even when AppData.Language is 0.
                        Result result_1 = await serviceApi3.LoadLangDataAsync(AppData.Language);
                        if (result_1.code == "0000")
                        {
                            JArray lang = (JArray)result_1.data;
                            if (lang != null)
                            {
                                AppData.LangObjects = new List<LangObject>();
                                foreach (var item in lang)
                                {
                                    string key = item["key"]?.ToString();
                                    string value = item["value"]?.ToString();
                                    AppData.LangObjects.Add(new LangObject()
                                    {
                                        key = key,
                                        value = value,
                                    });
                                }

                                if (AppData.Language == 0)
                                {
                                    await NavigationService.NavigateAsync("/LangPage");
                                    return;
                                }

                                // A PreMember saved earlier decides the route: when one is stored,
                                // ViewURL is set to PreRegisterUrl before WebPage is opened.
                                PreMember member = AppData.LoadObject<PreMember>("PreMember");

                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    if (member != null)
                                    {
                                        AppData.ViewURL = AppData.PreRegisterUrl;
                                        await NavigationService.NavigateAsync("/WebPage");
                                    }
                                    else
                                    {
                                        // Without a stored PreMember, IDR opens its exchange
                                        // pre-page, while VND and PHP return to LangPage.
                                        await NavigationService.NavigateAsync("/NavigationPage/IDRExchangePrePage");
                                    }
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {//VN
                                    if (member != null)
                                    {
                                        AppData.ViewURL = AppData.PreRegisterUrl;
                                        await NavigationService.NavigateAsync("/WebPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/LangPage");
                                    }
                                }
                                else if (AppData.Language == (int)Models.Language.Types.PHP)
                                {
                                    //PH
                                    if (member != null)
                                    {
                                        AppData.ViewURL = AppData.PreRegisterUrl;
                                        await NavigationService.NavigateAsync("/WebPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/LangPage");
                                    }
                                }
                                else
                                {
                                    // Any other nonzero language opens the web page whether or not
                                    // a PreMember is stored.
                                    AppData.ViewURL = AppData.PreRegisterUrl;
                                    await NavigationService.NavigateAsync("/WebPage");
                                }

                            }
                            else
                            {
                                // Null language data or a non-success code stops the flow with an
                                // alert and no navigation.
                                await DialogService.DisplayAlertAsync("Error", "language Error", "OK");
                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("Error", "language Error", "Ok");
                        }

                    }
                    else if (result.code == "9012")
                    {
                        //APP有新版本
                        JObject info = result.data as JObject;
                        if (AppData.Language == (int)Models.Language.Types.IDR)
                        {
                            //ID
                            await DisplayAlertAsync("1", "Perbaharui aplikasi ALREREN ke versi terbaru", "perbaharui");
                        }
                        else if (AppData.Language == (int)Models.Language.Types.VND)
                        {
                            //VN
                            await DisplayAlertAsync("1", "Cập nhật ứng dụng Alreren lên phiên bản mới nhất", "Cập nhật");
                        }
                        else
                        {
                            //Default English
                            await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                        }

                        string route = info["UpdateURL"].ToString();

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await Xamarin.Essentials.Launcher.OpenAsync(route);
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            await Xamarin.Essentials.Launcher.OpenAsync("https://itunes.apple.com/us/app/app/id0000000000?l=zh&ls=1&mt=8");
                        }
                    }
                    else
                    {
                        // PreLoad shows its alerts through DialogService with an explicit button
                        // text, unlike the DisplayAlertAsync calls in Load.
                        await DialogService.DisplayAlertAsync("Error", result.message, "Ok");
                    }

                }
                else
                {
                    await DialogService.DisplayAlertAsync("Error", "System Error", "Ok");
                }
            }
            catch
            {
                // This catch only rethrows, so any failure goes straight to the alert in
                // OnNavigatedTo with no retry.
                throw;
            }

        }


        /// <summary>
        /// Returns true only when HasPreRegister gives a non-null result with code "0000" and data
        /// that is true. Any other code, a null result or false data yields false. Exceptions are
        /// not caught here, so when Load calls this method they lead to a retry there.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> LoadPreMemberData()
        {
            // 檢查是否跑過科技
            PreRegisterService preRegisterService = new PreRegisterService();
            Result queryResult = await preRegisterService.HasPreRegister();
            if (queryResult != null)
            {
                if (queryResult.code == "0000")
                {
                    // data is cast straight to bool, so a value of another type throws instead of
                    // giving false.
                    if ((bool)queryResult.data == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


    }
}
