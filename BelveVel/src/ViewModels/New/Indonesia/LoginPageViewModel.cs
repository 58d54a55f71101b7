/*
 * Runs the login screen. Login handles password login, FingLoginAsync handles quick login after a
 * device check, and the other commands only navigate. Both login paths call Data3Service; on code
 * 0000 they copy the returned profile into static AppData members, refresh the banner and
 * menu-icon lists, then choose the next page in a fixed order: server flags, server messages, a
 * pending AppData.Route, then the main page. Login's 180-second lockout reads
 * AppData.LoginErrorCount and LastLoginErrorTime, and both paths raise those counters on code
 * 9001. CanFastLogin starts false and becomes true only in OnNavigatedTo, and only when an account
 * and a login token are already stored.
 */
namespace BelveVel.ViewModels.New.Indonesia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using Acr.UserDialogs;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Microsoft.AppCenter;
    using Newtonsoft.Json.Linq;
    using Plugin.Fingerprint;
    using Plugin.Fingerprint.Abstractions;
     using Prism.Commands;
    using Prism.Navigation;
    using Prism.Services;
    using BelveVel.Models;
    using BelveVel.Service;

    /// <summary>
    /// The bound properties hold only what this page shows. Login results are written to static
    /// AppData members, which later pages and later visits to this page read.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backs ARC, the account text that the user types or that OnNavigatedTo pre-fills from
        /// AppData.LoginAccount.
        /// </summary>
        private string arc;
        private string password;
        /// <summary>
        /// Starts with the glyph that Show pairs with ShowPassword true, so the first toggle lands
        /// on the other glyph. Changing one of these two defaults without the other puts icon and
        /// flag out of step.
        /// </summary>
        private string passwordType = "\uE965";
        private bool showPassword = true;
        private bool canFastLogin = false;
        private bool isSystemLogin = false;

        /// <summary>
        /// This default holds only until OnNavigatedTo runs. It then sets Checked true when both an
        /// account and a login token are stored, and false otherwise.
        /// </summary>
        private bool checked1 = true;


        public string ARC
        {
            get { return this.arc; }
            set { this.SetProperty(ref this.arc, value); }
        }

        public string Password
        {
            get { return this.password; }
            set { this.SetProperty(ref this.password, value); }
        }

        public string PasswordType
        {
            get { return this.passwordType; }
            set { this.SetProperty(ref this.passwordType, value); }
        }

        public bool ShowPassword
        {
            get { return this.showPassword; }
            set { this.SetProperty(ref this.showPassword, value); }
        }

        /// <summary>
        /// Read only after a successful login. In Login it decides whether the typed ARC is saved
        /// as AppData.LoginAccount or the stored account is cleared; quick login keeps or clears
        /// the stored account the same way.
        /// </summary>
        public bool Checked
        {
            get { return this.checked1; }
            set { this.SetProperty(ref this.checked1, value); }
        }


        /// <summary>
        /// Set true only in OnNavigatedTo. FingLoginAsync does not check it, so the view decides
        /// whether quick login can be started.
        /// </summary>
        public bool CanFastLogin
        {
            get { return this.canFastLogin; }
            set { this.SetProperty(ref this.canFastLogin, value); }
        }

        public bool IsSystemLogin
        {
            get { return this.isSystemLogin; }
            set { this.SetProperty(ref this.isSystemLogin, value); }
        }

        /// <summary>
        /// Each caption is looked up from Language once, when the view model is created. A later
        /// language change does not refresh it unless the property is set again.
        /// </summary>
        public string txtForget = Language.GetString("271");
        public string TxtForget
        {
            get { return this.txtForget; }
            set { this.SetProperty(ref this.txtForget, value); }
        }
        public string txtLogin = Language.GetString("272");
        public string TxtLogin
        {
            get { return this.txtLogin; }
            set { this.SetProperty(ref this.txtLogin, value); }
        }
        public string txtFastLogin = Language.GetString("273");
        public string TxtFastLogin
        {
            get { return this.txtFastLogin; }
            set { this.SetProperty(ref this.txtFastLogin, value); }
        }
        public string txtRegister = Language.GetString("281");
        public string TxtRegister
        {
            get { return this.txtRegister; }
            set { this.SetProperty(ref this.txtRegister, value); }
        }
        public string txtChangePhone = Language.GetString("275");
        public string TxtChangePhone
        {
            get { return this.txtChangePhone; }
            set { this.SetProperty(ref this.txtChangePhone, value); }
        }

        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand ShowCommand { get; set; }
        public DelegateCommand RegisterCommand { get; set; }
        public DelegateCommand ForgetCommand { get; set; }
        public DelegateCommand ChangeCommand { get; set; }
        public DelegateCommand FingLoginCommand { get; set; }
        public DelegateCommand CustomerCommand { get; set; }
        public DelegateCommand BackCommand { get; set; }

        public LoginPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // Each command wraps a plain Action with no can-execute check, so the bound control is
            // always enabled. The async void handlers hand control back to the command at their
            // first await.
            this.ShowCommand = new DelegateCommand(this.Show);
            this.LoginCommand = new DelegateCommand(this.Login);
            this.RegisterCommand = new DelegateCommand(this.Register);
            this.ChangeCommand = new DelegateCommand(this.ChangeAsync);
            this.ForgetCommand = new DelegateCommand(this.Forget);
            this.FingLoginCommand = new DelegateCommand(this.FingLoginAsync);
            this.CustomerCommand = new DelegateCommand(this.Customer);
            this.BackCommand = new DelegateCommand(this.OnBack);
        }

        /// <summary>
        /// Relative navigation pushes ChangePhonePage on top of this page, so going back returns
        /// here.
        /// </summary>
        private async void ChangeAsync()
        {
            await this.NavigationService.NavigateAsync("ChangePhonePage");
        }

        /// <summary>
        /// Opens GuestChatPage the same relative way; no login state is read or changed.
        /// </summary>
        private async void Customer()
        {
            await this.NavigationService.NavigateAsync("GuestChatPage");
        }

        /// <summary>
        /// Quick login runs in two stages. First a platform check that the user can unlock the
        /// device, then a server call with the stored account and token in place of a password. A
        /// failure in the first stage returns before any network call. The second stage handles
        /// response codes like Login, with the differences noted below.
        /// </summary>
        private async void FingLoginAsync()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // The library check runs with allowAlternativeAuthentication false, so only
                // biometrics count here and the device passcode does not.
                bool isAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);
                if (!isAvailable)
                {
                    // When biometrics are unavailable, the reported type still shows which kind
                    // the device has, and the user is sent to set that kind up. A type that is
                    // neither fingerprint nor face matches no branch and returns without any
                    // message.
                    AuthenticationType type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                    if (type == AuthenticationType.Fingerprint)
                    {
                        await this.DisplayAlertAsync("Error", "Anda belum setting Touch ID, mohon untuk ke pengaturan hp dan aktifkan Touch ID");
                        DependencyService.Get<ISystemService>().OpenAppSettings("TOUCHID_PASSCODE");
                    }
                    else if (type == AuthenticationType.Face)
                    {
                        await this.DisplayAlertAsync("Error", "Anda belum setting Face ID, mohon untuk ke pengaturan hp dan aktifkan Face ID");
                        DependencyService.Get<ISystemService>().OpenAppSettings("FACEID_PASSCODE");
                    }
                    return;
                }

                // These two strings are the title and the reason text of the system prompt.
                var request = new AuthenticationRequestConfiguration("Authentication", "Authenticate access to your personal data");
                FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync(request);

                // A failed or cancelled prompt always stops quick login here. Only a face-type
                // device gets an alert and the settings jump; other types return silently.
                if (!result.Authenticated)
                {
                    AuthenticationType type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                    if (type == AuthenticationType.Face)
                    {
                        await this.DisplayAlertAsync("Error", "Face ID atau Pola HP anda belum aktif, mohon ke pengaturan HP anda dan aktifkan agar bisa masuk akun QPAY dengan cepat");
                        DependencyService.Get<ISystemService>().OpenAppSettings("Garbevia");
                    }

                    return;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // Android does not use the biometric library. It asks the platform service whether
                // the lock screen is secure and, if so, shows that service's authentication
                // screen.
                bool isKeyguardSecure = DependencyService.Get<ISystemService>().IsKeyguardSecure();
                if (isKeyguardSecure)
                {
                    bool realAuth = await DependencyService.Get<ISystemService>().ShowAuthenticationScreen();
                    // A false result from the authentication screen stops quick login with an
                    // alert.
                    if (!realAuth)
                    {
                        await this.DisplayAlertAsync("1", "Auth Error");
                        return;
                    }
                }
                else
                {
                    // With no secure lock screen there is nothing to confirm, so quick login is
                    // refused with an alert.
                    await this.DisplayAlertAsync("1", "Kunci layar tidak diaktifkan pada perangkat Anda, silakan buka pengaturan untuk mengatur");
                    return;
                }
            }

            // Platforms other than iOS and Android skip the device check and come straight here. A
            // new service is created for each attempt, so nothing is shared with Login.
            var service = new Data3Service();

            try
            {
                // The loading overlay stays up through all response handling, including the alerts
                // and navigations awaited inside this block. Its Dispose runs on every exit: a
                // return, a normal end, or an exception before the catch runs.
                using (UserDialogs.Instance.Loading("Loging...."))
                {
                    // Prefers PushCode and falls back to PushToken when PushCode is null or empty.
                    // Example: PushCode "" and PushToken "t1" sends "t1".
                    var pushCode = string.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;

                    // Sends the stored AppData.LoginAccount and AppData.LoginToken, not the page's
                    // ARC and Password, so the password box may be empty.
                    var result = await service.FastLoginAsync(AppData.LoginAccount, AppData.LoginToken, AppData.DeviceID, pushCode, AppData.Language, AppData.AppType);

                    if (result != null)
                    {
                        // Only code 0000 reaches the profile parsing. Every other code takes its
                        // own branch below, and none of those branches touches the profile fields.
                        if (result.code == "0000")
                        {
                            // ARC here is the value OnNavigatedTo filled from
                            // AppData.LoginAccount, unless the user edited the box afterwards.
                            AppCenter.SetUserId(ARC);
                            Console.WriteLine("result=0000");
                            // If data is not a JSON object, the as cast gives null, and the next
                            // indexer throws a NullReferenceException that lands in the catch
                            // below.
                            JObject data = result.data as JObject;
                            // The token is stored before the photo check, so the early return to
                            // UploadPhotoPage still keeps the new token. The profile fields below
                            // stay unfilled on that path.
                            AppData.LoginToken = data["LoginToken"]?.ToString();
                            if (data.ContainsKey("UploadPhotoStatus") && (int)data["UploadPhotoStatus"] == 1)
                            {
                                await this.NavigationService.NavigateAsync("/UploadPhotoPage");
                                return;
                            }
                            // Keys read with ?. become null when missing. The plain (int) and
                            // (double) casts throw on a missing or null value, so one absent
                            // numeric key ends the login through the catch.
                            AppData.MemberName = data["MemberName"]?.ToString();
                            AppData.MemberID = (int)data["MemberID"];
                            AppData.MemberStatus = (int)data["Status"];
                            AppData.UpdateStatus = (int)data["UpdateStatus"];
                            AppData.InviteCode = data["InviteCode"]?.ToString();
                            AppData.Phone = data["Phone"]?.ToString();
                            AppData.ARC = data["ARC"]?.ToString();
                            AppData.ARC_Exprie = data["ARC_Exprie"]?.ToString();
                            AppData.Point = (int)data["Point"];
                            AppData.CountryId = (int)data["CountryId"];
                            AppData.MemberType = (int)data["MemberType"];
                            AppData.RunMainTask = (int)data["RunMainTask"];
                            AppData.LoginMode = (int)data["LoginMode"];
                            AppData.Rate = (double)data["Rate"];
                            // CustomUrl and the four store URLs call ToString without ?., so a
                            // missing key throws here as well.
                            AppData.CustomUrl = data["CustomUrl"].ToString();
                            AppData.Store1Url = data["Store1Url"].ToString();
                            AppData.Store2Url = data["Store2Url"].ToString();
                            AppData.Store3Url = data["Store3Url"].ToString();
                            AppData.Store4Url = data["Store4Url"].ToString();
                            AppData.ShowPayment1 = (int)data["ShowPayment1"];
                            AppData.ShowPayment2 = (int)data["ShowPayment2"];
                            AppData.ShowPayment3 = (int)data["ShowPayment3"];
                            AppData.ShowPayment4 = (int)data["ShowPayment4"];
                            AppData.ShowPayment5 = (int)data["ShowPayment5"];
                            AppData.ShowPayment6 = (int)data["ShowPayment6"];
                            AppData.ShowPayment7 = (int)data["ShowPayment7"];
                            AppData.NeedUpdateContract = (int)data["NeedUpdateContract"];
                            AppData.IsAdmin = (int)data["IsAdmin"];
                            AppData.AppShareLink = data["AppShareLink"]?.ToString();
                            // HasLogin is set before the language and lock checks below, so it is
                            // already 1 when either of them returns early.
                            AppData.HasLogin = 1;


                            // Stops when the app's language id differs from the account's country
                            // id, even though the profile has already been copied into AppData.
                            if (AppData.Language != AppData.CountryId)
                            {
                                await this.DisplayAlertAsync("2", "登入帳號語系錯誤");
                                return;
                            }


                            // AppData.Banners is replaced only on code 0000 with an array payload.
                            // A null result, another code or non-array data keeps the previous
                            // list.
                            var resultBanner = await service.GetBanners(AppData.Language);

                            if (resultBanner != null)
                            {
                                if (resultBanner.code == "0000")
                                {
                                    JArray arrs = resultBanner.data as JArray;
                                    if (arrs != null)
                                    {
                                        AppData.Banners = new List<Banner>();
                                        foreach (var x in arrs)
                                        {
                                            AppData.Banners.Add(new Banner { ActionUrl = x["ActionUrl"]?.ToString(), ImageUrl = x["ImageUrl"]?.ToString() });
                                        }
                                    }
                                }
                            }

                            // Gift banners follow the same rule on their own, so one list can
                            // refresh while the other keeps its old entries.
                            var resultGiftBanner = await service.GetGiftBanners(AppData.Language);

                            if (resultGiftBanner != null)
                            {
                                if (resultGiftBanner.code == "0000")
                                {
                                    JArray arrs = resultGiftBanner.data as JArray;
                                    if (arrs != null)
                                    {
                                        AppData.GiftBanners = new List<Banner>();
                                        foreach (var x in arrs)
                                        {
                                            AppData.GiftBanners.Add(new Banner { ActionUrl = x["ActionUrl"]?.ToString(), ImageUrl = x["ImageUrl"]?.ToString() });
                                        }
                                    }
                                }
                            }

                            // The icon list is reset whenever the MenuIcon key is present; a
                            // non-array value leaves it empty. When the key is missing, the
                            // previous list is kept.
                            if (data["MenuIcon"] != null)
                            {
                                AppData.MenuIcons = new List<MenuIcon>();
                                JArray arrs = data["MenuIcon"] as JArray;
                                if (arrs != null)
                                {
                                    foreach (var x in arrs)
                                    {
                                        // Badge and ItemCount use (int?) and may be null. id,
                                        // CountryId, Sort and Type are hard casts, so one icon
                                        // missing any of them throws and stops the whole login.
                                        MenuIcon mi = new MenuIcon
                                        {
                                            id = (int)x["id"],
                                            BackgroundColor = x["BackgroundColor"]?.ToString(),
                                            BackgroundImage = x["BackgroundImage"]?.ToString(),
                                            Badge = (int?)x["Badge"],
                                            CountryId = (int)x["CountryId"],
                                            Description = x["Description"]?.ToString(),
                                            Icon = x["Icon"]?.ToString(),
                                            Image = x["Image"]?.ToString(),
                                            ItemCount = (int?)x["ItemCount"],
                                            ItemLine = x["ItemLine"]?.ToString(),
                                            Name = x["Name"]?.ToString(),
                                            Page = x["Page"]?.ToString(),
                                            Sort = (int)x["Sort"],
                                            Type = (int)x["Type"]
                                        };
                                        AppData.MenuIcons.Add(mi);
                                    }
                                }
                            }

                            // A nullable cast: a missing CountryLogin gives null, which does not
                            // equal 0, so login continues. Only an explicit 0 locks the account.
                            var CountryLogin = (int?)data["CountryLogin"];
                            // forget_pw is a hard cast read before the lock check, so a missing
                            // key throws even for a locked account.
                            var forgetpw = (int)data["forget_pw"];

                            if (CountryLogin == 0)
                            {
                                await this.DisplayAlertAsync("2", "System Lock");
                                return;
                            }

                            // MemberType 0 leaves before the remember-account and
                            // password-clearing steps below, so neither step runs on the way to
                            // ReConsentPage.
                            if (AppData.MemberType == 0)
                            {
                                await this.NavigationService.NavigateAsync("ReConsentPage");
                                return;
                            }

                            // When Checked, quick login copies the stored account back into the
                            // ARC box. When unchecked it erases the stored account, so
                            // OnNavigatedTo next time finds no account and leaves quick login off.
                            if (Checked)
                                this.ARC = AppData.LoginAccount;
                            else
                                AppData.LoginAccount = "";
                            // Clears the bound password box on every 0000 path that gets this far.
                            Password = "";

                            DateTime dt = DateTime.Now;
                            CultureInfo provider = CultureInfo.InvariantCulture;

                            // Parses with the invariant culture. On failure TryParse overwrites
                            // dt, and a null or unreadable ARC_Exprie gives a null ARCExprie,
                            // which skips the expiry notice below.
                            if (DateTime.TryParse(AppData.ARC_Exprie, provider, DateTimeStyles.None, out dt))
                            {
                                AppData.ARCExprie = dt;
                            }
                            else
                            {
                                AppData.ARCExprie = null;
                            }

                            // LoginStatus becomes 1 only after the language, lock and member-type
                            // checks have passed.
                            AppData.LoginStatus = 1;

                            // A hard cast: a missing Banks key gives null and the foreach throws.
                            // Each entry is stored as its ToString text, so a JSON string is
                            // stored without quotes.
                            JArray ja = (JArray)data["Banks"];
                            AppData.Banks = new List<string>();
                            foreach (var x in ja)
                            {
                                AppData.Banks.Add(x.ToString());
                            }

                            // A forget_pw of 1 opens PasswordPage after LoginStatus is already 1.
                            // That skips the expiry notice and all message and route handling.
                            if (forgetpw == 1)
                            {
                                await this.NavigationService.NavigateAsync("PasswordPage");
                                return;
                            }

                            // Quick login checks expiry before the UpdateStatus switch, so the
                            // notice shows on both switch paths. Example: an expiry 20 days ahead
                            // is earlier than now plus 30 days and shows it; 45 days ahead does
                            // not; a past date shows it.
                            if (AppData.ARCExprie != null)
                            {
                                if (AppData.ARCExprie.Value < DateTime.Now.AddDays(30))
                                {
                                    await this.DisplayAlertAsync("2", "170");
                                }
                            }

                            // UpdateStatus 1 offers a two-button choice and returns on either
                            // answer. Any other value goes to the message and route handling.
                            switch (AppData.UpdateStatus)
                            {
                                case 1:
                                    // With accept and cancel texts, DisplayAlertAsync returns true
                                    // for accept. Accept sets the IDR currency and opens
                                    // IDRUserPage; cancel opens AppData.MainURL without setting
                                    // Currency.
                                    if (await DialogService.DisplayAlertAsync(Language.GetString("119"), Language.GetString("116"),
                                        Language.GetString("117"), Language.GetString("118")))
                                    {
                                        AppData.Currency = "IDR";
                                        await this.NavigationService.NavigateAsync("IDRUserPage");
                                        return;
                                    }
                                    else
                                    {
                                        await this.NavigationService.NavigateAsync(AppData.MainURL);
                                        return;
                                    }
                                default:
                                    {
                                        // Collects the server messages that need their own page.
                                        // Untyped messages and type 1 messages are shown at once
                                        // as alerts while the list is built.
                                        var showMsg = new List<DisplayMessage>();

                                        if (data["Messages"] != null)
                                        {
                                            JArray messages = data["Messages"] as JArray;
                                            if (messages != null)
                                            {
                                                foreach (var m in messages)
                                                {
                                                    // Type is compared as text, so a JSON number 1 and a
                                                    // string "1" both match. Each alert is awaited, so
                                                    // several appear in order before any navigation. A
                                                    // type other than 1 to 4 is dropped.
                                                    if (m["Type"] == null || m["Type"]?.ToString() == "1")
                                                    {
                                                        string Title = m["Title"]?.ToString();
                                                        string Content = m["Content"]?.ToString();
                                                        await this.DisplayAlertAsync(Title, Content);
                                                    }
                                                    else if (m["Type"]?.ToString() == "2")
                                                    {
                                                        // Type 2 copies Content, Title and Url but not
                                                        // Route.
                                                        DisplayMessage dispmsg = new DisplayMessage();
                                                        dispmsg.Content = m["Content"]?.ToString();
                                                        dispmsg.Title = m["Title"]?.ToString();
                                                        dispmsg.Url = m["Url"]?.ToString();
                                                        int id = 0;
                                                        int tp = 0;
                                                        // A message is queued only when Id parses as an int.
                                                        // Example: Id "12" queues it; "abc" or a missing Id
                                                        // drops it. Type is parsed again to set
                                                        // dispmsg.Type, the number the navigation loop
                                                        // checks.
                                                        if (int.TryParse(m["Id"]?.ToString(), out id))
                                                        {
                                                            dispmsg.Id = id;
                                                            if (int.TryParse(m["Type"]?.ToString(), out tp))
                                                            {
                                                                dispmsg.Type = tp;
                                                            }
                                                            showMsg.Add(dispmsg);
                                                        }
                                                    }
                                                    else if (m["Type"]?.ToString() == "3")
                                                    {
                                                        // Type 3 also copies Route, and otherwise takes the
                                                        // same Id rule.
                                                        DisplayMessage dispmsg = new DisplayMessage();
                                                        dispmsg.Content = m["Content"]?.ToString();
                                                        dispmsg.Title = m["Title"]?.ToString();
                                                        dispmsg.Url = m["Url"]?.ToString();
                                                        dispmsg.Route = m["Route"]?.ToString();
                                                        int id = 0;
                                                        int tp = 0;
                                                        if (int.TryParse(m["Id"]?.ToString(), out id))
                                                        {
                                                            dispmsg.Id = id;
                                                            if (int.TryParse(m["Type"]?.ToString(), out tp))
                                                            {
                                                                dispmsg.Type = tp;
                                                            }
                                                            showMsg.Add(dispmsg);
                                                        }
                                                    }
                                                    else if (m["Type"]?.ToString() == "4")
                                                    {
                                                        // Type 4 copies Route too; the navigation loop uses
                                                        // it to build the target page after an alert.
                                                        DisplayMessage dispmsg = new DisplayMessage();
                                                        dispmsg.Content = m["Content"]?.ToString();
                                                        dispmsg.Title = m["Title"]?.ToString();
                                                        dispmsg.Url = m["Url"]?.ToString();
                                                        dispmsg.Route = m["Route"]?.ToString();
                                                        int id = 0;
                                                        int tp = 0;
                                                        if (int.TryParse(m["Id"]?.ToString(), out id))
                                                        {
                                                            dispmsg.Id = id;
                                                            if (int.TryParse(m["Type"]?.ToString(), out tp))
                                                            {
                                                                dispmsg.Type = tp;
                                                            }
                                                            showMsg.Add(dispmsg);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The default path sets the IDR currency before
                                        // navigating, whichever branch below runs.
                                        AppData.Currency = "IDR";

                                        // Queued messages take priority over the contract and
                                        // route checks. Each item overwrites
                                        // AppData.DisplayMessage before its navigation, and the
                                        // navigations are awaited in list order, so with two items
                                        // the second replaces the first as the current root.
                                        if (showMsg.Count > 0)
                                        {
                                            foreach (var item in showMsg)
                                            {
                                                AppData.DisplayMessage = item;
                                                if (item.Type == 2)
                                                {
                                                    await this.NavigationService.NavigateAsync("/MessageUrlWebPage");
                                                }
                                                else if (item.Type == 3)
                                                {
                                                    await this.NavigationService.NavigateAsync("/MessageUrlPage");
                                                }
                                                else if (item.Type == 4)
                                                {
                                                    await this.DisplayAlertAsync(item.Title, item.Content);
                                                    // A leading slash turns Route into absolute
                                                    // navigation that resets the stack. Example: Route
                                                    // "SomePage" navigates to "/SomePage".
                                                    var strroute = "/" + item.Route;
                                                    await this.NavigationService.NavigateAsync(strroute);
                                                }
                                            }
                                        }
                                        else if (AppData.NeedUpdateContract == 1)
                                        {
                                            // Reached only when no message was queued; ConsentPage
                                            // becomes the new root.
                                            await this.NavigationService.NavigateAsync("/ConsentPage");
                                        }
                                        else
                                        {
                                            // A pending AppData.Route takes precedence over the
                                            // main page; otherwise the main page depends on the
                                            // platform.
                                            if (string.IsNullOrEmpty(AppData.Route))
                                            {
                                                if (Device.RuntimePlatform == "iOS")
                                                {
                                                    // On iOS major version 12, relative navigation
                                                    // pushes IDRMainPage onto this page. Other iOS
                                                    // versions navigate absolutely and replace the
                                                    // stack.
                                                    if (DeviceInfo.Version.Major == 12)
                                                    {
                                                        await this.NavigationService.NavigateAsync("IDRMainPage");
                                                    }
                                                    else
                                                    {
                                                        await this.NavigationService.NavigateAsync("/IDRMainPage");
                                                    }
                                                }
                                                else
                                                {
                                                    await this.NavigationService.NavigateAsync(AppData.MainURL);
                                                }
                                            }
                                            else
                                            {
                                                // The route is cleared before navigating, so it is
                                                // used once. A later login goes to the main page
                                                // unless something sets Route again.
                                                string tmp_route = AppData.Route;
                                                AppData.Route = string.Empty;
                                                await this.NavigationService.NavigateAsync(tmp_route);
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                        else if (result.code == "9012")
                        {
                            // For code 9012 on Android, the server's data, when present, replaces
                            // the default store link. The alert text follows AppData.Language, and
                            // the link opens after the alert is closed.
                            if (Device.RuntimePlatform == "Android")
                            {
                                string url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
                                if (result.data != null)
                                {
                                    url = result.data.ToString();
                                }
                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    await this.DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    await this.DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    await this.DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                await Launcher.OpenAsync(url);
                            }
                            else if (Device.RuntimePlatform == "iOS")
                            {
                                // iOS ignores result.data and opens the fixed store link after the
                                // same language-based alert. Other platforms do nothing for this
                                // code.
                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    await this.DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    await this.DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    await this.DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }

                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }
                        }
                        else if (result.code == "9011")
                        {
                            // Code 9011 stores the returned data as the new login token, then
                            // opens the SMS page as the new root; null data stores null.
                            AppData.LoginToken = result.data?.ToString();
                            await this.NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else if (result.code == "9001")
                        {
                            // Raises the same counters Login checks before its next attempt, and
                            // shows no alert here. After three failures, password login is blocked
                            // until 180 s have passed since the latest one.
                            AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                            AppData.LastLoginErrorTime = DateTime.Now;
                        }
                        else
                        {
                            // Any other code shows the server's message text unchanged.
                            await this.DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        // A null result means the service returned no response object, so a fixed
                        // alert is shown.
                        await this.DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches network failures and every throwing cast above; the loading overlay is
                // already disposed when this runs.
                await ErrorNotice.Notice_Guest(this.DialogService, "2", ex.Message, this.NavigationService);
            }
        }

        /// <summary>
        /// Flips ShowPassword and swaps PasswordType between two glyphs, keeping the pair fixed:
        /// true goes with the field's default glyph and false with the other.
        /// </summary>
        private void Show()
        {
            if (this.ShowPassword)
            {
                this.ShowPassword = false;
                this.PasswordType = "\uE964";
            }
            else
            {
                this.ShowPassword = true;
                this.PasswordType = "\uE965";
            }
        }

        /// <summary>
        /// Password login. It checks the inputs and the local lockout before any network call, then
        /// handles the response like FingLoginAsync. The differences: it sends ARC and Password,
        /// saves ARC as the remembered account when Checked, shows the expiry notice only on the
        /// default switch path, and alerts on code 9001.
        /// </summary>
        private async void Login()
        {
            // Set on every attempt, even one that the checks below reject.
            AppData.ModelVersion = 2;

            // An empty or null account or password stops with a localized alert and leaves the
            // lockout counters unchanged.
            if (string.IsNullOrEmpty(this.ARC) || string.IsNullOrEmpty(this.Password))
            {
                string title = Language.GetString("1");
                string content = Language.GetString("6");
                await this.DialogService.DisplayAlertAsync(title, content, "Ok");
                return;
            }

            // The lockout needs both the count and the time. If only one of them is set, the
            // attempt goes ahead.
            if (AppData.LastLoginErrorTime != null && AppData.LoginErrorCount != null)
            {
                if (AppData.LoginErrorCount >= 3)
                {
                    DateTime dt = (DateTime)AppData.LastLoginErrorTime;
                    // Elapsed seconds are truncated to int. Example: three failures, the last
                    // 179.9 s ago, gives 179 < 180 and blocks. At 200 s both counters are cleared
                    // before this attempt, so one new failure starts the count again at 1.
                    TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - dt.Ticks);
                    if ((int)ts.TotalSeconds < 180)
                    {
                        string title = Language.GetString("1");
                        string content = Language.GetString("7");
                        await this.DialogService.DisplayAlertAsync(title, content, "Ok");
                        return;
                    }
                    AppData.LastLoginErrorTime = null;
                    AppData.LoginErrorCount = null;
                }
            }


            // A new service is created for each attempt, as in quick login.
            var service = new Data3Service();

            try
            {
                using (UserDialogs.Instance.Loading("Loging...."))
                {
                    var pushCode = string.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;

                    // Unlike quick login, this sends the typed ARC and Password; the response
                    // brings back a token.
                    var result = await service.LoginAsync(this.ARC, this.Password, AppData.DeviceID, pushCode, AppData.Language, AppData.AppType);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // From here to the Banks list the steps match quick login one for one,
                            // with the same hard casts that throw on missing keys. A change to the
                            // parsing on one path usually needs the same change on the other.
                            AppCenter.SetUserId(ARC);
                            Console.WriteLine("result=0000");
                            JObject data = result.data as JObject;
                            AppData.LoginToken = data["LoginToken"]?.ToString();
                            if (data.ContainsKey("UploadPhotoStatus") && (int)data["UploadPhotoStatus"] == 1)
                            {
                                await this.NavigationService.NavigateAsync("/UploadPhotoPage");
                                return;
                            }
                            AppData.MemberName = data["MemberName"]?.ToString();
                            AppData.MemberID = (int)data["MemberID"];
                            AppData.MemberStatus = (int)data["Status"];
                            AppData.UpdateStatus = (int)data["UpdateStatus"];
                            AppData.InviteCode = data["InviteCode"]?.ToString();
                            AppData.Phone = data["Phone"]?.ToString();
                            AppData.ARC = data["ARC"]?.ToString();
                            AppData.ARC_Exprie = data["ARC_Exprie"]?.ToString();
                            AppData.Point = (int)data["Point"];
                            AppData.CountryId = (int)data["CountryId"];
                            AppData.MemberType = (int)data["MemberType"];
                            AppData.RunMainTask = (int)data["RunMainTask"];
                            AppData.LoginMode = (int)data["LoginMode"];
                            AppData.Rate = (double)data["Rate"];
                            AppData.CustomUrl = data["CustomUrl"].ToString();
                            AppData.Store1Url = data["Store1Url"].ToString();
                            AppData.Store2Url = data["Store2Url"].ToString();
                            AppData.Store3Url = data["Store3Url"].ToString();
                            AppData.Store4Url = data["Store4Url"].ToString();
                            AppData.ShowPayment1 = (int)data["ShowPayment1"];
                            AppData.ShowPayment2 = (int)data["ShowPayment2"];
                            AppData.ShowPayment3 = (int)data["ShowPayment3"];
                            AppData.ShowPayment4 = (int)data["ShowPayment4"];
                            AppData.ShowPayment5 = (int)data["ShowPayment5"];
                            AppData.ShowPayment6 = (int)data["ShowPayment6"];
                            AppData.ShowPayment7 = (int)data["ShowPayment7"];
                            AppData.NeedUpdateContract = (int)data["NeedUpdateContract"];
                            AppData.IsAdmin = (int)data["IsAdmin"];
                            AppData.AppShareLink = data["AppShareLink"]?.ToString();
                            AppData.HasLogin = 1;


                            // The same language check; it returns after the profile is stored and
                            // HasLogin is already 1.
                            if (AppData.Language != AppData.CountryId)
                            {
                                await this.DisplayAlertAsync("2", "登入帳號語系錯誤");
                                return;
                            }

                            var resultBanner = await service.GetBanners(AppData.Language);

                            if (resultBanner != null)
                            {
                                if (resultBanner.code == "0000")
                                {
                                    JArray arrs = resultBanner.data as JArray;
                                    if (arrs != null)
                                    {
                                        AppData.Banners = new List<Banner>();
                                        foreach (var x in arrs)
                                        {
                                            AppData.Banners.Add(new Banner { ActionUrl = x["ActionUrl"]?.ToString(), ImageUrl = x["ImageUrl"]?.ToString() });
                                        }
                                    }
                                }
                            }

                            var resultGiftBanner = await service.GetGiftBanners(AppData.Language);

                            if (resultGiftBanner != null)
                            {
                                if (resultGiftBanner.code == "0000")
                                {
                                    JArray arrs = resultGiftBanner.data as JArray;
                                    if (arrs != null)
                                    {
                                        AppData.GiftBanners = new List<Banner>();
                                        foreach (var x in arrs)
                                        {
                                            AppData.GiftBanners.Add(new Banner { ActionUrl = x["ActionUrl"]?.ToString(), ImageUrl = x["ImageUrl"]?.ToString() });
                                        }
                                    }
                                }
                            }

                            if (data["MenuIcon"] != null)
                            {
                                AppData.MenuIcons = new List<MenuIcon>();
                                JArray arrs = data["MenuIcon"] as JArray;
                                if (arrs != null)
                                {
                                    foreach (var x in arrs)
                                    {
                                        MenuIcon mi = new MenuIcon
                                        {
                                            id = (int)x["id"],
                                            BackgroundColor = x["BackgroundColor"]?.ToString(),
                                            BackgroundImage = x["BackgroundImage"]?.ToString(),
                                            Badge = (int?)x["Badge"],
                                            CountryId = (int)x["CountryId"],
                                            Description = x["Description"]?.ToString(),
                                            Icon = x["Icon"]?.ToString(),
                                            Image = x["Image"]?.ToString(),
                                            ItemCount = (int?)x["ItemCount"],
                                            ItemLine = x["ItemLine"]?.ToString(),
                                            Name = x["Name"]?.ToString(),
                                            Page = x["Page"]?.ToString(),
                                            Sort = (int)x["Sort"],
                                            Type = (int)x["Type"]
                                        };
                                        AppData.MenuIcons.Add(mi);
                                    }
                                }
                            }

                            var CountryLogin = (int?)data["CountryLogin"];
                            var forgetpw = (int)data["forget_pw"];

                            if (CountryLogin == 0)
                            {
                                await this.DisplayAlertAsync("2", "System Lock");
                                return;
                            }

                            if (AppData.MemberType == 0)
                            {
                                await this.NavigationService.NavigateAsync("ReConsentPage");
                                return;
                            }

                            // The reverse of quick login: Checked saves the typed ARC as
                            // AppData.LoginAccount, which OnNavigatedTo pre-fills on the next
                            // visit. Unchecked clears it, which also leaves quick login off next
                            // time.
                            if (Checked)
                                AppData.LoginAccount = ARC;
                            else
                                AppData.LoginAccount = "";
                            Password = "";

                            DateTime dt = DateTime.Now;
                            CultureInfo provider = CultureInfo.InvariantCulture;

                            if (DateTime.TryParse(AppData.ARC_Exprie, provider, DateTimeStyles.None, out dt))
                            {
                                AppData.ARCExprie = dt;
                            }
                            else
                            {
                                AppData.ARCExprie = null;
                            }

                            AppData.LoginStatus = 1;

                            JArray ja = (JArray)data["Banks"];
                            AppData.Banks = new List<string>();
                            foreach (var x in ja)
                            {
                                AppData.Banks.Add(x.ToString());
                            }

                            // forget_pw 1 opens PasswordPage before the UpdateStatus switch, so on
                            // this path the expiry notice never shows.
                            if (forgetpw == 1)
                            {
                                await this.NavigationService.NavigateAsync("PasswordPage");
                                return;
                            }

                            // The same switch as quick login, but here the expiry notice sits
                            // inside the default branch, so UpdateStatus 1 never shows it.
                            switch (AppData.UpdateStatus)
                            {
                                case 1:
                                    if (await DialogService.DisplayAlertAsync(Language.GetString("119"), Language.GetString("116"),
                                        Language.GetString("117"), Language.GetString("118")))
                                    {
                                        AppData.Currency = "IDR";
                                        await this.NavigationService.NavigateAsync("IDRUserPage");
                                        return;
                                    }
                                    else
                                    {
                                        await this.NavigationService.NavigateAsync(AppData.MainURL);
                                        return;
                                    }
                                default:
                                    {
                                        // The notice shows when the parsed expiry is earlier than
                                        // now plus 30 days. Example: 10 days ahead shows it; 31
                                        // days ahead does not. Its alert title differs from quick
                                        // login's.
                                        if (AppData.ARCExprie != null)
                                        {
                                            if (AppData.ARCExprie.Value < DateTime.Now.AddDays(30))
                                            {
                                                await this.DisplayAlertAsync("1", "170");
                                            }
                                        }

                                        var showMsg = new List<DisplayMessage>();

                                        if (data["Messages"] != null)
                                        {
                                            JArray messages = data["Messages"] as JArray;
                                            if (messages != null)
                                            {
                                                foreach (var m in messages)
                                                {
                                                    if (m["Type"] == null || m["Type"]?.ToString() == "1")
                                                    {
                                                        string Title = m["Title"]?.ToString();
                                                        string Content = m["Content"]?.ToString();
                                                        await this.DisplayAlertAsync(Title, Content);
                                                    }
                                                    else if (m["Type"]?.ToString() == "2")
                                                    {
                                                        DisplayMessage dispmsg = new DisplayMessage();
                                                        dispmsg.Content = m["Content"]?.ToString();
                                                        dispmsg.Title = m["Title"]?.ToString();
                                                        dispmsg.Url = m["Url"]?.ToString();
                                                        int id = 0;
                                                        int tp = 0;
                                                        if (int.TryParse(m["Id"]?.ToString(), out id))
                                                        {
                                                            dispmsg.Id = id;
                                                            if (int.TryParse(m["Type"]?.ToString(), out tp))
                                                            {
                                                                dispmsg.Type = tp;
                                                            }
                                                            showMsg.Add(dispmsg);
                                                        }
                                                    }
                                                    else if (m["Type"]?.ToString() == "3")
                                                    {
                                                        DisplayMessage dispmsg = new DisplayMessage();
                                                        dispmsg.Content = m["Content"]?.ToString();
                                                        dispmsg.Title = m["Title"]?.ToString();
                                                        dispmsg.Url = m["Url"]?.ToString();
                                                        dispmsg.Route = m["Route"]?.ToString();
                                                        int id = 0;
                                                        int tp = 0;
                                                        if (int.TryParse(m["Id"]?.ToString(), out id))
                                                        {
                                                            dispmsg.Id = id;
                                                            if (int.TryParse(m["Type"]?.ToString(), out tp))
                                                            {
                                                                dispmsg.Type = tp;
                                                            }
                                                            showMsg.Add(dispmsg);
                                                        }
                                                    }
                                                    else if (m["Type"]?.ToString() == "4")
                                                    {
                                                        DisplayMessage dispmsg = new DisplayMessage();
                                                        dispmsg.Content = m["Content"]?.ToString();
                                                        dispmsg.Title = m["Title"]?.ToString();
                                                        dispmsg.Url = m["Url"]?.ToString();
                                                        dispmsg.Route = m["Route"]?.ToString();
                                                        int id = 0;
                                                        int tp = 0;
                                                        if (int.TryParse(m["Id"]?.ToString(), out id))
                                                        {
                                                            dispmsg.Id = id;
                                                            if (int.TryParse(m["Type"]?.ToString(), out tp))
                                                            {
                                                                dispmsg.Type = tp;
                                                            }
                                                            showMsg.Add(dispmsg);
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                        AppData.Currency = "IDR";

                                        // The same order as quick login: queued messages, then
                                        // ConsentPage, then a pending route, then the platform's
                                        // main page.
                                        if (showMsg.Count > 0)
                                        {
                                            foreach (var item in showMsg)
                                            {
                                                AppData.DisplayMessage = item;
                                                if (item.Type == 2)
                                                {
                                                    await this.NavigationService.NavigateAsync("/MessageUrlWebPage");
                                                }
                                                else if (item.Type == 3)
                                                {
                                                    await this.NavigationService.NavigateAsync("/MessageUrlPage");
                                                }
                                                else if (item.Type == 4)
                                                {
                                                    await this.DisplayAlertAsync(item.Title, item.Content);
                                                    var strroute = "/" + item.Route;
                                                    await this.NavigationService.NavigateAsync(strroute);
                                                }
                                            }
                                        }
                                        else if (AppData.NeedUpdateContract == 1)
                                        {
                                            await this.NavigationService.NavigateAsync("/ConsentPage");
                                        }
                                        else
                                        {
                                            if (string.IsNullOrEmpty(AppData.Route))
                                            {
                                                if (Device.RuntimePlatform == "iOS")
                                                {
                                                    if (DeviceInfo.Version.Major == 12)
                                                    {
                                                        await this.NavigationService.NavigateAsync("IDRMainPage");
                                                    }
                                                    else
                                                    {
                                                        await this.NavigationService.NavigateAsync("/IDRMainPage");
                                                    }
                                                }
                                                else
                                                {
                                                    await this.NavigationService.NavigateAsync(AppData.MainURL);
                                                }
                                            }
                                            else
                                            {
                                                string tmp_route = AppData.Route;
                                                AppData.Route = string.Empty;
                                                await this.NavigationService.NavigateAsync(tmp_route);

                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                        else if (result.code == "9012")
                        {
                            // Update handling matches quick login: Android may take the link from
                            // result.data, and iOS uses the fixed link.
                            if (Device.RuntimePlatform == "Android")
                            {
                                string url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
                                if (result.data != null)
                                {
                                    url = result.data.ToString();
                                }
                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    await this.DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    await this.DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    await this.DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                await Launcher.OpenAsync(url);
                            }
                            else if (Device.RuntimePlatform == "iOS")
                            {
                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    await this.DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    await this.DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    await this.DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }

                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }
                        }
                        else if (result.code == "9011")
                        {
                            // The token is replaced from the response before the SMS page opens,
                            // as in quick login.
                            AppData.LoginToken = result.data?.ToString();
                            await this.NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else if (result.code == "9001")
                        {
                            // Code 9001 counts a failed password and shows its message. A null count
                            // starts at 1. The time stamp is reset on each failure, so the 180 s
                            // wait runs from the latest one.
                            AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                            AppData.LastLoginErrorTime = DateTime.Now;
                            await this.DisplayAlertAsync("2", result.message);
                        }
                        else
                        {
                            await this.DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        // A null result gets the same fixed alert as in quick login.
                        await this.DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Also catches the throwing casts in the profile parsing; the overlay is already
                // gone by then.
                await ErrorNotice.Notice_Guest(this.DialogService, "2", ex.Message, this.NavigationService);
            }
        }

        /// <summary>
        /// Registration starts at ConsentPage, pushed relatively. The same page opens as root after
        /// login when NeedUpdateContract is 1.
        /// </summary>
        private async void Register()
        {
            await this.NavigationService.NavigateAsync("ConsentPage");
        }

        /// <summary>
        /// Pushes ForgetPasswordPage; no login state is touched.
        /// </summary>
        private async void Forget()
        {
            await this.NavigationService.NavigateAsync("ForgetPasswordPage");
        }

        /// <summary>
        /// On arrival, refreshes the cached default banner, pre-fills the account and decides
        /// whether quick login is offered. All errors are swallowed, so the page still shows. An
        /// exception from the banner step does not skip the pre-fill and quick-login setup below
        /// it.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                try
                {
                    var service = new Data3Service();
                    // Requested on every arrival with the current AppData.Language.
                    var resultb = await service.LoadDefaultBanner(AppData.Language);
                    if (resultb != null)
                    {
                        if (resultb.code == "0000")
                        {
                            // A non-object payload makes data null, and the next line throws into
                            // the empty inner catch.
                            JObject data = resultb.data as JObject;
                            if (data["imageUrl"] != null)
                            {
                                // Downloads only when the URL has changed. Example: cached URL A
                                // and server URL A skips the download; server URL B replaces both
                                // the stored URL and the saved file path.
                                if (AppData.DefaultBannerUrl != data["imageUrl"]?.ToString())
                                {
                                    AppData.DefaultBannerUrl = data["imageUrl"]?.ToString();
                                    var imageService = new ImageService();
                                    AppData.DefaultBannerLocationPath = await imageService.SaveImageByUrl(AppData.DefaultBannerUrl);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Pre-fills the account box only after the banner request has finished or failed.
                // With no stored account the box is empty or null.
                this.ARC = AppData.LoginAccount;

                // Both values must be present because quick login sends exactly these two. On
                // platforms other than iOS and Android, CanFastLogin keeps its current value in
                // this branch.
                if (!string.IsNullOrEmpty(AppData.LoginAccount) && !string.IsNullOrEmpty(AppData.LoginToken))
                {
                    this.Checked = true;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // iOS offers quick login when biometrics are usable, or when the device
                        // reports a face or fingerprint type that is not set up. FingLoginAsync
                        // then handles the not-set-up case with a settings prompt.
                        AuthenticationType type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                        bool isAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);

                        bool isFaceId = type == AuthenticationType.Face;
                        bool isVaild = type == AuthenticationType.Fingerprint;

                        if (isAvailable || isFaceId || isVaild)
                        {
                            this.CanFastLogin = true;
                        }
                    }
                    else if (Device.RuntimePlatform == "Android")
                    {
                        // Android offers quick login whenever both credentials are stored; the
                        // lock-screen check waits until FingLoginAsync runs.
                        this.CanFastLogin = true;
                    }
                }
                else
                {
                    // Without both credentials both flags are cleared, so the remember box starts
                    // unchecked and quick login is hidden.
                    this.Checked = false;
                    this.CanFastLogin = false;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Pops one page off the navigation stack.
        /// </summary>
        private async void OnBack()
        {
            await this.NavigationService.GoBackAsync();
        }
    }
}
