/*
 * Drives the login screen: localized labels, the account and password entries, and commands that
 * open AppData.CustomUrl or navigate to registration, password recovery, phone change, language
 * and rate pages. Login checks the input and a failure lockout kept in AppData, calls
 * Data3Service.LoginAsync, and on code 0000 copies the member's profile, URLs and bank list from
 * the JSON reply into AppData. It then takes one route in a fixed order: country lock, re-consent,
 * forced password change, update prompt, unreviewed member, ARC expiry warning, and finally a main
 * page chosen by language and ModelVersion. Other reply codes update the failure counter, open a
 * store page or show the server's message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    /// <summary>
    /// Holds no session state of its own: what Login learns is written to static members of
    /// AppData, which the constructor and Customer also read.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand RegisterCommand { get; set; }
        public DelegateCommand RateCommand { get; set; }
        public DelegateCommand ChangeCommand { get; set; }

        /// <summary>
        /// Labels are looked up once when the view model is created; changing the language
        /// afterwards does not refresh them unless the properties are set again.
        /// </summary>
        private string text1 = Language.GetString("更改電話號碼");
        public string Text1
        {
            get { return text1; }
            set { SetProperty(ref text1, value);}
        }
        /// <summary>
        /// Text8 to Text14 start null and are filled in the constructor through their setters, so
        /// each assignment raises a change notification.
        /// </summary>
        private string text8 ;
        public string Text8
        {
            get { return text8; }
            set { SetProperty(ref text8, value); }
        }
        private string text9;
        public string Text9
        {
            get { return text9; }
            set { SetProperty(ref text9, value); }
        }
        private string text10;
        public string Text10
        {
            get { return text10; }
            set { SetProperty(ref text10, value); }
        }
        private string text11;
        public string Text11
        {
            get { return text11; }
            set { SetProperty(ref text11, value); }
        }
        private string text12;
        public string Text12
        {
            get { return text12; }
            set { SetProperty(ref text12, value); }
        }
        private string text13;
        public string Text13
        {
            get { return text13; }
            set { SetProperty(ref text13, value); }
        }
        private string text14;
        public string Text14
        {
            get { return text14; }
            set { SetProperty(ref text14, value); }
        }
        private string text107 = Language.GetString("107");
        public string Text107
        {
            get { return text107; }
            set { SetProperty(ref text107, value); }
        }
        private string text156 = Language.GetString("156");
        public string Text156
        {
            get { return text156; }
            set { SetProperty(ref text156, value); }
        }
        /// <summary>
        /// Prefilled in the constructor from AppData.LoginAccount, which Login writes only after
        /// the country lock and re-consent checks have passed.
        /// </summary>
        private string account;
        public string Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }
        /// <summary>
        /// Handed only to LoginAsync; nothing in this class copies it into AppData.
        /// </summary>
        private string password;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        /// <summary>
        /// Set true in the constructor on iOS or when AppData.AppType is 0; otherwise it keeps the
        /// default false.
        /// </summary>
        private bool showChange;
        public bool ShowChange
        {
            get { return showChange; }
            set { SetProperty(ref showChange, value); }
        }
        public DelegateCommand CustomerCommand { get; }
        public DelegateCommand ForgetCommand { get; }
        public DelegateCommand LangCommand { get; }
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // All handlers are async void, so DelegateCommand starts them without waiting for them
            // to finish; Login is the only one with its own try block.
            RegisterCommand = new DelegateCommand(Register);
            LoginCommand = new DelegateCommand(Login);
            CustomerCommand = new DelegateCommand(Customer);
            ForgetCommand = new DelegateCommand(ForgetAsync);
            LangCommand = new DelegateCommand(Lang);
            RateCommand = new DelegateCommand(Rate);
            ChangeCommand = new DelegateCommand(ChangeAsync);
            Text8 = Language.GetString("8");
            Text9 = Language.GetString("9");
            Text10 = Language.GetString("10");
            Text11 = Language.GetString("11");
            Text12 = Language.GetString("12");
            Text13 = Language.GetString("13");
            Text14 = Language.GetString("14");
            if(Device.RuntimePlatform == "iOS" || AppData.AppType == 0)
            {
                ShowChange = true;
            }
            var d = CultureInfo.CurrentCulture.Name;
            Account = AppData.LoginAccount;
        }
        /// <summary>
        /// On platforms other than Android this command does nothing. AppData.CustomUrl is
        /// refreshed from each login reply with code 0000.
        /// </summary>
        private async void Customer()
        {
            if (Device.RuntimePlatform == "Android")
            {
                await Launcher.OpenAsync(AppData.CustomUrl);
            }
        }
        private async void Lang()
        {
            await NavigationService.NavigateAsync("LangPage");
        }
        private async void Register()
        {
            // The leading slash makes Prism reset the navigation stack, so the login page is not
            // kept beneath the consent page.
            await NavigationService.NavigateAsync("/NavigationPage/ConsentPage");
        }
        private async void Rate()
        {
            // Also resets the stack, here to IndexPage inside a new NavigationPage.
            await NavigationService.NavigateAsync("/NavigationPage/IndexPage");
        }
        /// <summary>
        /// Validates input, applies the local lockout, calls the login service and routes by reply
        /// code: 0000 takes the success path, 9012 asks for an app update, and any other code shows
        /// the server's message.
        /// </summary>
        private async void Login()
        {
            
            // Whitespace-only values pass this check and go to the server; only null or empty
            // fields stop here.
            if (string.IsNullOrEmpty(Account) || string.IsNullOrEmpty(Password))
            {
                var title = Language.GetString("1");
                var message = Language.GetString("6");
                await DialogService.DisplayAlertAsync(title, message, "Ok");
                return;
            }
            // The lockout applies only when both values are set. Example: after a third 9001 reply
            // at 10:00, a retry at 10:20 is 1200 seconds later, under 1800, so it is refused; at
            // 10:31 it is 1860 seconds later, so both values are cleared and the attempt goes
            // ahead.
            if (AppData.LastLoginErrorTime != null && AppData.LoginErrorCount != null)
            {
                if (AppData.LoginErrorCount >= 3)
                {
                    if (DateTime.Now.Subtract(AppData.LastLoginErrorTime.Value).TotalSeconds < 1800)
                    {
                        var title = Language.GetString("1");
                        var message = Language.GetString("7");
                        await DialogService.DisplayAlertAsync(title, message, "Ok");
                        return;
                    }
                    AppData.LastLoginErrorTime = null;
                    AppData.LoginErrorCount = null;
                }
            }
            
            var service = new Data3Service();
            try
            {

                // The loading overlay is disposed when this block exits, by return, normal end or
                // exception, so it stays up while the alerts and navigation inside run.
                using (UserDialogs.Instance.Loading("Loging...."))
                {
                    // Sends the stored device id, push code, language and app type along with the
                    // typed credentials; a null reply is reported as a system error below.
                    var response = await service.LoginAsync(Account, Password, AppData.DeviceID, AppData.PushCode, AppData.Language, AppData.AppType);
                    if (response != null)
                    {
                        // Success path: the reply's data is read as a JSON object and copied field
                        // by field into AppData before any of the checks below can stop the login.
                        if (response.code == "0000")
                        {
                            Console.WriteLine("result=0000");
                            var r = response.data as JObject;
                            AppData.MemberName = r["MemberName"]?.ToString();
                            // The int and double casts throw when a field is missing or null, as
                            // do the ToString calls on the URL fields below; the catch block then
                            // shows the exception message. Fields read with ?. become null
                            // instead.
                            AppData.MemberID = (int)r["MemberID"];
                            AppData.MemberStatus = (int)r["Status"];
                            AppData.UpdateStatus = (int)r["UpdateStatus"];
                            AppData.InviteCode = r["InviteCode"]?.ToString();
                            AppData.LoginToken = r["LoginToken"]?.ToString();

                            AppData.Phone = r["Phone"]?.ToString();
                            AppData.ARC = r["ARC"]?.ToString();
                            AppData.ARC_Exprie = r["ARC_Exprie"]?.ToString();

                            AppData.Point = (int)r["Point"];
                            AppData.CountryId = (int)r["CountryId"];
                            AppData.MemberType = (int)r["MemberType"];
                            // From here on the language follows the member's country, and every
                            // branch below keys off this value rather than the one sent in the
                            // request.
                            AppData.Language = AppData.CountryId; 
                            AppData.Rate = (double)(double)r["Rate"];
                            AppData.CustomUrl = r["CustomUrl"].ToString();
                            AppData.Store1Url = r["Store1Url"].ToString();
                            AppData.Store2Url = r["Store2Url"].ToString();
                            AppData.Store3Url = r["Store3Url"].ToString();
                            AppData.Store4Url = r["Store4Url"].ToString();
                            AppData.ModelVersion = (int)r["ModelVersion"];
                            // Read as a nullable int, so a missing CountryLogin is not equal to 0
                            // and does not lock; only an explicit 0 does.
                            var CountryLogin = (int?)r["CountryLogin"];
                            int forget = (int)r["forget_pw"];
                            // The profile is already in AppData at this point, but LoginAccount
                            // and LoginStatus are still unset when this branch returns.
                            if (CountryLogin == 0)
                            {
                                await DisplayAlertAsync("2", "System Lock");
                                return;
                            }
                            // MemberType 0 goes to re-consent before the account is saved, so
                            // Account is not stored for the constructor to prefill.
                            if (AppData.MemberType == 0)
                            {
                                await NavigationService.NavigateAsync("ReConsentPage");
                                return;
                            }
                            AppData.LoginAccount = Account;
                            var exprieDate = DateTime.Now;
                            // An unparseable or empty ARC_Exprie clears ARCExprie, which skips the
                            // expiry warning later; TryParse overwrites the DateTime.Now seed in
                            // both cases.
                            if (DateTime.TryParse(AppData.ARC_Exprie, out exprieDate))
                            {
                                AppData.ARCExprie = exprieDate;
                            }
                            else
                            {
                                AppData.ARCExprie = null;
                            }
                            // Set before the password, update and review branches, so it is
                            // already 1 on every route from here on.
                            AppData.LoginStatus = 1;
                            // Banks is rebuilt as a new list on each success; a missing Banks
                            // field makes the cast yield null and the loop throw, which ends in
                            // the catch alert.
                            var banks = (JArray)r["Banks"];
                            AppData.Banks = new List<string>();
                            foreach (var item in banks)
                            {
                                AppData.Banks.Add(item.ToString());
                            }
                            //強制修改密碼
                            if (forget == 1)
                            { 
                                // Checked before the update prompt, so a required password change
                                // takes precedence even when an update is also flagged.
                                await NavigationService.NavigateAsync("PasswordPage");
                                return;
                            }
                            //強制更新
                            if (AppData.UpdateStatus == 1)
                            {
                                var title = Language.GetString("119");
                                var message = Language.GetString("116");
                                var BtnOk = Language.GetString("117");
                                var BtnCancel = Language.GetString("118");
                                // r1 is true when the member picks the first button, the one
                                // labeled by key 117.
                                var r1 = await DialogService.DisplayAlertAsync(title, message, BtnOk, BtnCancel);
                                // Accepting the update opens the member tab on the old layout for
                                // countries 1 to 3 and always for country 4; declining opens the
                                // normal page, the old layout for country 4.
                                if (r1)
                                { 
                                    if (AppData.Language == (int)Models.Language.Types.IDR)
                                    {
                                        if (AppData.ModelVersion == 1)
                                        {
                                            await NavigationService.NavigateAsync(AppData.OldMainURL + "&selectedTab=MemberPage");
                                            return;
                                        }
                                        // Currency is set to IDR only on this new-layout path; the
                                        // old-layout return above leaves it as it was.
                                        AppData.Currency = "IDR";
                                        await NavigationService.NavigateAsync(AppData.MainURL);
                                    }
                                    else if (AppData.Language == (int)Models.Language.Types.PHP)
                                    {
                                        if (AppData.ModelVersion == 1)
                                        {
                                            await NavigationService.NavigateAsync(AppData.OldMainURL3 + "&selectedTab=MemberPage");
                                            return;
                                        }
                                        await NavigationService.NavigateAsync(AppData.MainURL3);
                                    }
                                    else if (AppData.Language == (int)Models.Language.Types.VND)
                                    {
                                        if (AppData.ModelVersion == 1)
                                        {
                                            await NavigationService.NavigateAsync(AppData.OldMainURL2 + "&selectedTab=MemberPage");
                                            return;
                                        }
                                        await NavigationService.NavigateAsync(AppData.MainURL2);
                                    }
                                    else if (AppData.Language == 4)//TH
                                    {
                                        AppData.Currency = "THB";
                                        await NavigationService.NavigateAsync(AppData.OldMainURL + "&selectedTab=MemberPage");
                                    }
                                }
                                else
                                {
                                    if (AppData.Language == (int)Models.Language.Types.IDR)
                                    {
                                        if (AppData.ModelVersion == 1)
                                        {
                                            await NavigationService.NavigateAsync(AppData.OldMainURL);
                                            return;
                                        }
                                        await NavigationService.NavigateAsync(AppData.MainURL);
                                    }
                                    else if (AppData.Language == 4)//TH
                                    {
                                        AppData.Currency = "THB";
                                        await NavigationService.NavigateAsync(AppData.OldMainURL);
                                    }
                                    else if (AppData.Language == (int)Models.Language.Types.PHP)
                                    {
                                        if (AppData.ModelVersion == 1)
                                        {
                                            await NavigationService.NavigateAsync(AppData.OldMainURL3);
                                            return;
                                        }
                                        await NavigationService.NavigateAsync(AppData.MainURL3);
                                    }
                                    else if (AppData.Language == (int)Models.Language.Types.VND)
                                    {
                                        if (AppData.ModelVersion == 1)
                                        {
                                            await NavigationService.NavigateAsync(AppData.OldMainURL2);
                                            return;
                                        }
                                        await NavigationService.NavigateAsync(AppData.MainURL2);
                                    }
                                }
                                // Both answers end the login here, so the unreviewed-member and
                                // ARC expiry checks below do not run when an update is flagged.
                                return;
                            }
                            //未審核頁面
                            if (AppData.MemberStatus == -1)
                            {
                                // With ModelVersion 1 an unreviewed member gets an alert and the
                                // member tab of a fresh MainPage, whatever the language.
                                if (AppData.ModelVersion == 1)
                                {
                                    await DisplayAlertAsync("2", "174");
                                    await NavigationService.NavigateAsync("/NavigationPage/MainPage?createTab=MemberPage");
                                    return;
                                }

                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    AppData.Currency = "IDR";
                                    await NavigationService.NavigateAsync("IDRUserPage");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.PHP)
                                {
                                    await NavigationService.NavigateAsync("PHPUserPage");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    await NavigationService.NavigateAsync("VNDUserPage");
                                }
                                // A language other than these three navigates nowhere, leaving the
                                // login page open.
                                return;
                            }
                            //ARC快到期
                            if (AppData.ARCExprie != null)
                            {
                                // The warning also fires for a date already past. Example: an
                                // ARC_Exprie 20 days ahead is within 30 days, so alert 170 shows
                                // and navigation continues below; 45 days ahead shows nothing.
                                if (AppData.ARCExprie.Value <= DateTime.Now.AddDays(30)) 
                                {
                                    await DisplayAlertAsync("2", "170");
                                }
                            }
                            // ModelVersion 1 selects the old main layout for countries 1 to 3;
                            // Thai (4) always opens the old tabbed layout.
                            if (AppData.Language == (int)Models.Language.Types.IDR)
                            {
                                // IDR sets its currency before the layout choice, so both of its
                                // routes have it; PHP below sets it only on the new layout, and
                                // VND sets none.
                                AppData.Currency = "IDR";
                                if (AppData.ModelVersion == 1)
                                {
                                    await NavigationService.NavigateAsync(AppData.OldMainURL);
                                    return;
                                }
                                await NavigationService.NavigateAsync(AppData.MainURL);
                            }
                            else if (AppData.Language == 4)//TH
                            {
                                AppData.Currency = "THB";
                                await NavigationService.NavigateAsync(AppData.OldMainURL);
                            }
                            else if (AppData.Language == (int)Models.Language.Types.PHP)//PH
                            {
                                if (AppData.ModelVersion == 1)
                                {
                                    await NavigationService.NavigateAsync(AppData.OldMainURL3);
                                    return;
                                }
                                AppData.Currency = "PHP";
                                await NavigationService.NavigateAsync(AppData.MainURL3);
                            }
                            else if (AppData.Language == (int)Models.Language.Types.VND)
                            {
                                if (AppData.ModelVersion == 1)
                                {
                                    await NavigationService.NavigateAsync(AppData.OldMainURL2);
                                    return;
                                }
                                await NavigationService.NavigateAsync(AppData.MainURL2);
                            }
                        }
                        else if (response.code == "9012")
                        {
                            // Shows an update notice in the member's language, then opens a store
                            // page on Android or iOS; other platforms only see the notice.
                            if (AppData.Language == (int)Models.Language.Types.IDR)
                            {
                                await DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                            }
                            else if (AppData.Language == (int)Models.Language.Types.VND)
                            {
                                await DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                            }
                            else
                            {
                                await DisplayAlertAsync("1", "Update New Version", "Update");
                            }
                            if (Device.RuntimePlatform == "Android")
                            {
                                var url1 = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID";
                                if (response.data != null)
                                {
                                    // On Android, an address sent in the reply's data replaces the
                                    // built-in store link.
                                    url1 = response.data.ToString();
                                }
                                await Launcher.OpenAsync(url1);
                            }
                            else if (Device.RuntimePlatform == "iOS")
                            {
                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/idYOUR_APPSTORE_ID?l=zh&ls=1&mt=8");
                            }
                        }
                        else
                        {
                            // Only 9001 counts toward the lockout checked at the top; other codes
                            // show the server's message without touching the counter.
                            if (response.code == "9001")
                            {
                                // A null counter starts from 0, so the first 9001 sets it to 1 and
                                // the third makes any attempt within the next 1800 seconds be
                                // refused.
                                AppData.LoginErrorCount = (AppData.LoginErrorCount ?? 0) + 1;
                                AppData.LastLoginErrorTime = DateTime.Now;
                            }
                            await DisplayAlertAsync("2", response.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service call or from reading the reply end here, and their
                // message is shown in an alert.
                await DisplayAlertAsync("2", ex.Message);
            }
           
            
            
        }

        private async void ForgetAsync()
        {
            // Navigates relative to the current page instead of resetting the stack as Register
            // and Rate do.
            await NavigationService.NavigateAsync("ForgetPasswordPage");
        }

        private async void ChangeAsync()
        {
            await NavigationService.NavigateAsync("ChangePhonePage");
        }
    }
}
