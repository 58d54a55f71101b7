/*
 * Backs a login page. It holds the account and password fields, the localized labels and the flags
 * the view binds to, and it exposes commands that either navigate elsewhere or run one of two
 * login paths. Login sends the typed ARC and Password. FingLoginAsync first runs a device check
 * (biometrics on iOS, the screen lock on Android) and then sends the stored LoginAccount and
 * LoginToken. Both paths treat the reply the same way: they copy the profile into the static
 * AppData store, reload banners and menu icons, and pick the next page from flags, messages and a
 * pending route. OnNavigatedTo refreshes the cached default banner and uses the stored account and
 * token to prefill ARC and decide whether fast login is offered.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    /// <summary>
    /// All login state lives in static AppData members, so values written here carry across visits.
    /// The next OnNavigatedTo reads LoginAccount and LoginToken, and Login reads the error counters
    /// that an earlier failed reply wrote.
    /// </summary>
    public class LoginTempPageViewModel : ViewModelBase
    {
        #region Prop
        private string arc;
        /// <summary>
        /// Account identifier bound to the entry field. Login sends it as the account,
        /// OnNavigatedTo overwrites it with AppData.LoginAccount, and the fast path passes it to
        /// App Center as the user id.
        /// </summary>
        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
        }
        private string password;
        /// <summary>
        /// Typed password, sent only by Login. Both login paths reset it to an empty string after a
        /// successful reply, so it doesn't stay in the bound field.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        /// <summary>
        /// Exposes to the view a string that Show swaps between two values, always in step with
        /// ShowPassword.
        /// </summary>
        public string PasswordType
        {
            get { return passwordType; }
            set { SetProperty(ref passwordType, value); }
        }
        private string passwordType = "\ue965";
        /// <summary>
        /// Starts true with PasswordType at its initial value, and Show flips both together.
        /// </summary>
        public bool ShowPassword
        {
            get { return showPassword; }
            set { SetProperty(ref showPassword, value); }
        }
        private bool showPassword = true;
        /// <summary>
        /// When Login succeeds with this set, the typed ARC is kept as AppData.LoginAccount; when
        /// it is clear, the stored account is wiped. OnNavigatedTo sets it true only when both an
        /// account and a LoginToken are stored.
        /// </summary>
        public bool Checked
        {
            get { return checked1; }
            set { SetProperty(ref checked1, value); }
        }
        private bool checked1 = true;
        /// <summary>
        /// Set only by OnNavigatedTo. It turns true only with a stored account and token, and on
        /// iOS it also needs biometrics to be available or the reported type to be Face or
        /// Fingerprint.
        /// </summary>
        public bool CanFastLogin
        {
            get { return canFastLogin; }
            set { SetProperty(ref canFastLogin, value); }
        }
        private bool canFastLogin = false;
        public bool IsSystemLogin
        {
            get { return isSystemLogin; }
            set { SetProperty(ref isSystemLogin, value); }
        }
        private bool isSystemLogin = false;
        /// <summary>
        /// The Txt* labels are filled from Language.GetString by the public field initialisers,
        /// once per instance. A language change after the instance is created doesn't reach them
        /// unless the properties are set again.
        /// </summary>
        public string TxtForget
        {
            get { return txtForget; }
            set { SetProperty(ref txtForget, value); }
        }
        public string txtForget = Language.GetString("271");
        public string TxtLogin
        {
            get { return txtLogin; }
            set { SetProperty(ref txtLogin, value); }
        }
        public string txtLogin = Language.GetString("272");
        public string TxtFastLogin
        {
            get { return txtFastLogin; }
            set { SetProperty(ref txtFastLogin, value); }
        }
        public string txtFastLogin = Language.GetString("273");
        public string TxtRegister
        {
            get { return txtRegister; }
            set { SetProperty(ref txtRegister, value); }
        }
        public string txtRegister = Language.GetString("281");
        public string TxtChangePhone
        {
            get { return txtChangePhone; }
            set { SetProperty(ref txtChangePhone, value); }
        }
        public string txtChangePhone = Language.GetString("275");
        public string TxtRemark
        {
            get { return txtRemark; }
            set { SetProperty(ref txtRemark, value); }
        }
        public string txtRemark = Language.GetString("285");
        /// <summary>
        /// Commands bound by the view, each created in the constructor. They are replaceable
        /// through their public setters.
        /// </summary>
        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand ShowCommand { get; set; }
        public DelegateCommand RegisterCommand { get; set; }
        public DelegateCommand ForgetCommand { get; set; }
        public DelegateCommand ChangeCommand { get; set; }
        public DelegateCommand FingLoginCommand { get; set; }
        public DelegateCommand CustomerCommand { get; set; }
        public DelegateCommand BackCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Hands the navigation and dialog services to the base class and binds each command to one
        /// handler. No CanExecute delegate is given, so every command stays enabled, including
        /// while a login is already running.
        /// </summary>
        public LoginTempPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            ShowCommand = new DelegateCommand(Show);
            LoginCommand = new DelegateCommand(Login);
            RegisterCommand = new DelegateCommand(Register);
            ChangeCommand = new DelegateCommand(ChangeAsync);
            ForgetCommand = new DelegateCommand(Forget);
            FingLoginCommand = new DelegateCommand(FingLoginAsync);
            CustomerCommand = new DelegateCommand(Customer);
            BackCommand = new DelegateCommand(OnBack);
        }
        #endregion

        #region Command Methods
        /// <summary>
        /// Relative navigation, so ChangePhonePage is pushed on top of this page rather than
        /// replacing the stack.
        /// </summary>
        private async void ChangeAsync()
        {
            await NavigationService.NavigateAsync("ChangePhonePage");
        }

        /// <summary>
        /// Asks the service for a URL in the current language and opens it with the system launcher
        /// only when the reply code is "0000". A null reply or any other code ends silently.
        /// </summary>
        private async void Customer()
        {
            Data3Service data3service = new Data3Service();
            var result = await data3service.LoadCustomerUrl(AppData.Language);
            if (result != null && result.code == "0000")
            {
                await Launcher.OpenAsync(result.data.ToString());
            }
        }

        /// <summary>
        /// Fast login. The device check runs first, then FastLoginAsync with the stored credentials
        /// rather than the fields on screen. On iOS and Android a missing or failed check returns
        /// before any server call. On any other platform the check block is skipped and the call
        /// runs directly.
        /// </summary>
        private async void FingLoginAsync()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // When biometrics aren't available, the reported authentication type chooses the
                // alert and the settings key. With any other type nothing is shown. In every case
                // the method returns without logging in.
                if (await CrossFingerprint.Current.IsAvailableAsync(false) == false)
                {
                    AuthenticationType aType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                    if (aType == AuthenticationType.Face)
                    {
                        await DisplayAlertAsync("Error", "Anda belum setting Face ID, mohon untuk ke pengaturan hp dan aktifkan Face ID");
                        Xamarin.Forms.DependencyService.Get<ISystemService>().OpenAppSettings("FACEID_PASSCODE");
                    }
                    else if (aType == AuthenticationType.Fingerprint)
                    {
                        await DisplayAlertAsync("Error", "Anda belum setting Touch ID, mohon untuk ke pengaturan hp dan aktifkan Touch ID");
                        Xamarin.Forms.DependencyService.Get<ISystemService>().OpenAppSettings("TOUCHID_PASSCODE");
                    }
                    return;
                }
                // Opens the system biometric prompt with this title and reason text.
                var request = new AuthenticationRequestConfiguration("Authentication", "Authenticate access to your personal data");
                var result = await CrossFingerprint.Current.AuthenticateAsync(request);
                // After a failed or cancelled prompt, only the Face type gets an alert and a jump
                // to settings. Other types return without any message.
                if (result.Authenticated == false)
                {
                    AuthenticationType aType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                    if (aType == AuthenticationType.Face)
                    {
                        await DisplayAlertAsync("Error", "Face ID atau Pola HP anda belum aktif, mohon ke pengaturan HP anda dan aktifkan agar bisa masuk akun QPAY dengan cepat");
                        Xamarin.Forms.DependencyService.Get<ISystemService>().OpenAppSettings("Garbevia");
                    }
                    return;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // Android requires a secure keyguard. When one is set, the platform service shows
                // its authentication screen, and a false result ends the method with an alert.
                // Without a keyguard, an alert asks the user to set one and the method returns.
                if (Xamarin.Forms.DependencyService.Get<ISystemService>().IsKeyguardSecure())
                {
                    if (!await Xamarin.Forms.DependencyService.Get<ISystemService>().ShowAuthenticationScreen())
                    {
                        await DisplayAlertAsync("1", "Auth Error");
                        return;
                    }
                }
                else
                {
                    await DisplayAlertAsync("1", "Kunci layar tidak diaktifkan pada perangkat Anda, silakan buka pengaturan untuk mengatur");
                    return;
                }
            }

            // Both platforms continue here with the same call. A new Data3Service is created per
            // attempt and not kept.
            Data3Service service = new Data3Service();
            try
            {
                // The loading overlay is disposed whenever the using block exits, whether by
                // return, normal end or exception. It is therefore already closed when the catch
                // below shows its alert.
                using (var dig = UserDialogs.Instance.Loading("Loging....", null, null, true, null))
                {
                    // PushCode wins when non-empty; otherwise PushToken is sent, which may itself
                    // be null or empty.
                    string phoneToken = string.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;
                    // Sends the stored LoginAccount and LoginToken instead of ARC and Password.
                    // The reply code picks the branch: "0000" success, "9012" store update prompt,
                    // "9011" SMSPage2, and anything else the server's message.
                    var result = await service.FastLoginAsync(AppData.LoginAccount, AppData.LoginToken, AppData.DeviceID, phoneToken, AppData.Language, AppData.AppType);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // The App Center user id comes from ARC, which OnNavigatedTo filled
                            // from AppData.LoginAccount, not from the reply.
                            AppCenter.SetUserId(ARC);
                            Console.WriteLine("result=0000");
                            // The reply's data must be a JSON object. Otherwise info is null, the
                            // next line throws, and control lands in the catch.
                            JObject info = result.data as JObject;
                            // The new LoginToken is saved before the photo-upload check, so it
                            // replaces the old one even when that branch returns before the
                            // profile is stored.
                            AppData.LoginToken = info["LoginToken"]?.ToString();
                            // ContainsKey guards only the presence of the key; a present value
                            // must still convert to int. A value of 1 resets the stack to
                            // UploadPhotoPage and skips everything below, including HasLogin and
                            // LoginStatus.
                            if (info.ContainsKey("UploadPhotoStatus") && (int)info["UploadPhotoStatus"] == 1)
                            {
                                await NavigationService.NavigateAsync("/UploadPhotoPage");
                                return;
                            }
                            // Profile copy. Keys read with ?.ToString() may be missing and store
                            // null. Keys cast with (int) or (double), or read with plain
                            // .ToString(), must exist, or the line throws. The catch then shows
                            // the exception message, and any assignments already made stay in
                            // AppData.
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
                            // HasLogin is set before the language check, so a mismatch below still
                            // leaves it at 1 while LoginStatus stays unchanged.
                            AppData.HasLogin = 1;
                            // The app language must equal the account's CountryId. When they
                            // differ, the method stops after the profile copy, before banners,
                            // menu icons and LoginStatus are touched.
                            if (AppData.Language != AppData.CountryId)
                            {
                                await DisplayAlertAsync("2", "登入帳號語系錯誤");
                                return;
                            }
                            // The banner list is replaced only when the call returns "0000" with a
                            // JSON array. Any other outcome keeps the previous AppData.Banners,
                            // and an empty array yields an empty list.
                            var bresult = await service.GetBanners(AppData.Language);
                            if (bresult != null && bresult.code == "0000")
                            {
                                if (bresult.data is JArray jArrayBanners)
                                {
                                    AppData.Banners = new List<Banner>();
                                    foreach (var item in jArrayBanners)
                                    {
                                        AppData.Banners.Add(new Banner { ActionUrl = item["ActionUrl"]?.ToString(), ImageUrl = item["ImageUrl"]?.ToString() });
                                    }
                                }
                            }
                            // Same rule as the banners above, applied to AppData.GiftBanners.
                            var gresult = await service.GetGiftBanners(AppData.Language);
                            if (gresult != null && gresult.code == "0000")
                            {
                                if (gresult.data is JArray jArrayBanners)
                                {
                                    AppData.GiftBanners = new List<Banner>();
                                    foreach (var item in jArrayBanners)
                                    {
                                        AppData.GiftBanners.Add(new Banner { ActionUrl = item["ActionUrl"]?.ToString(), ImageUrl = item["ImageUrl"]?.ToString() });
                                    }
                                }
                            }
                            // The list is reset as soon as the key is non-null, so a value that
                            // isn't an array leaves MenuIcons empty rather than unchanged. Each
                            // item must carry id, CountryId, Sort and Type as ints. Badge and
                            // ItemCount may be absent and become null.
                            if (info["MenuIcon"] != null)
                            {
                                AppData.MenuIcons = new List<MenuIcon>();
                                if (info["MenuIcon"] is JArray jArrayMenuIcon)
                                {
                                    foreach (var item in jArrayMenuIcon)
                                    {
                                        var menuIcon = new MenuIcon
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
                                        AppData.MenuIcons.Add(menuIcon);
                                    }
                                }
                            }
                            // CountryLogin is read as nullable, so a missing key passes the check
                            // below, while forget_pw is a plain int and must be present. Only an
                            // explicit CountryLogin of 0 blocks the login with an alert.
                            var countryLogin = (int?)info["CountryLogin"];
                            var needModifyPwd = (int)info["forget_pw"];
                            if (countryLogin ==0)
                            {
                                await DisplayAlertAsync("2", "System Lock");
                                return;
                            }
                            // MemberType 0 leads to ReConsentPage by relative navigation. This
                            // happens before the account is saved, Password is cleared or
                            // LoginStatus is set.
                            if (AppData.MemberType == 0)
                            {
                                await NavigationService.NavigateAsync("ReConsentPage");
                                return;
                            }

                            if (Checked)
                            {
                                // The stored LoginAccount is the account that was sent and
                                // authenticated, so it is kept and the ARC field is reset to it.
                                ARC = AppData.LoginAccount;
                            }
                            else
                            {
                                // An unchecked box clears the stored account, so the next
                                // OnNavigatedTo finds none and switches fast login off.
                                AppData.LoginAccount = "";
                            }
                            Password = "";
                            // aDate's starting value is overwritten by TryParse. A null or
                            // unparsable ARC_Exprie makes success false and ARCExprie null, which
                            // skips the expiry alert. The invariant culture makes the parse
                            // independent of the device's regional settings.
                            DateTime aDate = DateTime.Now;
                            bool success = DateTime.TryParse(AppData.ARC_Exprie,
                                                      System.Globalization.CultureInfo.InvariantCulture,
                                                      System.Globalization.DateTimeStyles.None,
                                                      out aDate);
                            AppData.ARCExprie = success ? aDate : (DateTime?)null;
                            // LoginStatus is set to 1 only once every early exit above has been
                            // passed.
                            AppData.LoginStatus = 1;
                            // Each Banks element is stored through ToString: string values as
                            // their raw text, other JSON elements as their serialised form.
                            JArray banks = (JArray)info["Banks"];
                            AppData.Banks = new List<string>();
                            foreach (var item in banks)
                            {
                                AppData.Banks.Add(item.ToString());
                            }
                            // forget_pw 1 goes to PasswordPage and skips the expiry alert, the
                            // update prompt, the messages and the routing.
                            if (needModifyPwd == 1)
                            {
                                await NavigationService.NavigateAsync("PasswordPage");
                            }
                            else
                            {
                                // Expiry alert. With ARCExprie 20 days ahead, the date is earlier
                                // than now plus 30 days, so the alert shows; at 40 days ahead it
                                // doesn't, and a date already past shows it too. On this path the
                                // alert comes before the UpdateStatus check, so it appears in both
                                // of that check's branches.
                                if(AppData.ARCExprie!=null && AppData.ARCExprie < DateTime.Now.AddDays(30))
                                    await DisplayAlertAsync("2", "170");


                                // UpdateStatus 1 asks with localized texts. Confirm sets Currency
                                // to IDR and opens IDRUserPage. Cancel goes to AppData.MainURL
                                // without setting Currency. Neither choice processes messages or
                                // the pending route.
                                if (AppData.UpdateStatus == 1)
                                {
                                    string alertTitle = Language.GetString("119");
                                    string alertContent = Language.GetString("116");
                                    string alertConfirm = Language.GetString("117");
                                    string alertCancel = Language.GetString("118");
                                    if (await DialogService.DisplayAlertAsync(alertTitle, alertContent, alertConfirm, alertCancel))
                                    {
                                        AppData.Currency = "IDR";
                                        await NavigationService.NavigateAsync("IDRUserPage");
                                    }
                                    else await NavigationService.NavigateAsync(AppData.MainURL);
                                }
                                else
                                {
                                    // Items with no Type or Type "1" are shown as alerts at once,
                                    // in array order, while this loop runs. Types "2", "3" and "4"
                                    // are queued only when Id parses as an int, and other Type
                                    // values are ignored. Example: Type 1, then Type 2 with Id
                                    // "5", then Type 3 with Id "x" gives one alert and one queued
                                    // message.
                                    List<DisplayMessage> showMsg = new List<DisplayMessage>();
                                    if (info["Messages"] != null)
                                    {
                                        if (info["Messages"] is JArray jArrayMessages)
                                        {
                                            foreach (var item in jArrayMessages)
                                            {
                                                if (item["Type"] == null || item["Type"]?.ToString() == "1")
                                                {
                                                    string title = item["Title"]?.ToString();
                                                    string content = item["Content"]?.ToString();
                                                    await DisplayAlertAsync(title, content);
                                                }
                                                else if (item["Type"]?.ToString() == "2")
                                                {
                                                    // Type 2 messages carry no Route; Types 3 and 4 also
                                                    // copy Route.
                                                    var msg = new DisplayMessage
                                                    {
                                                        Content = item["Content"]?.ToString(),
                                                        Title = item["Title"]?.ToString(),
                                                        Url = item["Url"]?.ToString()
                                                    };
                                                    int Id = 0;
                                                    int Type = 0;
                                                    // Id must parse or the item is dropped. Type
                                                    // re-parses a string that already matched "2", "3"
                                                    // or "4", so it always succeeds and msg.Type equals
                                                    // the branch's number.
                                                    if (int.TryParse(item["Id"]?.ToString(), out Id))
                                                    {
                                                        msg.Id = Id;
                                                        if (int.TryParse(item["Type"]?.ToString(), out Type))
                                                            msg.Type = Type;
                                                        showMsg.Add(msg);
                                                    }
                                                }
                                                else if (item["Type"]?.ToString() == "3")
                                                {
                                                    var msg = new DisplayMessage
                                                    {
                                                        Content = item["Content"]?.ToString(),
                                                        Title = item["Title"]?.ToString(),
                                                        Url = item["Url"]?.ToString(),
                                                        Route = item["Route"]?.ToString()
                                                    };
                                                    int Id = 0;
                                                    int Type = 0;
                                                    if (int.TryParse(item["Id"]?.ToString(), out Id))
                                                    {
                                                        msg.Id = Id;
                                                        if (int.TryParse(item["Type"]?.ToString(), out Type))
                                                            msg.Type = Type;
                                                        showMsg.Add(msg);
                                                    }
                                                }
                                                else if (item["Type"]?.ToString() == "4")
                                                {
                                                    var msg = new DisplayMessage
                                                    {
                                                        Content = item["Content"]?.ToString(),
                                                        Title = item["Title"]?.ToString(),
                                                        Url = item["Url"]?.ToString(),
                                                        Route = item["Route"]?.ToString()
                                                    };
                                                    int Id = 0;
                                                    int Type = 0;
                                                    if (int.TryParse(item["Id"]?.ToString(), out Id))
                                                    {
                                                        msg.Id = Id;
                                                        if (int.TryParse(item["Type"]?.ToString(), out Type))
                                                            msg.Type = Type;
                                                        showMsg.Add(msg);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Currency is set to IDR before any queued message or
                                    // main-page navigation.
                                    AppData.Currency = "IDR";

                                    // Each queued message is put into AppData.DisplayMessage just
                                    // before its navigation. Types 2 and 3 navigate with a leading
                                    // slash, which resets the stack. Several queued messages
                                    // therefore navigate one after another, each replacing the
                                    // stack the previous one built.
                                    if (showMsg.Count > 0)
                                    {
                                        foreach (var item in showMsg)
                                        {
                                            AppData.DisplayMessage = item;
                                            if (item.Type == 2)
                                                await NavigationService.NavigateAsync("/MessageUrlWebPage");
                                            else if (item.Type == 3)
                                                await NavigationService.NavigateAsync("/MessageUrlPage");
                                            else if (item.Type == 4)
                                            {
                                                // Type 4 shows its alert first, then navigates to
                                                // its own route made absolute with a leading slash.
                                                // A null Route becomes just "/".
                                                await DisplayAlertAsync(item.Title, item.Content);
                                                string route = "/" + item.Route;
                                                await NavigationService.NavigateAsync(route);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no queued messages, NeedUpdateContract 1 resets the
                                        // stack to ConsentPage. Otherwise a pending AppData.Route
                                        // takes precedence over the main page.
                                        if (AppData.NeedUpdateContract == 1)
                                            await NavigationService.NavigateAsync("/ConsentPage");
                                        else
                                        {
                                            if (string.IsNullOrEmpty(AppData.Route))
                                            {
                                                // On iOS with major version 12, IDRMainPage is
                                                // pushed on top of this page; other iOS versions
                                                // reset the stack to it. Every other platform goes
                                                // to AppData.MainURL.
                                                if (Device.RuntimePlatform == "iOS")
                                                {
                                                    if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                                    {
                                                        await NavigationService.NavigateAsync("IDRMainPage");
                                                    }
                                                    else
                                                    {
                                                        await NavigationService.NavigateAsync("/IDRMainPage");
                                                    }
                                                }
                                                else
                                                {
                                                    await NavigationService.NavigateAsync(AppData.MainURL);
                                                }
                                            }
                                            else
                                            {
                                                // The route is read and cleared before navigating,
                                                // so it is used once and a later login goes to the
                                                // main page.
                                                var route = AppData.Route;
                                                AppData.Route = string.Empty;
                                                await NavigationService.NavigateAsync(route ?? "");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (result.code == "9012")
                        {
                            // On Android, the reply's data, when present, replaces the built-in
                            // store link. The alert text follows the app language (IDR, VND, or an
                            // English fallback), and the link opens once the alert is dismissed.
                            // Platforms other than Android and iOS get no reaction to this code.
                            if (Device.RuntimePlatform == "Android")
                            {
                                string url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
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
                            else if (Device.RuntimePlatform == "iOS")
                            {
                                // iOS always opens its fixed store link and ignores the reply's
                                // data.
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
                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }
                        }
                        else if (result.code == "9011")
                        {
                            // The reply's data becomes the new LoginToken and the stack resets to
                            // SMSPage2. No profile data is stored on this branch.
                            AppData.LoginToken = result.data?.ToString();
                            await NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else
                        {
                            // Code "9001" counts a failed attempt: null becomes 1, then 2, 3 and
                            // so on, stamped with the current time. Login checks these counters
                            // before sending; this path only increments them. Every code not
                            // handled above shows the server's message.
                            if (result.code == "9001")
                            {
                                AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                                AppData.LastLoginErrorTime = DateTime.Now;
                            }
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        // A null reply from the service gets a generic alert and changes no state.
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the call, the JSON conversions or navigation ends here and
                // shows its message. Values already written to AppData are not rolled back.
                await DisplayAlertAsync("2", e.Message);
            }
        }

        /// <summary>
        /// Flips ShowPassword and gives PasswordType the value that matches the new state: false
        /// pairs with the second string, true with the initial one. As long as only Show changes
        /// them, the two stay paired.
        /// </summary>
        private void Show()
        {
            if (ShowPassword)
            {
                ShowPassword = false;
                PasswordType = "\ue964";
            }
            else
            {
                ShowPassword = true;
                PasswordType = "\ue965";
            }
        }

        /// <summary>
        /// Password login with the typed ARC and Password. It adds an input check and a lockout
        /// check up front, then handles the reply like FingLoginAsync. It differs in storing the
        /// typed account and in where the expiry alert appears.
        /// </summary>
        private async void Login()
        {
            // Set before validation, so even an attempt rejected below leaves ModelVersion at 2.
            AppData.ModelVersion = 2;
            // Both fields must be non-empty; a value of only spaces passes this check.
            if (string.IsNullOrEmpty(ARC) || string.IsNullOrEmpty(Password))
            {
                string title = Language.GetString("1");
                string message = Language.GetString("6");
                await DialogService.DisplayAlertAsync(title, message, "Ok");
                return;
            }

            // Lockout after three or more counted failures, measured from the last one. Example:
            // LoginErrorCount 3 with the last failure 120 seconds ago gives 120 < 180, so the
            // attempt is refused. At 181 seconds both counters are cleared and the login goes
            // ahead with a fresh count.
            if (AppData.LastLoginErrorTime != null && AppData.LoginErrorCount != null && AppData.LoginErrorCount >= 3)
            {
                DateTime datTime = (DateTime)AppData.LastLoginErrorTime;
                // The tick difference becomes a TimeSpan. Truncating TotalSeconds to int turns
                // 179.9 into 179, which is still inside the lock.
                var timeSpan = new TimeSpan(DateTime.Now.Ticks - datTime.Ticks);

                if ((int)timeSpan.TotalSeconds < 180)
                {
                    string title = Language.GetString("1");
                    string message = Language.GetString("7");
                    await DialogService.DisplayAlertAsync(title, message, "Ok");
                    return;
                }

                AppData.LastLoginErrorTime = null;
                AppData.LoginErrorCount = null;
            }

            // Same pattern as the fast path: a fresh service, the loading overlay released before
            // any catch alert, and PushCode preferred over PushToken.
            Data3Service service = new Data3Service();
            try
            {
                using (var dig = UserDialogs.Instance.Loading("Loging....", null, null, true, null))
                {
                    string phoneToken = string.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;
                    // Sends the typed ARC and Password. The reply codes lead to the same branches
                    // as in FingLoginAsync.
                    var result = await service.LoginAsync(ARC, Password, AppData.DeviceID, phoneToken, AppData.Language, AppData.AppType);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Here ARC is the account the user typed, so App Center gets what was
                            // entered.
                            AppCenter.SetUserId(ARC);
                            Console.WriteLine("result=0000");
                            JObject info = result.data as JObject;
                            AppData.LoginToken = info["LoginToken"]?.ToString();
                            // The photo-upload check and the profile copy below follow the same
                            // rules as the fast path. Keys read with ?.ToString() are optional;
                            // cast keys must exist or the catch takes over.
                            if (info.ContainsKey("UploadPhotoStatus") && (int)info["UploadPhotoStatus"] == 1)
                            {
                                await NavigationService.NavigateAsync("/UploadPhotoPage");
                                return;
                            }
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
                            AppData.HasLogin = 1;
                            // A language mismatch stops here, leaving HasLogin at 1 and
                            // LoginStatus untouched.
                            if (AppData.Language != AppData.CountryId)
                            {
                                await DisplayAlertAsync("2", "登入帳號語系錯誤");
                                return;
                            }
                            // Banners, gift banners and menu icons are refreshed as in the fast
                            // path; a failed call keeps the previous list.
                            var bresult = await service.GetBanners(AppData.Language);
                            if (bresult != null && bresult.code == "0000")
                            {
                                if (bresult.data is JArray jArrayBanners)
                                {
                                    AppData.Banners = new List<Banner>();
                                    foreach (var item in jArrayBanners)
                                    {
                                        AppData.Banners.Add(new Banner { ActionUrl = item["ActionUrl"]?.ToString(), ImageUrl = item["ImageUrl"]?.ToString() });
                                    }
                                }
                            }
                            var gresult = await service.GetGiftBanners(AppData.Language);
                            if (gresult != null && gresult.code == "0000")
                            {
                                if (gresult.data is JArray jArrayBanners)
                                {
                                    AppData.GiftBanners = new List<Banner>();
                                    foreach (var item in jArrayBanners)
                                    {
                                        AppData.GiftBanners.Add(new Banner { ActionUrl = item["ActionUrl"]?.ToString(), ImageUrl = item["ImageUrl"]?.ToString() });
                                    }
                                }
                            }
                            if (info["MenuIcon"] != null)
                            {
                                AppData.MenuIcons = new List<MenuIcon>();
                                if (info["MenuIcon"] is JArray jArrayMenuIcon)
                                {
                                    foreach (var item in jArrayMenuIcon)
                                    {
                                        var menuIcon = new MenuIcon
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
                                        AppData.MenuIcons.Add(menuIcon);
                                    }
                                }
                            }
                            // Only an explicit CountryLogin of 0 blocks the login, and forget_pw
                            // must be present.
                            var countryLogin = (int?)info["CountryLogin"];
                            var needModifyPwd = (int)info["forget_pw"];
                            if (countryLogin == 0)
                            {
                                await DisplayAlertAsync("2", "System Lock");
                                return;
                            }
                            if (AppData.MemberType == 0)
                            {
                                await NavigationService.NavigateAsync("ReConsentPage");
                                return;
                            }

                            // When checked, the typed ARC is stored as the account for the next
                            // visit, which then offers fast login if a LoginToken exists too. When
                            // unchecked, it is cleared.
                            if (Checked)
                            {
                                AppData.LoginAccount = ARC;
                            }
                            else
                            {
                                AppData.LoginAccount = "";
                            }
                            Password = "";
                            // Same parse as in the fast path: a null or unparsable value leaves
                            // ARCExprie null and suppresses the expiry alert.
                            DateTime aDate = DateTime.Now;
                            bool success = DateTime.TryParse(AppData.ARC_Exprie,
                                                      System.Globalization.CultureInfo.InvariantCulture,
                                                      System.Globalization.DateTimeStyles.None,
                                                      out aDate);
                            AppData.ARCExprie = success ? aDate : (DateTime?)null;
                            AppData.LoginStatus = 1;
                            // Banks must be a JSON array. A missing key makes banks null and the
                            // foreach throws; another JSON type makes the cast throw.
                            JArray banks = (JArray)info["Banks"];
                            AppData.Banks = new List<string>();
                            foreach (var item in banks)
                            {
                                AppData.Banks.Add(item.ToString());
                            }
                            // forget_pw 1 goes to PasswordPage before any update prompt, expiry
                            // alert or message.
                            if (needModifyPwd == 1)
                            {
                                await NavigationService.NavigateAsync("PasswordPage");
                            }
                            else
                            {
                                // Unlike the fast path, the UpdateStatus 1 prompt here runs
                                // without the expiry alert.
                                if (AppData.UpdateStatus == 1)
                                {
                                    string alertTitle = Language.GetString("119");
                                    string alertContent = Language.GetString("116");
                                    string alertConfirm = Language.GetString("117");
                                    string alertCancel = Language.GetString("118");
                                    if (await DialogService.DisplayAlertAsync(alertTitle, alertContent, alertConfirm, alertCancel))
                                    {
                                        AppData.Currency = "IDR";
                                        await NavigationService.NavigateAsync("IDRUserPage");
                                    }
                                    else await NavigationService.NavigateAsync(AppData.MainURL);
                                }
                                else
                                {
                                    // The expiry alert appears only on this branch: an ARCExprie
                                    // less than 30 days ahead, or already past, shows it before
                                    // the messages are read.
                                    if (AppData.ARCExprie != null && AppData.ARCExprie < DateTime.Now.AddDays(30))
                                        await DisplayAlertAsync("1", "170");

                                    // Message parsing, queuing and routing work the same as in
                                    // FingLoginAsync.
                                    List<DisplayMessage> showMsg = new List<DisplayMessage>();
                                    if (info["Messages"] != null)
                                    {
                                        if (info["Messages"] is JArray jArrayMessages)
                                        {
                                            foreach (var item in jArrayMessages)
                                            {
                                                if (item["Type"] == null || item["Type"]?.ToString() == "1")
                                                {
                                                    string title = item["Title"]?.ToString();
                                                    string content = item["Content"]?.ToString();
                                                    await DisplayAlertAsync(title, content);
                                                }
                                                else if (item["Type"]?.ToString() == "2")
                                                {
                                                    var msg = new DisplayMessage
                                                    {
                                                        Content = item["Content"]?.ToString(),
                                                        Title = item["Title"]?.ToString(),
                                                        Url = item["Url"]?.ToString()
                                                    };
                                                    int Id = 0;
                                                    int Type = 0;
                                                    if (int.TryParse(item["Id"]?.ToString(), out Id))
                                                    {
                                                        msg.Id = Id;
                                                        if (int.TryParse(item["Type"]?.ToString(), out Type))
                                                            msg.Type = Type;
                                                        showMsg.Add(msg);
                                                    }
                                                }
                                                else if (item["Type"]?.ToString() == "3")
                                                {
                                                    var msg = new DisplayMessage
                                                    {
                                                        Content = item["Content"]?.ToString(),
                                                        Title = item["Title"]?.ToString(),
                                                        Url = item["Url"]?.ToString(),
                                                        Route = item["Route"]?.ToString()
                                                    };
                                                    int Id = 0;
                                                    int Type = 0;
                                                    if (int.TryParse(item["Id"]?.ToString(), out Id))
                                                    {
                                                        msg.Id = Id;
                                                        if (int.TryParse(item["Type"]?.ToString(), out Type))
                                                            msg.Type = Type;
                                                        showMsg.Add(msg);
                                                    }
                                                }
                                                else if (item["Type"]?.ToString() == "4")
                                                {
                                                    var msg = new DisplayMessage
                                                    {
                                                        Content = item["Content"]?.ToString(),
                                                        Title = item["Title"]?.ToString(),
                                                        Url = item["Url"]?.ToString(),
                                                        Route = item["Route"]?.ToString()
                                                    };
                                                    int Id = 0;
                                                    int Type = 0;
                                                    if (int.TryParse(item["Id"]?.ToString(), out Id))
                                                    {
                                                        msg.Id = Id;
                                                        if (int.TryParse(item["Type"]?.ToString(), out Type))
                                                            msg.Type = Type;
                                                        showMsg.Add(msg);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    AppData.Currency = "IDR";

                                    if (showMsg.Count > 0)
                                    {
                                        foreach (var item in showMsg)
                                        {
                                            AppData.DisplayMessage = item;
                                            if (item.Type == 2)
                                                await NavigationService.NavigateAsync("/MessageUrlWebPage");
                                            else if (item.Type == 3)
                                                await NavigationService.NavigateAsync("/MessageUrlPage");
                                            else if (item.Type == 4)
                                            {
                                                await DisplayAlertAsync(item.Title, item.Content);
                                                string route = "/" + item.Route;
                                                await NavigationService.NavigateAsync(route);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (AppData.NeedUpdateContract == 1)
                                            await NavigationService.NavigateAsync("/ConsentPage");
                                        else
                                        {
                                            // The pending route is used once; otherwise the main
                                            // page is chosen by platform and iOS major version, as
                                            // in the fast path.
                                            if (string.IsNullOrEmpty(AppData.Route))
                                            {
                                                if (Device.RuntimePlatform == "iOS")
                                                {
                                                    if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                                                    {
                                                        await NavigationService.NavigateAsync("IDRMainPage");
                                                    }
                                                    else
                                                    {
                                                        await NavigationService.NavigateAsync("/IDRMainPage");
                                                    }
                                                }
                                                else
                                                {
                                                    await NavigationService.NavigateAsync(AppData.MainURL);
                                                }
                                            }
                                            else
                                            {
                                                var route = AppData.Route;
                                                AppData.Route = string.Empty;
                                                await NavigationService.NavigateAsync(route ?? "");
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        else if (result.code == "9012")
                        {
                            // Store update handling is identical to the fast path, including the
                            // reply's data replacing the Android link.
                            if (Device.RuntimePlatform == "Android")
                            {
                                string url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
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
                            else if (Device.RuntimePlatform == "iOS")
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
                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }
                        }
                        else if (result.code == "9011")
                        {
                            AppData.LoginToken = result.data?.ToString();
                            await NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else
                        {
                            // Each "9001" reply raises LoginErrorCount and refreshes
                            // LastLoginErrorTime. From the third one on, the next attempt within
                            // 180 seconds is refused at the top of this method.
                            if (result.code == "9001")
                            {
                                AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                                AppData.LastLoginErrorTime = DateTime.Now;
                            }
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        // A null reply gets a generic alert; the error counters stay unchanged.
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions show their message; the partial AppData writes made before the throw
                // remain.
                await DisplayAlertAsync("2", e.Message);
            }
        }

        /// <summary>
        /// Relative navigation to ConsentPage, the same page the login flow opens with an absolute
        /// path when NeedUpdateContract is 1.
        /// </summary>
        private async void Register()
        {
            await NavigationService.NavigateAsync("ConsentPage");
        }

        /// <summary>
        /// Pushes ForgetPasswordPage on top of this page, so going back returns here.
        /// </summary>
        private async void Forget()
        {
            await NavigationService.NavigateAsync("ForgetPasswordPage");
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Runs the base handler first, then a banner refresh whose errors the inner catch
        /// swallows, so the account prefill below still runs. The outer catch hides any failure of
        /// the prefill or biometric queries.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                try
                {
                    Data3Service service = new Data3Service();
                    var result = await service.LoadDefaultBanner(AppData.Language);
                    if (result != null && result.code == "0000")
                    {
                        // The reply must hold an object with imageUrl. The image is downloaded and
                        // its local path stored only when the URL differs from the cached one, so
                        // later visits with the same URL skip the download.
                        var jobject = result.data as JObject;
                        if (jobject["imageUrl"] != null)
                        {
                            if (AppData.DefaultBannerUrl != jobject["imageUrl"]?.ToString())
                            {
                                AppData.DefaultBannerUrl = jobject["imageUrl"]?.ToString();
                                ImageService imageService = new ImageService();
                                AppData.DefaultBannerLocationPath = await imageService.SaveImageByUrl(AppData.DefaultBannerUrl);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // ARC is overwritten with the stored account on every arrival, even when that
                // account is null or empty.
                ARC = AppData.LoginAccount;
                // Fast login is offered only when both a stored account and a LoginToken exist,
                // and Checked mirrors that condition.
                if (!string.IsNullOrEmpty(AppData.LoginAccount) && !string.IsNullOrEmpty(AppData.LoginToken))
                {
                    Checked = true;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // On iOS the option appears when biometrics are available, or when the
                        // device reports Face or Fingerprint as its type while IsAvailableAsync
                        // returns false. FingLoginAsync handles that second case with a settings
                        // alert.
                        AuthenticationType aType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                        bool isSuccess = await CrossFingerprint.Current.IsAvailableAsync(false);
                        if (isSuccess || aType == AuthenticationType.Face || aType == AuthenticationType.Fingerprint)
                            CanFastLogin = true;
                    }
                    else if (Device.RuntimePlatform == "Android")
                    {
                        // Android always offers the option; the keyguard check happens later, in
                        // FingLoginAsync.
                        CanFastLogin = true;
                    }
                }
                else
                {
                    // Without stored credentials both flags turn false. On other platforms, stored
                    // credentials leave CanFastLogin at its previous value.
                    Checked = false;
                    CanFastLogin = false;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Pops this page off the navigation stack.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
