/*
 * Runs the login screen, which offers two ways in: a password login that sends the typed account
 * and password, and a fast login that first checks the device's biometrics or lock screen and then
 * sends the stored account and token. Both paths send the same kind of server reply through the
 * same steps. They copy the reply's profile into the static AppData store, load banner lists, stop
 * on several server flags, and then pick the next page from pending messages, contract state or a
 * saved route. OnNavigatedTo runs on each visit and refreshes the cached default banner. It
 * pre-fills the account and decides whether the fast-login button is offered. Failed password
 * logins are counted in AppData, and Login checks that count before it sends a new request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.AppCenter;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    /// <summary>
    /// The page binds to these properties, whose setters go through Prism's SetProperty, and each
    /// button runs a DelegateCommand that calls one private handler. Most handlers are async void,
    /// so each one catches its own errors or does only a single navigation.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for ARC, the account identifier typed on the page. OnNavigatedTo also
        /// fills it from AppData.LoginAccount.
        /// </summary>
        private string arc;
        private string password;
        /// <summary>
        /// Starts at the same string Show writes when showPassword becomes true, so the first
        /// render matches the initial showPassword value of true.
        /// </summary>
        private string passwordType = "\ue965";
        private bool showPassword = true;
        /// <summary>
        /// Backing field for the remember-account checkbox. It defaults to true, but OnNavigatedTo
        /// overwrites it on each visit depending on whether a stored account and token exist.
        /// </summary>
        private bool checked1 = true;
        /// <summary>
        /// Mirrors AppData.CanUseOldVersion as a bool for binding. It is set once in the
        /// constructor.
        /// </summary>
        private bool canUseOldVersion;
        /// <summary>
        /// Decides whether the fast-login option is offered. Only OnNavigatedTo sets it.
        /// </summary>
        private bool canFastLogin;
        /// <summary>
        /// Read by Login to choose AppData.ModelVersion, 1 when checked and 2 otherwise.
        /// </summary>
        private bool oldCheck;

        /// <summary>
        /// Localized captions are read from Models.Language once, when the view model is built. A
        /// later language change does not update them unless the Txt setters are called.
        /// </summary>
        public string txtForget = Models.Language.GetString("271");
        public string txtLogin = Models.Language.GetString("272");
        public string txtFastLogin = Models.Language.GetString("273");
        public string txtRegister = Models.Language.GetString("281");
        public string txtChangePhone = Models.Language.GetString("275");

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs from the stored one,
        /// so the page refreshes only on real changes.
        /// </summary>
        public string ARC { get => arc; set => SetProperty(ref arc, value); }
        public string Password { get => password; set => SetProperty(ref password, value); }
        public string PasswordType { get => passwordType; set => SetProperty(ref passwordType, value); }
        public bool ShowPassword { get => showPassword; set => SetProperty(ref showPassword, value); }
        /// <summary>
        /// Checked controls whether a successful login keeps the account in AppData.LoginAccount.
        /// That stored account is one of the two values OnNavigatedTo needs before it enables fast
        /// login.
        /// </summary>
        public bool Checked { get => checked1; set => SetProperty(ref checked1, value); }
        public bool CanUseOldVersion { get => canUseOldVersion; set => SetProperty(ref canUseOldVersion, value); }
        public bool CanFastLogin { get => canFastLogin; set => SetProperty(ref canFastLogin, value); }
        public bool OldCheck { get => oldCheck; set => SetProperty(ref oldCheck, value); }
        public string TxtForget { get => txtForget; set => SetProperty(ref txtForget, value); }
        public string TxtLogin { get => txtLogin; set => SetProperty(ref txtLogin, value); }
        public string TxtFastLogin { get => txtFastLogin; set => SetProperty(ref txtFastLogin, value); }
        public string TxtRegister { get => txtRegister; set => SetProperty(ref txtRegister, value); }
        public string TxtChangePhone { get => txtChangePhone; set => SetProperty(ref txtChangePhone, value); }
        /// <summary>
        /// Commands have public setters but are all assigned in the constructor. Replacing one
        /// later detaches the handler the page was bound to.
        /// </summary>
        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand ShowCommand { get; set; }
        public DelegateCommand RegisterCommand { get; set; }
        public DelegateCommand ForgetCommand { get; set; }
        public DelegateCommand ChangeCommand { get; set; }
        public DelegateCommand FingLoginCommand { get; set; }
        public DelegateCommand CustomerCommand { get; set; }
        public DelegateCommand BackCommand { get; set; }

        /// <summary>
        /// Builds the commands and copies the old-version flag from AppData. Navigation and dialogs
        /// come from the Prism services passed to ViewModelBase.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // No CanExecute delegate is given, so every command stays executable. A second tap
            // while a login is still running starts another async handler.
            this.ShowCommand = new DelegateCommand(this.Show);
            this.LoginCommand = new DelegateCommand(this.Login);
            this.RegisterCommand = new DelegateCommand(this.Register);
            this.ChangeCommand = new DelegateCommand(this.ChangeAsync);
            this.ForgetCommand = new DelegateCommand(this.Forget);
            this.FingLoginCommand = new DelegateCommand(this.FingLoginAsync);
            this.CustomerCommand = new DelegateCommand(this.Customer);
            this.BackCommand = new DelegateCommand(this.OnBack);

            // Turns the integer flag into a bool. Only the value 1 turns it on; 0, -1 or any other
            // number leaves CanUseOldVersion false.
            if (AppData.CanUseOldVersion == 1)
            {
                CanUseOldVersion = true;
            }
            else
            {
                CanUseOldVersion = false;
            }
        }

        /// <summary>
        /// Relative navigation, so ChangePhonePage is pushed on top of the login page and back
        /// returns here.
        /// </summary>
        private async void ChangeAsync()
        {
            await this.NavigationService.NavigateAsync("ChangePhonePage");
        }

        /// <summary>
        /// Opens the guest chat page with relative navigation, keeping the login page underneath.
        /// </summary>
        private async void Customer()
        {
            await this.NavigationService.NavigateAsync("GuestChatPage");
        }

        /// <summary>
        /// Fast login. It first proves the user can unlock the device on iOS or Android, then calls
        /// the server with the stored AppData.LoginAccount and AppData.LoginToken instead of the
        /// text fields. On success it follows the same profile and routing steps as Login. The few
        /// places where it differs are noted below.
        /// </summary>
        private async void FingLoginAsync()
        {

            // One try covers both the device check and the server call. Any exception, including a
            // JSON cast on a missing key, ends in ErrorNotice.Notice_Guest instead of escaping the
            // async void method.
            try
            {

                // On iOS the check uses Plugin.Fingerprint. AppData.EnablePush works as a
                // three-state marker for it.
                if (Device.RuntimePlatform == Device.iOS)
                {

                    // The availability pre-check runs only while EnablePush is 0. A failed
                    // authentication sets it to -1 and a successful one sets it to 1, so after the
                    // first attempt the code goes straight to AuthenticateAsync.
                    if (AppData.EnablePush == 0)
                    {
                        // When biometrics are not available, the reported authentication type
                        // decides which alert and which settings key are used. The flow then stops
                        // in every case.
                        var availability = await CrossFingerprint.Current.IsAvailableAsync();
                        if (!availability)
                        {
                            var authenticationType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                            // Exactly one of these can be true, because both compare the same enum
                            // value.
                            var faceIdAvailable = authenticationType == AuthenticationType.Face;
                            var touchIdAvailable = authenticationType == AuthenticationType.Fingerprint;
                            // Face type: the user is alerted and the app settings are opened with
                            // the face-ID key through the platform ISystemService.
                            if (faceIdAvailable)
                            {
                                await this.DisplayAlertAsync("Error", "Bạn chưa cài đặt mở khóa điện thoại bằng nhận diện khuôn mặt (Face ID), vui lòng đến phần Cài đặt của điện thoại để thiết lập");
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    DependencyService.Get<ISystemService>().OpenAppSettings("FACEID_PASSCODE");
                                }
                                return;
                            }
                            // Fingerprint type: the same handling with the touch-ID key. If the
                            // type is neither, the method returns without any alert.
                            if (touchIdAvailable)
                            {
                                await this.DisplayAlertAsync("Error", "Bạn chưa cài đặt mở khóa điện thoại bằng dấu vân tay (Touch ID), vui lòng đến phần Cài đặt của điện thoại để thiết lập");
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    DependencyService.Get<ISystemService>().OpenAppSettings("TOUCHID_PASSCODE");
                                }
                            }
                            return;
                        }

                    }



                    // The title and reason text shown in the system biometric prompt.
                    var request = new AuthenticationRequestConfiguration("Authentication", "Authenticate access to your personal data");

                    // Waits until the user passes or cancels the system prompt. Only
                    // result.Authenticated is read.
                    var result = await CrossFingerprint.Current.AuthenticateAsync(request);



                    // A failed or cancelled prompt sets EnablePush to -1, which skips the
                    // pre-check next time. The alert appears only when the device type is Face.
                    if (!result.Authenticated)
                    {
                        AppData.EnablePush = -1;

                        var faceIdAvailable = await CrossFingerprint.Current.GetAuthenticationTypeAsync() == AuthenticationType.Face;
                        if (faceIdAvailable)
                        {
                            await this.DisplayAlertAsync("Error", "Chế độ đăng nhập nhanh bằng Face ID (mở khóa bằng nhận diện khuôn mặt) đã bị tắt. Vui lòng vào Cài đặt của điện thoại và Bật chế độ Face ID lên, mới có thể đăng nhập nhanh nhé");
                            DependencyService.Get<ISystemService>().OpenAppSettings("Garbevia");
                        }

                        return;
                    }
                    // Marks that biometrics have worked once. Later taps go straight to the
                    // prompt.
                    AppData.EnablePush = 1;
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the lock screen must be secured before ShowAuthenticationScreen
                    // is called. Both calls go through the platform ISystemService.
                    var isKeyguardSecure = DependencyService.Get<ISystemService>().IsKeyguardSecure();

                    if (isKeyguardSecure)
                    {
                        // A false result means the user did not pass the device credential screen.
                        // The flow stops with an alert.
                        var result = await DependencyService.Get<ISystemService>().ShowAuthenticationScreen();
                        if (!result)
                        {
                            await this.DisplayAlertAsync("1", "Auth Error");

                            return;
                        }
                    }
                    else
                    {
                        // With no secure lock screen nothing is verified, so the server call is
                        // never made.
                        await this.DisplayAlertAsync("1", "Điện thoại của bạn chưa thiết lập khoá màn hình. Vui lòng vào mục “Cài đặt” thiết lập");
                        return;
                    }
                }


                // Reached after a passed device check. On a platform that is neither iOS nor
                // Android, both branches above are skipped and the method comes straight here.
                var service = new Data3Service();
                // The loading overlay is disposed when the using block exits. That covers every
                // early return, and it also happens before the catch runs on an exception.
                using (UserDialogs.Instance.Loading("Loging...."))
                {
                    // The registered PushCode is preferred. When it is null or empty, the raw
                    // PushToken is sent instead.
                    var pushCode = string.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;
                    // The stored account and token are sent. That is why OnNavigatedTo offers fast
                    // login only when both are non-empty.
                    var arc = AppData.LoginAccount;
                    var loginToken = AppData.LoginToken;
                    var fastLoginResult = await service.FastLoginAsync(arc, loginToken, AppData.DeviceID, pushCode, AppData.Language, AppData.AppType);
                    // A null reply is treated as a system error. The reply code is read only when
                    // a reply exists.
                    if (fastLoginResult != null)
                    {
                        // "0000" is the only code that leads into the profile and routing steps.
                        // The other codes handled below each end the flow in their own way.
                        if (fastLoginResult.code == "0000")
                        {
                            #region Việt Nam
                            // Tags App Center telemetry with the value currently in the ARC field,
                            // not with the stored account sent to the server.
                            AppCenter.SetUserId(this.ARC);
                            AppData.PromoID = 0;
                            // If data is not a JObject, info is null and the next indexer throws,
                            // which the outer catch reports.
                            var info = fastLoginResult.data as JObject;
                            // The new token is saved before the photo check, so even the
                            // upload-photo branch leaves a token in AppData.
                            AppData.LoginToken = info["LoginToken"]?.ToString();

                            // ContainsKey guards the int cast when the key is absent. When the key
                            // is present with value 1, the app goes to the upload page by absolute
                            // navigation, and none of the profile fields below are stored.
                            if (info.ContainsKey("UploadPhotoStatus") && (int)info["UploadPhotoStatus"] == 1)
                            {
                                await this.NavigationService.NavigateAsync("/UploadPhotoPage");

                                return;
                            }
                            else
                            {

                                // String fields use ?.ToString() and become null when missing. The
                                // (int) and (double) casts, and the URL fields with a bare
                                // ToString, throw when their key is absent. That aborts into the
                                // catch and keeps the fields already written.
                                AppData.MemberName = info["MemberName"]?.ToString();
                                AppData.MemberID = (int)info["MemberID"];
                                AppData.MemberStatus = (int)info["Status"];
                                AppData.UpdateStatus = (int)info["UpdateStatus"];
                                AppData.InviteCode = info["InviteCode"]?.ToString();
                                AppData.LoginToken = info["LoginToken"]?.ToString();
                                AppData.Phone = info["Phone"]?.ToString();

                                AppData.ARC = info["ARC"]?.ToString();
                                AppData.ARC_Exprie = info["ARC_Exprie"]?.ToString();

                                AppData.Point = (int)info["Point"];
                                AppData.CountryId = (int)info["CountryId"];
                                AppData.MemberType = (int)info["MemberType"];
                                AppData.RunMainTask = (int)info["RunMainTask"];
                                AppData.LoginMode = (int)info["LoginMode"];
                                // Rate is the only value read as a double. An integer JSON value
                                // such as 2 converts to 2.0.
                                AppData.Rate = (double)info["Rate"];
                                // These URL keys must be present. A missing one makes ToString on
                                // null throw.
                                AppData.CustomUrl = info["CustomUrl"].ToString();
                                AppData.Store1Url = info["Store1Url"].ToString();
                                AppData.Store2Url = info["Store2Url"].ToString();
                                AppData.Store3Url = info["Store3Url"].ToString();
                                AppData.Store4Url = info["Store4Url"].ToString();
                                AppData.ShowPayment1 = (int)info["ShowPayment1"];
                                AppData.ShowPayment2 = (int)info["ShowPayment2"];
                                AppData.ShowPayment3 = (int)info["ShowPayment3"];
                                AppData.ShowPayment4 = (int)info["ShowPayment4"];
                                AppData.ShowPayment5 = (int)info["ShowPayment5"];
                                AppData.ShowPayment6 = (int)info["ShowPayment6"];
                                AppData.ShowPayment7 = (int)info["ShowPayment7"];
                                AppData.NeedUpdateContract = (int)info["NeedUpdateContract"];
                                AppData.IsAdmin = (int)info["IsAdmin"];
                                AppData.AppShareLink = info["AppShareLink"]?.ToString();

                                // HasLogin is set before the language and country checks, so it
                                // stays 1 even when a check below stops the flow.
                                AppData.HasLogin = 1;

                                // The app's language index must equal the account's CountryId. For
                                // example, Language 3 with CountryId 3 passes, while Language 3
                                // with CountryId 1 shows an alert and stops before banners load.
                                if (AppData.Language != AppData.CountryId)
                                {
                                    await this.DisplayAlertAsync("2", "登入帳號語系錯誤");

                                    return;
                                }

                                // The banner list is replaced only when the reply is non-null, its
                                // code is "0000" and its data is a JArray. In any other case the
                                // earlier AppData.Banners stays. Items without a key get a null
                                // property.
                                var bannerResult = await service.GetBanners(AppData.Language);
                                if (bannerResult != null)
                                {
                                    if (bannerResult.code == "0000")
                                    {
                                        var arr = bannerResult.data as JArray;
                                        if (arr != null)
                                        {
                                            AppData.Banners = new List<Banner>();
                                            foreach (var item in arr)
                                            {

                                                AppData.Banners.Add(new Banner
                                                {
                                                    ActionUrl = item["ActionUrl"]?.ToString(),
                                                    ImageUrl = item["ImageUrl"]?.ToString()
                                                });
                                            }
                                        }
                                    }
                                }

                                // Gift banners follow the same rule as the main banners but are
                                // stored in AppData.GiftBanners.
                                var bannerResult2 = await service.GetGiftBanners(AppData.Language);
                                if (bannerResult2 != null)
                                {
                                    if (bannerResult2.code == "0000")
                                    {
                                        var arr = bannerResult2.data as JArray;
                                        if (arr != null)
                                        {
                                            AppData.GiftBanners = new List<Banner>();
                                            foreach (var item in arr)
                                            {

                                                AppData.GiftBanners.Add(new Banner
                                                {
                                                    ActionUrl = item["ActionUrl"]?.ToString(),
                                                    ImageUrl = item["ImageUrl"]?.ToString()
                                                });
                                            }
                                        }
                                    }
                                }

                                // The menu list is reset whenever the key exists, even if it is
                                // not an array, which leaves it empty. In each item, id,
                                // CountryId, Sort and Type must be present because they are cast
                                // to int. Badge and ItemCount are nullable casts.
                                if (info["MenuIcon"] != null)
                                {
                                    AppData.MenuIcons = new List<MenuIcon>();
                                    var arr = info["MenuIcon"] as JArray;
                                    if (arr != null)
                                    {
                                        foreach (var item in arr)
                                        {
                                            var menuicon = new MenuIcon
                                            {
                                                id = (int)item["id"],
                                                BackgroundColor = item["BackgroundColor"]?.ToString(),
                                                BackgroundImage = item["BackgroundImage"]?.ToString(),
                                                Badge = (int?)item["Badge"],
                                                CountryId = (int)item["CountryId"],
                                                Description = item["Description"]?.ToString(),
                                                Icon = item["Icon"]?.ToString(),
                                                Image = item["Image"]?.ToString(),
                                                ItemCount = (int?)item["ItemCount"],
                                                ItemLine = item["ItemLine"]?.ToString(),
                                                Name = item["Name"]?.ToString(),
                                                Page = item["Page"]?.ToString(),
                                                Sort = (int)item["Sort"],
                                                Type = (int)item["Type"],
                                            };

                                            AppData.MenuIcons.Add(menuicon);

                                        }
                                    }
                                }

                                // CountryLogin is read as nullable, so a missing key gives null,
                                // and null == 0 is false, so a missing key does not stop the
                                // login. forget_pw must be present or the cast throws.
                                int? countryLogin = (int?)info["CountryLogin"];
                                int forgetPW = (int)info["forget_pw"];

                                // Only an explicit 0 stops the flow here. The alert text differs
                                // from the one Login shows in the same case.
                                if (countryLogin == 0)
                                {
                                    await this.DisplayAlertAsync("2", "System Error");

                                    return;
                                }
                                // MemberType 0 sends the user to re-consent and returns before the
                                // account is saved, the password is cleared and LoginStatus is
                                // set.
                                if (AppData.MemberType == 0)
                                {
                                    await this.NavigationService.NavigateAsync("ReConsentPage");

                                    return;
                                }
                                // For fast login, a ticked box copies the stored account back into
                                // the visible field. An unticked box clears the stored account, so
                                // the next OnNavigatedTo finds it empty and turns fast login off.
                                if (Checked)
                                {
                                    ARC = AppData.LoginAccount;
                                }
                                else
                                {
                                    AppData.LoginAccount = "";
                                }

                                // The password field is emptied so it does not stay in the view
                                // model after a successful login.
                                Password = "";


                                // ARC_Exprie is parsed with the invariant culture. A null, empty
                                // or unparsable value makes TryParse return false, and ARCExprie
                                // becomes null.
                                DateTime result = DateTime.Now;
                                var culture = CultureInfo.InvariantCulture;
                                if (DateTime.TryParse(AppData.ARC_Exprie, culture, DateTimeStyles.None, out result))
                                {
                                    AppData.ARCExprie = result;
                                }
                                else
                                {
                                    AppData.ARCExprie = null;
                                }
                                // LoginStatus is set only on paths that reach this point. The
                                // early returns above leave it unchanged.
                                AppData.LoginStatus = 1;

                                // forget_pw 1 sends the user to the password page and skips the
                                // update prompt, the messages and the route choice.
                                if (forgetPW == 1)
                                {
                                    await NavigationService.NavigateAsync("PasswordPage");
                                }
                                else
                                {
                                    // UpdateStatus 1 asks the user first. The dialog returns true
                                    // for the OK button, which goes to the user page; cancel goes
                                    // to the main page. Messages and saved routes are not handled
                                    // in this branch.
                                    if (AppData.UpdateStatus == 1)
                                    {
                                        var title = Models.Language.GetString("119");
                                        var message = Models.Language.GetString("116");
                                        var ok = Models.Language.GetString("117");
                                        var cancel = Models.Language.GetString("118");

                                        if (await DialogService.DisplayAlertAsync(title, message, ok, cancel))
                                        {
                                            await NavigationService.NavigateAsync("VNDUserPage");
                                        }
                                        else
                                        {

                                            await NavigationService.NavigateAsync("VNDMainPage");
                                        }


                                    }
                                    else
                                    {

                                        // Warns when the expiry is less than 30 days away or
                                        // already past. An expiry 20 days from now is earlier than
                                        // now plus 30 days, so the alert shows; one 45 days away
                                        // does not. A null ARCExprie skips the warning.
                                        if (AppData.ARCExprie != null && AppData.ARCExprie < DateTime.Now.AddDays(30))
                                        {
                                            await this.DisplayAlertAsync("2", "170");
                                        }
                                        // Collects the messages that need their own page. Plain
                                        // alerts are shown right away during the loop and are
                                        // never added here.
                                        List<DisplayMessage> showMsg = new List<DisplayMessage>();
                                        if (info["Messages"] != null)
                                        {
                                            JArray messages = info["Messages"] as JArray;
                                            if (messages != null)
                                            {
                                                foreach (var item in messages)
                                                {
                                                    // A message with no Type, or with Type "1", is shown
                                                    // as an alert at once, and each alert is awaited
                                                    // before the next item.
                                                    if (item["Type"] == null || item["Type"]?.ToString() == "1")
                                                    {
                                                        var title = item["Title"]?.ToString();
                                                        var content = item["Content"]?.ToString();
                                                        await DisplayAlertAsync(title, content);
                                                    }
                                                    else if (item["Type"]?.ToString() == "2")
                                                    {
                                                        var displayM = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                        };
                                                        // Types 2 to 4 are queued only when Id parses as an
                                                        // int. For example, Id "12" is kept, while "abc" or
                                                        // a missing Id drops the message. Type always parses
                                                        // in these branches because it already matched "2",
                                                        // "3" or "4".
                                                        int idInt = 0;
                                                        int typeInt = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out idInt))
                                                        {
                                                            displayM.Id = idInt;
                                                            if (int.TryParse(item["Type"]?.ToString(), out typeInt))
                                                            {
                                                                displayM.Type = typeInt;
                                                            }
                                                            showMsg.Add(displayM);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "3")
                                                    {
                                                        // Type 3 also carries Route, though the handling
                                                        // below opens its page without using it.
                                                        var displayM = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString(),
                                                        };
                                                        int idInt = 0;
                                                        int typeInt = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out idInt))
                                                        {
                                                            displayM.Id = idInt;
                                                            if (int.TryParse(item["Type"]?.ToString(), out typeInt))
                                                            {
                                                                displayM.Type = typeInt;
                                                            }
                                                            showMsg.Add(displayM);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "4")
                                                    {
                                                        // Type 4 stores the same fields as type 3. Its Route
                                                        // is used after the alert. Any other Type value,
                                                        // such as "5", is skipped.
                                                        var displayM = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString(),
                                                        };
                                                        int idInt = 0;
                                                        int typeInt = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out idInt))
                                                        {
                                                            displayM.Id = idInt;
                                                            if (int.TryParse(item["Type"]?.ToString(), out typeInt))
                                                            {
                                                                displayM.Type = typeInt;
                                                            }
                                                            showMsg.Add(displayM);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // When at least one message is queued, the messages
                                        // replace the contract and route choice below. Each
                                        // message is put in AppData.DisplayMessage just before its
                                        // navigation. Absolute URIs reset the Prism navigation
                                        // stack for each one.
                                        if (showMsg.Count > 0)
                                        {
                                            foreach (var msg in showMsg)
                                            {
                                                AppData.DisplayMessage = msg;
                                                if (msg.Type == 2)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlWebPage");
                                                }
                                                else if (msg.Type == 3)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlPage");
                                                }
                                                else if (msg.Type == 4)
                                                {
                                                    await DisplayAlertAsync(msg.Title, msg.Content);
                                                    // Type 4 goes to its route inside a NavigationPage.
                                                    // For example, a Route of "X" gives
                                                    // "/NavigationPage/X".
                                                    var uri = $"/NavigationPage/{msg.Route}";
                                                    await NavigationService.NavigateAsync(uri);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Reached only when no message was queued. A pending
                                            // contract update takes precedence over the home page
                                            // and the saved route.
                                            if (AppData.NeedUpdateContract == 1)
                                            {
                                                await NavigationService.NavigateAsync("/ConsentPage");
                                            }
                                            else
                                            {
                                                // With no saved route, iOS with major version 12
                                                // uses relative navigation, other iOS versions reset
                                                // the stack to the main page, and every other
                                                // platform goes to AppData.MainURL2.
                                                if (string.IsNullOrEmpty(AppData.Route))
                                                {
                                                    if (Device.RuntimePlatform == "iOS")
                                                    {
                                                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                                        {
                                                            await NavigationService.NavigateAsync("VNDMainPage");
                                                        }
                                                        else
                                                        {
                                                            await NavigationService.NavigateAsync("/VNDMainPage");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        await NavigationService.NavigateAsync(AppData.MainURL2);
                                                    }
                                                }
                                                else
                                                {
                                                    // A saved route is read and then cleared before
                                                    // navigating, so a later login does not go there
                                                    // again. For example, Route "A" leads to a
                                                    // navigation to "A" and leaves Route empty.
                                                    var nav = AppData.Route;
                                                    AppData.Route = string.Empty;
                                                    await NavigationService.NavigateAsync(nav);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        else if (fastLoginResult.code == "9012")
                        {
                            // On Android the default store link is replaced by the reply data when
                            // data is present. The alert wording depends on the app language, and
                            // the link is opened after the alert is dismissed.
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                var url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
                                if (fastLoginResult.data != null)
                                {
                                    url = fastLoginResult.data.ToString();
                                }
                                // AppData.Language is compared with the integer values of
                                // Models.Language.Types. A language with no branch of its own gets
                                // the English text.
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
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                // Launcher.OpenAsync hands the link to the system, which opens the
                                // store or a browser outside the app.
                                await Launcher.OpenAsync(url);
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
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
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }

                                // On iOS a fixed store link is opened and any reply data is
                                // ignored.
                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }
                        }
                        else if (fastLoginResult.code == "9011")
                        {
                            // The reply data becomes the new LoginToken, and the app resets to the
                            // second SMS page.
                            AppData.LoginToken = fastLoginResult.data?.ToString();
                            await this.NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else if (fastLoginResult.code == "9001")
                        {
                            // The failure counter starts at 1 when null and grows by one each
                            // time, with the time recorded. These are the values Login checks
                            // before sending a new password login.
                            AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                            AppData.LastLoginErrorTime = DateTime.Now;
                        }
                        else
                        {
                            // Any other code shows the server's own message text.
                            await this.DisplayAlertAsync("2", fastLoginResult.message);
                        }

                    }
                    else
                    {
                        await this.DisplayAlertAsync("2", "System Error");
                    }
                    // The explicit return ends the method inside the using block, so the overlay
                    // closes on every path.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on. Notice_Guest gets both the dialog and
                // navigation services, so it can show the message and move the user.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);

            }
        }

        /// <summary>
        /// Flips password visibility. It reads the field directly, then writes both properties so
        /// the page gets one notification for each change.
        /// </summary>
        private void Show()
        {
            if (showPassword)
            {
                ShowPassword = false;
                // The two strings are exchanged as a pair, so PasswordType always follows
                // ShowPassword.
                PasswordType = "\ue964";
            }
            else
            {
                ShowPassword = true;
                PasswordType = "\ue965";
            }
        }

        /// <summary>
        /// Password login. It checks the input and the failure lockout, sends the typed ARC and
        /// Password, then handles the reply the same way as FingLoginAsync. Where the two differ,
        /// it is noted below.
        /// </summary>
        private async void Login()
        {
            // ModelVersion is set before any check, so even an attempt rejected for empty fields
            // or lockout changes it.
            if (OldCheck)
            {
                AppData.ModelVersion = 1;
            }
            else
            {
                AppData.ModelVersion = 2;
            }

            // A null or empty account or password shows a localized alert. Nothing is sent and the
            // failure counter does not change.
            if (String.IsNullOrEmpty(ARC) || String.IsNullOrEmpty(Password))
            {
                var title = Models.Language.GetString("1");
                var message = Models.Language.GetString("6");

                await DialogService.DisplayAlertAsync(title, message, "Ok"); return;
            }
            // Lockout applies only when both values are set and at least three failures have been
            // counted. For example, with the third failure 120 seconds ago the login is blocked;
            // at 210 seconds it proceeds.
            if (AppData.LastLoginErrorTime != null && AppData.LoginErrorCount != null && AppData.LoginErrorCount >= 3)
            {
                // The elapsed time comes from the tick difference. The cast to int truncates, so
                // 179.9 seconds counts as 179 and the login is still blocked.
                var minutes = new TimeSpan(DateTime.Now.Ticks - ((DateTime)AppData.LastLoginErrorTime).Ticks);
                if (((int)minutes.TotalSeconds) < 180)
                {
                    var title = Models.Language.GetString("1");
                    var message = Models.Language.GetString("7");

                    await DialogService.DisplayAlertAsync(title, message, "Ok"); return;
                }
                // Once the 180-second window has passed, both values are cleared, so another three
                // failures are needed before the next lockout.
                AppData.LastLoginErrorTime = null;
                AppData.LoginErrorCount = null;
            }

            // The service is created outside the try. Everything after this point that throws is
            // reported through ErrorNotice.
            var service = new Data3Service();
            try
            {
                using (UserDialogs.Instance.Loading("Loging...."))
                {
                    var pushCode = string.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;


                    // Sends the typed credentials with the same device, push, language and
                    // app-type values that fast login sends.
                    var result = await service.LoginAsync(this.ARC, this.Password, AppData.DeviceID, pushCode, AppData.Language, AppData.AppType);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            #region Việt Nam
                            // Tags App Center telemetry with the typed account.
                            AppCenter.SetUserId(this.ARC);
                            AppData.PromoID = 0;
                            var info = result.data as JObject;
                            // As in fast login, data must be a JObject or the indexer throws into
                            // the catch. The token is stored before the photo check.
                            AppData.LoginToken = info["LoginToken"]?.ToString();

                            // UploadPhotoStatus 1 leaves the rest of the profile unstored, and the
                            // stack is reset to the photo upload page.
                            if (info.ContainsKey("UploadPhotoStatus") && (int)info["UploadPhotoStatus"] == 1)
                            {
                                await this.NavigationService.NavigateAsync("/UploadPhotoPage");

                                return;
                            }
                            else
                            {
                                // These are the same fields fast login copies, with the same rule:
                                // string fields may be missing, while the int, double and URL
                                // fields must be present.
                                AppData.MemberName = info["MemberName"]?.ToString();
                                AppData.MemberID = (int)info["MemberID"];
                                AppData.MemberStatus = (int)info["Status"];
                                AppData.UpdateStatus = (int)info["UpdateStatus"];
                                AppData.InviteCode = info["InviteCode"]?.ToString();
                                AppData.Phone = info["Phone"]?.ToString();
                                AppData.ARC = info["ARC"]?.ToString();
                                AppData.ARC_Exprie = info["ARC_Exprie"]?.ToString();

                                AppData.Point = (int)info["Point"];
                                AppData.CountryId = (int)info["CountryId"];
                                AppData.MemberType = (int)info["MemberType"];
                                AppData.RunMainTask = (int)info["RunMainTask"];
                                AppData.LoginMode = (int)info["LoginMode"];
                                AppData.Rate = (double)info["Rate"];
                                AppData.CustomUrl = info["CustomUrl"].ToString();
                                AppData.Store1Url = info["Store1Url"].ToString();
                                AppData.Store2Url = info["Store2Url"].ToString();
                                AppData.Store3Url = info["Store3Url"].ToString();
                                AppData.Store4Url = info["Store4Url"].ToString();
                                AppData.ShowPayment1 = (int)info["ShowPayment1"];
                                AppData.ShowPayment2 = (int)info["ShowPayment2"];
                                AppData.ShowPayment3 = (int)info["ShowPayment3"];
                                AppData.ShowPayment4 = (int)info["ShowPayment4"];
                                AppData.ShowPayment5 = (int)info["ShowPayment5"];
                                AppData.ShowPayment6 = (int)info["ShowPayment6"];
                                AppData.ShowPayment7 = (int)info["ShowPayment7"];
                                AppData.NeedUpdateContract = (int)info["NeedUpdateContract"];
                                AppData.IsAdmin = (int)info["IsAdmin"];
                                AppData.AppShareLink = info["AppShareLink"]?.ToString();

                                // Set before the language check, as in fast login.
                                AppData.HasLogin = 1;

                                // Stops when the language and CountryId differ. No banners or
                                // menus are loaded.
                                if (AppData.Language != AppData.CountryId)
                                {
                                    await this.DisplayAlertAsync("2", "登入帳號語系錯誤");

                                    return;
                                }

                                // Banner lists are replaced only on a "0000" reply that holds an
                                // array. Otherwise the lists from an earlier session stay.
                                var bannerResult = await service.GetBanners(AppData.Language);
                                if (bannerResult != null)
                                {
                                    if (bannerResult.code == "0000")
                                    {
                                        var arr = bannerResult.data as JArray;
                                        if (arr != null)
                                        {
                                            AppData.Banners = new List<Banner>();
                                            foreach (var item in arr)
                                            {

                                                AppData.Banners.Add(new Banner
                                                {
                                                    ActionUrl = item["ActionUrl"]?.ToString(),
                                                    ImageUrl = item["ImageUrl"]?.ToString()
                                                });
                                            }
                                        }
                                    }
                                }

                                var bannerResult2 = await service.GetGiftBanners(AppData.Language);
                                if (bannerResult2 != null)
                                {
                                    if (bannerResult2.code == "0000")
                                    {
                                        var arr = bannerResult2.data as JArray;
                                        if (arr != null)
                                        {
                                            AppData.GiftBanners = new List<Banner>();
                                            foreach (var item in arr)
                                            {

                                                AppData.GiftBanners.Add(new Banner
                                                {
                                                    ActionUrl = item["ActionUrl"]?.ToString(),
                                                    ImageUrl = item["ImageUrl"]?.ToString()
                                                });
                                            }
                                        }
                                    }
                                }

                                // The menu list is reset whenever the MenuIcon key exists. The
                                // same fields are required here as in fast login.
                                if (info["MenuIcon"] != null)
                                {
                                    AppData.MenuIcons = new List<MenuIcon>();
                                    var arr = info["MenuIcon"] as JArray;
                                    if (arr != null)
                                    {
                                        foreach (var item in arr)
                                        {
                                            var menuicon = new MenuIcon
                                            {
                                                id = (int)item["id"],
                                                BackgroundColor = item["BackgroundColor"]?.ToString(),
                                                BackgroundImage = item["BackgroundImage"]?.ToString(),
                                                Badge = (int?)item["Badge"],
                                                CountryId = (int)item["CountryId"],
                                                Description = item["Description"]?.ToString(),
                                                Icon = item["Icon"]?.ToString(),
                                                Image = item["Image"]?.ToString(),
                                                ItemCount = (int?)item["ItemCount"],
                                                ItemLine = item["ItemLine"]?.ToString(),
                                                Name = item["Name"]?.ToString(),
                                                Page = item["Page"]?.ToString(),
                                                Sort = (int)item["Sort"],
                                                Type = (int)item["Type"],
                                            };

                                            AppData.MenuIcons.Add(menuicon);

                                        }
                                    }
                                }

                                // A missing CountryLogin passes, because null is not equal to 0. A
                                // missing forget_pw throws into the catch.
                                int? countryLogin = (int?)info["CountryLogin"];
                                int forgetPW = (int)info["forget_pw"];

                                if (countryLogin == 0)
                                {
                                    // CountryLogin 0 shows this alert and stops the login.
                                    await this.DisplayAlertAsync("2", "System Lock");

                                    return;
                                }
                                // Re-consent is required before the account is saved or
                                // LoginStatus is set.
                                if (AppData.MemberType == 0)
                                {
                                    await this.NavigationService.NavigateAsync("ReConsentPage");

                                    return;
                                }
                                // A ticked box saves the typed account as AppData.LoginAccount.
                                // Together with the LoginToken above, it lets OnNavigatedTo offer
                                // fast login on the next visit. An unticked box clears it.
                                if (Checked)
                                {
                                    AppData.LoginAccount = ARC;
                                }
                                else
                                {
                                    AppData.LoginAccount = "";
                                }

                                Password = "";


                                // Uses the same invariant-culture parse as fast login. It is named
                                // result2 because result already holds the server reply.
                                DateTime result2 = DateTime.Now;
                                var culture = CultureInfo.InvariantCulture;
                                if (DateTime.TryParse(AppData.ARC_Exprie, culture, DateTimeStyles.None, out result2))
                                {
                                    AppData.ARCExprie = result2;
                                }
                                else
                                {
                                    AppData.ARCExprie = null;
                                }
                                AppData.LoginStatus = 1;

                                // forget_pw 1 goes to the password page before any update prompt
                                // or message handling.
                                if (forgetPW == 1)
                                {
                                   await  NavigationService.NavigateAsync("PasswordPage");
                                }
                                else
                                {
                                    // Same update prompt as fast login: OK goes to the user page
                                    // and cancel goes to the main page.
                                    if (AppData.UpdateStatus == 1)
                                    {
                                        var title = Models.Language.GetString("119");
                                        var message = Models.Language.GetString("116");
                                        var ok = Models.Language.GetString("117");
                                        var cancel = Models.Language.GetString("118");

                                        if (await DialogService.DisplayAlertAsync(title, message, ok, cancel))
                                        {
                                            await NavigationService.NavigateAsync("VNDUserPage");
                                        }
                                        else
                                        {

                                            await NavigationService.NavigateAsync("VNDMainPage");
                                        }


                                    }
                                    else
                                    {

                                        // Same expiry window: an expiry less than 30 days from
                                        // now, or already past, triggers the alert.
                                        if (AppData.ARCExprie != null && AppData.ARCExprie < DateTime.Now.AddDays(30))
                                        {
                                            await this.DisplayAlertAsync("2", "170");
                                        }
                                        List<DisplayMessage> showMsg = new List<DisplayMessage>();
                                        if (info["Messages"] != null)
                                        {
                                            JArray messages = info["Messages"] as JArray;
                                            if (messages != null)
                                            {
                                                // Messages are sorted as in fast login. Type "1" or
                                                // no type shows an alert at once, types 2 to 4 with
                                                // an int Id are queued, and other types are skipped.
                                                foreach (var item in messages)
                                                {
                                                    if (item["Type"] == null || item["Type"]?.ToString() == "1")
                                                    {
                                                        var title = item["Title"]?.ToString();
                                                        var content = item["Content"]?.ToString();
                                                        await DisplayAlertAsync(title, content);
                                                    }
                                                    else if (item["Type"]?.ToString() == "2")
                                                    {
                                                        var displayM = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                        };
                                                        int idInt = 0;
                                                        int typeInt = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out idInt))
                                                        {
                                                            displayM.Id = idInt;
                                                            if (int.TryParse(item["Type"]?.ToString(), out typeInt))
                                                            {
                                                                displayM.Type = typeInt;
                                                            }
                                                            showMsg.Add(displayM);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "3")
                                                    {
                                                        var displayM = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString(),
                                                        };
                                                        int idInt = 0;
                                                        int typeInt = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out idInt))
                                                        {
                                                            displayM.Id = idInt;
                                                            if (int.TryParse(item["Type"]?.ToString(), out typeInt))
                                                            {
                                                                displayM.Type = typeInt;
                                                            }
                                                            showMsg.Add(displayM);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "4")
                                                    {
                                                        var displayM = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString(),
                                                        };
                                                        int idInt = 0;
                                                        int typeInt = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out idInt))
                                                        {
                                                            displayM.Id = idInt;
                                                            if (int.TryParse(item["Type"]?.ToString(), out typeInt))
                                                            {
                                                                displayM.Type = typeInt;
                                                            }
                                                            showMsg.Add(displayM);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Each queued message is stored in AppData.DisplayMessage
                                        // before navigating to it, with the same page per type as
                                        // in fast login.
                                        if (showMsg.Count > 0)
                                        {
                                            foreach (var msg in showMsg)
                                            {
                                                AppData.DisplayMessage = msg;
                                                if (msg.Type == 2)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlWebPage");
                                                }
                                                else if (msg.Type == 3)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlPage");
                                                }
                                                else if (msg.Type == 4)
                                                {
                                                    await DisplayAlertAsync(msg.Title, msg.Content);
                                                    // Here the route is used straight after a leading
                                                    // slash. For example, a Route of "X" gives "/X",
                                                    // without the NavigationPage wrapper that fast login
                                                    // adds.
                                                    var uri = $"/{msg.Route}";
                                                    await NavigationService.NavigateAsync(uri);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With no queued messages, the contract check comes
                                            // before choosing the home page or the saved route.
                                            if (AppData.NeedUpdateContract == 1)
                                            {
                                                await NavigationService.NavigateAsync("/ConsentPage");
                                            }
                                            else
                                            {
                                                // The home page choice by platform and iOS major
                                                // version is the same as in fast login.
                                                if (string.IsNullOrEmpty(AppData.Route))
                                                {
                                                    if (Device.RuntimePlatform == "iOS")
                                                    {
                                                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                                        {
                                                            await NavigationService.NavigateAsync("VNDMainPage");
                                                        }
                                                        else
                                                        {
                                                            await NavigationService.NavigateAsync("/VNDMainPage");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        await NavigationService.NavigateAsync(AppData.MainURL2);
                                                    }
                                                }
                                                else
                                                {
                                                    // The saved route is cleared before navigating, so
                                                    // it is followed only once.
                                                    var nav = AppData.Route;
                                                    AppData.Route = string.Empty;
                                                    await NavigationService.NavigateAsync(nav);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        else if (result.code == "9012")
                        {
                            // Update required: on Android the reply data can replace the default
                            // store link, and the alert text depends on the language.
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                var url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
                                if (result.data != null)
                                {
                                    url = result.data.ToString();
                                }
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
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                await Launcher.OpenAsync(url);
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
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
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }

                                // On iOS the fixed store link opens after the alert.
                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }
                        }
                        else if (result.code == "9011")
                        {
                            // The reply data becomes the LoginToken before the stack is reset to
                            // the second SMS page.
                            AppData.LoginToken = result.data?.ToString();
                            await this.NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else if (result.code == "9001")
                        {
                            // Each such failure adds one to the counter. Starting from null the
                            // counter goes 1, 2, 3, and at 3 the lockout check above blocks logins
                            // until 180 seconds after the last failure.
                            AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                            AppData.LastLoginErrorTime = DateTime.Now;
                            // The server message is shown after the counter and time are updated.
                            await this.DisplayAlertAsync("2", result.message);
                        }
                        else
                        {
                            await this.DisplayAlertAsync("2", result.message);
                        }

                    }
                    else
                    {
                        // A null reply from LoginAsync shows a generic error.
                        await this.DisplayAlertAsync("2", "System Error");
                    }
                    return;

                }
            }
            catch (Exception ex)
            {
                // Same error reporting as fast login, with only the exception message passed on.
                await ErrorNotice.Notice_Guest(DialogService, "2", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Relative navigation, so the consent page opens on top of the login page.
        /// </summary>
        private async void Register()
        {
            await NavigationService.NavigateAsync("ConsentPage");
        }

        /// <summary>
        /// Opens the forgot-password page on top of the login page.
        /// </summary>
        private async void Forget()
        {
            await NavigationService.NavigateAsync("ForgetPasswordPage");
        }

        /// <summary>
        /// Runs on each arrival at the page. It refreshes the cached default banner, then pre-fills
        /// the account and decides the checkbox and fast-login state. async void fits Prism's void
        /// override, so failures are caught inside.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Runs the base class handling before the page-specific work.
            base.OnNavigatedTo(parameters);
            try
            {
                // Banner errors are swallowed by this inner try, so a failed banner download never
                // stops the account pre-fill below.
                try
                {
                    var s = new Data3Service();
                    var result = await s.LoadDefaultBanner(AppData.Language);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Only an object with a non-null imageUrl is used. Any other reply
                            // shape leaves the cached banner unchanged.
                            var arr = result.data as JObject;
                            if (arr != null && arr["imageUrl"] != null)
                            {
                                // The image is downloaded only when the URL differs from the
                                // cached one. A repeat visit with the same URL reuses the stored
                                // local path.
                                if (AppData.DefaultBannerUrl != (arr["imageUrl"])?.ToString())
                                {
                                    AppData.DefaultBannerUrl = (arr["imageUrl"])?.ToString();
                                    var imgService = new Service.ImageService();
                                    // The path returned by ImageService.SaveImageByUrl becomes the
                                    // local copy used for the default banner.
                                    AppData.DefaultBannerLocationPath = await imgService.SaveImageByUrl(AppData.DefaultBannerUrl);
                                }
                            }
                        }
                    }
                }
                catch
                {

                }

                // The field is filled even when the stored account is null or empty, so an earlier
                // unticked login leaves the box blank.
                ARC = AppData.LoginAccount;
                // Fast login needs both a stored account and a token, because FingLoginAsync sends
                // exactly these two values.
                if (!string.IsNullOrEmpty(AppData.LoginAccount) && !string.IsNullOrEmpty(AppData.LoginToken))
                {
                    Checked = true;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS, fast login is offered when the plugin reports biometrics
                        // available or the type is Face or Fingerprint. Otherwise CanFastLogin
                        // keeps its earlier value.
                        var status = await CrossFingerprint.Current.GetAuthenticationTypeAsync();



                        var ava = await CrossFingerprint.Current.IsAvailableAsync();
                        var isFaceId = status == AuthenticationType.Face;
                        var isTouchId = status == AuthenticationType.Fingerprint;
                        if ((ava || isFaceId || isTouchId))
                        {
                            CanFastLogin = true;
                            return;
                        }
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        // On Android it is always offered here, because the lock-screen check
                        // happens only when the user taps fast login.
                        CanFastLogin = true;
                        return;
                    }
                }
                else
                {

                    // Without stored credentials, both the remember box and fast login are turned
                    // off.
                    Checked = false;
                    CanFastLogin = false;
                    return;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Goes back one page on the Prism navigation stack.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
