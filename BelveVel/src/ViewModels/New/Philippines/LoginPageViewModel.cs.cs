/*
 * Backs a login page: it holds the account, password and visibility state bound to the page, calls
 * Data3Service for either a password login or a stored-token fast login, and copies the returned
 * member profile into the static AppData store. Login and FingLoginAsync handle the response the
 * same way. Code 0000 fills AppData, reloads banners, gift banners and menu icons, and picks the
 * next page from server flags, pending messages and AppData.Route. Codes 9012, 9011 and 9001 lead
 * to an update prompt, an SMS page or a failure count. FingLoginAsync first requires device
 * authentication on iOS and Android, then reuses the account and token a password login left in
 * AppData. OnNavigatedTo refreshes the cached default banner and decides from those same saved
 * values whether fast login is offered.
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
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    /// <summary>
    /// View model whose commands are created once in the constructor. Most of its state lives in
    /// the static AppData store rather than in the instance, so a login here changes what every
    /// later page reads.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Account identifier typed by the user. Login sends it to the server, and when Checked is
        /// true it is copied into AppData.LoginAccount. OnNavigatedTo reloads it from that saved
        /// value each time the page is shown.
        /// </summary>
        private string arc;
        public string ARC
        {
            get => arc;
            set => SetProperty(ref arc, value);
        }

        private string password;

        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        /// <summary>
        /// Glyph string shown on the password visibility toggle. Show swaps it between this initial
        /// value and one other value, in step with ShowPassword, so the two must be changed
        /// together.
        /// </summary>
        private string passwordType = "\uE965";

        public string PasswordType
        {
            get => passwordType;
            set => SetProperty(ref passwordType, value);
        }

        /// <summary>
        /// Starts true together with the initial PasswordType glyph. Show flips it on each call, so
        /// after one tap it is false and the glyph is the alternate one.
        /// </summary>
        private bool showPassword = true;

        public bool ShowPassword
        {
            get => showPassword;
            set => SetProperty(ref showPassword, value);
        }

        /// <summary>
        /// Remember-account flag. Login stores ARC into AppData.LoginAccount only while this is
        /// true and clears the saved account otherwise. OnNavigatedTo overwrites the default of
        /// true: it sets true only when both a saved account and a saved login token exist.
        /// </summary>
        private bool checked1 = true;

        public bool Checked
        {
            get => checked1;
            set => SetProperty(ref checked1, value);
        }

        /// <summary>
        /// Mirrors AppData.CanUseOldVersion as read once in the constructor. It is not updated if
        /// AppData changes after this view model is built.
        /// </summary>
        private bool canUseOldVersion;

        public bool CanUseOldVersion
        {
            get => canUseOldVersion;
            set => SetProperty(ref canUseOldVersion, value);
        }

        /// <summary>
        /// Whether the fast-login option is offered. It is set only in OnNavigatedTo. It becomes
        /// false only when no saved account or token exists; on iOS without any usable biometric it
        /// keeps its previous value.
        /// </summary>
        private bool canFastLogin;

        public bool CanFastLogin
        {
            get => canFastLogin;
            set => SetProperty(ref canFastLogin, value);
        }

        /// <summary>
        /// When true, Login records AppData.ModelVersion as 1; otherwise it records 2. The choice
        /// is written before any validation, so even a rejected attempt changes ModelVersion.
        /// </summary>
        private bool oldCheck;
        public bool OldCheck
        {
            get => oldCheck;
            set => SetProperty(ref oldCheck, value);
        }

        /// <summary>
        /// Localized label text, resolved through Language.GetString once when the view model is
        /// created. A later language change does not refresh these labels unless their setters are
        /// called. The same applies to the four label fields below.
        /// </summary>
        public string txtForget = Language.GetString("271");

        public string TxtForget
        {
            get => txtForget;
            set => SetProperty(ref txtForget, value);
        }

        public string txtLogin = Language.GetString("272");

        public string TxtLogin
        {
            get => txtLogin;
            set => SetProperty(ref txtLogin, value);
        }

        public string txtFastLogin = Language.GetString("273");

        public string TxtFastLogin
        {
            get => txtFastLogin;
            set => SetProperty(ref txtFastLogin, value);
        }

        public string txtRegister = Language.GetString("281");

        public string TxtRegister
        {
            get => txtRegister;
            set => SetProperty(ref txtRegister, value);
        }

        public string txtChangePhone = Language.GetString("275");

        public string TxtChangePhone
        {
            get => txtChangePhone;
            set => SetProperty(ref txtChangePhone, value);
        }

        /// <summary>
        /// Bound commands, each wrapping one private method in the constructor. None of them has a
        /// can-execute condition, so repeated taps can start overlapping async runs of the same
        /// handler.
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
        /// Wires every command to its handler. It then reads AppData.CanUseOldVersion: only the
        /// exact value 1 makes CanUseOldVersion true, and 0, 2 or any other value leaves it false.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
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
            // Compared to the integer 1, so the flag is enabled by that single value alone.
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
        /// Pushes ChangePhonePage onto the current navigation stack. There is no leading slash, so
        /// Prism keeps the login page underneath and back navigation returns here.
        /// </summary>
        private async void ChangeAsync()
        {
            await NavigationService.NavigateAsync("ChangePhonePage");
        }
        /// <summary>
        /// Pushes GuestChatPage relative to this page, so the user can come back to the login page.
        /// </summary>
        private async void Customer()
        {
            await NavigationService.NavigateAsync("GuestChatPage");
        }
        /// <summary>
        /// Fast login. It first proves the device owner locally, then sends the saved
        /// AppData.LoginAccount and AppData.LoginToken instead of a password. The response is then
        /// handled the same way as in Login, except for the remembered-account step. Because it is
        /// async void, the whole service and response stage sits inside a try block so failures
        /// become alerts instead of unobserved exceptions.
        /// </summary>
        private async void FingLoginAsync()
        {

            // Platform gate. iOS uses the fingerprint plugin and Android uses the ISystemService
            // keyguard checks. Any other platform skips local authentication and goes straight to
            // the fast-login request below.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // When no biometric is currently usable, the reported authentication type decides
                // which settings page to suggest: Face opens one settings key and Fingerprint
                // opens another. Any other type shows nothing. In every case the method returns
                // without contacting the server.
                if (!await CrossFingerprint.Current.IsAvailableAsync())
                {
                    var type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                    bool faceid = type == AuthenticationType.Face;
                    bool touch = type == AuthenticationType.Fingerprint;

                    if (faceid)
                    {
                        await DisplayAlertAsync("Error", "You haven't set up your FaceID. Please go to settings to set up your FaceID Facial Recognition");
                        Xamarin.Forms.DependencyService.Get<ISystemService>().OpenAppSettings("FACEID_PASSCODE");
                    }
                    else
                    if (touch)
                    {
                        await DisplayAlertAsync("Error", "Your haven't setup your Touch ID. Please go to settings to setup your Touch ID Fingerprint Recognition");
                        Xamarin.Forms.DependencyService.Get<ISystemService>().OpenAppSettings("TOUCHID_PASSCODE");
                    }

                    return;
                }

                // Title and reason text passed to the platform prompt shown by AuthenticateAsync.
                var authRequestConfig = new AuthenticationRequestConfiguration("Authentication", "Authenticate access to your personal data");

                var fingerprintResult = await CrossFingerprint.Current.AuthenticateAsync(authRequestConfig);
                // A failed or cancelled prompt always ends fast login. Only Face devices get an
                // extra alert and a jump to app settings; fingerprint devices just return
                // silently.
                if (!fingerprintResult.Authenticated)
                {
                    var type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                    bool faceid = type == AuthenticationType.Face;
                    if (faceid)
                    {
                        await DisplayAlertAsync("Error", "Your Face ID function is not switched on. Please switch it on so that you can Fast login");
                        Xamarin.Forms.DependencyService.Get<ISystemService>().OpenAppSettings("Garbevia");
                    }

                    return;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // On Android, fast login requires a secure lock screen. When one exists,
                // ShowAuthenticationScreen must report success before continuing; a false result
                // shows an error and returns. Without a secure keyguard the user is told to enable
                // screen lock and nothing is sent.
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
                    await DisplayAlertAsync("1", "The screen lock function on your device is not turned on. Please go to “Settings”to enable screen lock.");
                    return;
                }
            }


            // One service instance serves the fast-login call and the banner and gift-banner
            // requests that follow a success.
            Data3Service data3 = new Data3Service();

            try
            {
                // The loading indicator stays up for everything inside this block, including the
                // alerts and navigation below. Disposal at the end of the using hides it on every
                // exit path: a normal finish, an early return, or an exception heading to the
                // catch.
                using (UserDialogs.Instance.Loading("Loging...."))
                {
                    // The push identifier sent with the login is AppData.PushCode when it has
                    // text, and AppData.PushToken otherwise. For example, an empty PushCode sends
                    // whatever PushToken holds.
                    string ToKen = String.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;
                    // The credentials come entirely from AppData, not from the page fields, so
                    // this only works after an earlier login stored LoginAccount and LoginToken.
                    // OnNavigatedTo applies the same requirement when deciding whether to offer
                    // fast login.
                    Result result = await data3.FastLoginAsync(AppData.LoginAccount, AppData.LoginToken, AppData.DeviceID, ToKen, AppData.Language, AppData.AppType);
                    if (result != null)
                    {
                        // Success code. Everything from here reads result.data as a JObject. If
                        // data is not an object, info is null and the first indexer throws, which
                        // ends in the catch alert.
                        if (result.code == "0000")
                        {
                            // Tags the analytics user with the ARC property, which OnNavigatedTo
                            // filled from AppData.LoginAccount.
                            AppCenter.SetUserId(ARC);
                            Console.WriteLine("result=0000");
                            var info = result.data as JObject;

                            // The server hands back a replacement token on every successful fast
                            // login. It is stored before the photo check so that the new token
                            // survives even when the user is sent to UploadPhotoPage.
                            AppData.LoginToken = info["LoginToken"]?.ToString();

                            // Only when the key exists and equals 1 is the user redirected. The
                            // absolute path resets the navigation stack, and the return skips
                            // every profile field below, so AppData keeps the previous member
                            // values.
                            if (info.ContainsKey("UploadPhotoStatus"))
                            {
                                //need update ?
                                if ((int)info["UploadPhotoStatus"] == 1)
                                {
                                    await NavigationService.NavigateAsync("/UploadPhotoPage");
                                    return;
                                }
                            }

                            // Profile copy into AppData. Fields read with ?.ToString() tolerate a
                            // missing key as null. The plain int and double casts on JToken throw
                            // when a key is absent or null. For example, a response without Point
                            // aborts here, and the catch shows the exception message after some
                            // fields are already written.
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
                            // Rate is read as a double, so a JSON integer such as 3 becomes 3.0. A
                            // missing key throws like the int casts above.
                            AppData.Rate = (double)info["Rate"];
                            // These store links are read without the null-conditional, so a
                            // missing key throws NullReferenceException rather than storing null.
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

                            // A nullable cast, so a missing or JSON null CanIRemitFee stores null
                            // instead of throwing.
                            AppData.CanIRemitFee = (int?)info["CanIRemitFee"];
                            AppData.NeedUpdateContract = (int)info["NeedUpdateContract"];
                            AppData.IsAdmin = (int)info["IsAdmin"];
                            AppData.AppShareLink = info["AppShareLink"]?.ToString();

                            // Marked as logged in before the language and country-lock checks
                            // below. A response that later fails those checks still leaves
                            // HasLogin at 1 and the profile fields filled.
                            AppData.HasLogin = 1;

                            // A nullable read means an absent CountryLogin gives null, which is
                            // not equal to 0, so the lock branch below is skipped. forget_pw uses
                            // a plain int cast and must be present.
                            int? country_login = (int?)info["CountryLogin"];
                            int forget_pw = (int)info["forget_pw"];



                            // The app's selected language id must match the CountryId the server
                            // returned for the account. For example, Language 2 with CountryId 3
                            // stops here with an alert, leaving the profile already stored.
                            if (AppData.Language != AppData.CountryId)
                            {
                                await DisplayAlertAsync("2", "登入帳號語系錯誤");
                                return;
                            }

                            // Banner lists are replaced only when the call returns code 0000 and
                            // data is a JArray. A null result, another code or non-array data
                            // keeps whatever AppData.Banners held before. Entries missing
                            // ActionUrl or ImageUrl get null fields rather than being skipped.
                            var banners = await data3.GetBanners(AppData.Language);
                            if (banners != null)
                            {
                                if (banners.code == "0000")
                                {
                                    var json = banners.data as JArray;
                                    if (json != null)
                                    {
                                        AppData.Banners = new List<Banner>();
                                        foreach (var item in json)
                                        {
                                            Banner banner = new Banner
                                            {
                                                ActionUrl = item["ActionUrl"]?.ToString(),
                                                ImageUrl = item["ImageUrl"]?.ToString()
                                            };
                                            AppData.Banners.Add(banner);
                                        }
                                    }
                                }
                            }

                            // Same rule as the banners above, applied to AppData.GiftBanners: the
                            // old list survives any failed or malformed response.
                            var giftBanners = await data3.GetGiftBanners(AppData.Language);
                            if (giftBanners != null)
                            {
                                if (giftBanners.code == "0000")
                                {
                                    var json = giftBanners.data as JArray;
                                    if (json != null)
                                    {
                                        AppData.GiftBanners = new List<Banner>();
                                        foreach (var item in json)
                                        {
                                            Banner banner = new Banner
                                            {
                                                ActionUrl = item["ActionUrl"]?.ToString(),
                                                ImageUrl = item["ImageUrl"]?.ToString()
                                            };
                                            AppData.GiftBanners.Add(banner);
                                        }
                                    }
                                }
                            }

                            // Any non-null MenuIcon token resets AppData.MenuIcons to a new list.
                            // If that token is not an array, the list stays empty. When the key is
                            // missing entirely, the previous icons are kept.
                            if (info["MenuIcon"] != null)
                            {
                                AppData.MenuIcons = new List<MenuIcon>();
                                var objArr = info["MenuIcon"] as JArray;
                                if (objArr != null)
                                {
                                    foreach (var item in objArr)
                                    {
                                        // id, CountryId, Sort and Type use plain int casts and
                                        // throw when an icon lacks them. Badge and ItemCount are
                                        // nullable, and the string fields become null when absent.
                                        MenuIcon obj = new MenuIcon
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
                                        AppData.MenuIcons.Add(obj);
                                    }
                                }
                            }

                            // Only an explicit CountryLogin of 0 locks login. The user sees the
                            // lock alert and stays on this page with AppData already filled.
                            if (country_login == 0)
                            {
                                await DisplayAlertAsync("2", "System Lock");
                                return;
                            }
                            else
                            {
                                // Member type 0 is sent to ReConsentPage before the
                                // remembered-account and password steps, so LoginStatus is not set
                                // on this path.
                                if (AppData.MemberType == 0)
                                {
                                    await NavigationService.NavigateAsync("ReConsentPage");
                                    return;
                                }

                                // With Checked true, the page's ARC field is refreshed from the
                                // saved account. With it false, the saved account is erased, which
                                // also stops OnNavigatedTo from offering fast login next time.
                                if (Checked)
                                {
                                    ARC = AppData.LoginAccount;
                                }
                                else
                                {
                                    AppData.LoginAccount = "";
                                }

                                // The typed password is cleared once the session is accepted, so
                                // returning to this page does not show it.
                                Password = "";

                                DateTime date = DateTime.Now;
                                var provider = CultureInfo.InvariantCulture;

                                // The expiry text is parsed with the invariant culture, so the
                                // result does not depend on the device's regional format. A null,
                                // empty or unparseable value leaves ARCExprie null, and the 30-day
                                // warning below is then skipped.
                                if (DateTime.TryParse(AppData.ARC_Exprie, provider, DateTimeStyles.None, out date))
                                {
                                    AppData.ARCExprie = date;
                                }
                                else
                                {
                                    AppData.ARCExprie = null;
                                }

                                // Set only after the language, lock and member-type checks have
                                // passed.
                                AppData.LoginStatus = 1;

                                // A server request to change the password takes priority over the
                                // update prompt, the messages and the normal landing page.
                                if (forget_pw == 1)
                                {
                                    await NavigationService.NavigateAsync("PasswordPage");
                                }
                                else
                                {
                                    // UpdateStatus 1 shows a two-button localized dialog. Prism's
                                    // DisplayAlertAsync returns true for the accept button, which
                                    // opens PHPUserPage; the cancel button resets the stack to
                                    // PHPMainPage inside a NavigationPage. Pending messages and
                                    // Route are not consulted on this path.
                                    if (AppData.UpdateStatus == 1)
                                    {
                                        var title = Language.GetString("119");
                                        var content = Language.GetString("116");
                                        var ok = Language.GetString("117");
                                        var cancel = Language.GetString("118");

                                        var updeta = await DialogService.DisplayAlertAsync(title, content, ok, cancel);

                                        if (updeta)
                                        {
                                            await NavigationService.NavigateAsync("PHPUserPage");
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/NavigationPage/PHPMainPage");
                                        }
                                    }
                                    else
                                    {
                                        // Warns when the expiry falls before now plus 30 days,
                                        // which also covers dates already in the past. For
                                        // example, an expiry 10 days ahead triggers the alert and
                                        // one 45 days ahead does not. The alert does not stop the
                                        // flow.
                                        if (AppData.ARCExprie != null)
                                        {
                                            if (AppData.ARCExprie < DateTime.Now.AddDays(30))
                                            {
                                                await DisplayAlertAsync("2", "170");
                                            }
                                        }


                                        // Server messages are sorted into two groups. Plain ones
                                        // are shown immediately during the scan, and navigable
                                        // ones are collected and acted on after the scan.
                                        List<DisplayMessage> showMsg = new List<DisplayMessage>();
                                        if (info["Messages"] != null)
                                        {
                                            var objArr = info["Messages"] as JArray;
                                            if (objArr != null)
                                            {
                                                foreach (var item in objArr)
                                                {
                                                    // A message with no Type, or Type "1", is shown at
                                                    // once as an alert, in array order. Each alert is
                                                    // awaited, so several such messages appear one after
                                                    // another before any navigation.
                                                    if (item["Type"] == null || item["Type"]?.ToString() == "1")
                                                    {
                                                        string Title = item["Title"]?.ToString();
                                                        string Content = item["Content"]?.ToString();
                                                        await DisplayAlertAsync(Title, Content);
                                                    }
                                                    else if (item["Type"]?.ToString() == "2")
                                                    {
                                                        DisplayMessage message = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString()
                                                        };

                                                        // Types 2, 3 and 4 are kept only when Id parses as
                                                        // an integer. For example, Id "15" is kept with Id
                                                        // 15, while a missing or non-numeric Id drops the
                                                        // message silently. Type is re-parsed here, and it
                                                        // always succeeds because this branch matched a
                                                        // numeric string.
                                                        int id = 0;
                                                        int type = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out id))
                                                        {
                                                            message.Id = id;
                                                            if (int.TryParse(item["Type"]?.ToString(), out type))
                                                            {
                                                                message.Type = type;
                                                            }
                                                            showMsg.Add(message);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "3")
                                                    {
                                                        // Type 3 differs from type 2 only by also carrying
                                                        // Route. A Type such as "5" matches no branch and is
                                                        // ignored.
                                                        DisplayMessage message = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString()
                                                        };

                                                        int id = 0;
                                                        int type = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out id))
                                                        {
                                                            message.Id = id;
                                                            if (int.TryParse(item["Type"]?.ToString(), out type))
                                                            {
                                                                message.Type = type;
                                                            }
                                                            showMsg.Add(message);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "4")
                                                    {
                                                        DisplayMessage message = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString()
                                                        };

                                                        int id = 0;
                                                        int type = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out id))
                                                        {
                                                            message.Id = id;
                                                            if (int.TryParse(item["Type"]?.ToString(), out type))
                                                            {
                                                                message.Type = type;
                                                            }
                                                            showMsg.Add(message);
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                        // The collected messages are walked in order and each one
                                        // is published through AppData.DisplayMessage before its
                                        // navigation. Because every navigation is absolute, each
                                        // later message replaces the stack again, and
                                        // AppData.DisplayMessage ends up holding the last one.
                                        if (showMsg.Count > 0)
                                        {
                                            foreach (var item in showMsg)
                                            {
                                                AppData.DisplayMessage = item;
                                                if (item.Type == 2)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlWebPage");
                                                }
                                                else if (item.Type == 3)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlPage");
                                                }
                                                else if (item.Type == 4)
                                                {
                                                    await DisplayAlertAsync(item.Title, item.Content);
                                                    // Type 4 prefixes its Route with a slash to make an
                                                    // absolute navigation. A null or empty Route yields
                                                    // just "/".
                                                    string url = $"/{item.Route}";
                                                    await NavigationService.NavigateAsync(url);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Reached only when no navigable message was
                                            // collected. A pending contract update is served
                                            // first, and AppData.Route is left untouched for a
                                            // later login.
                                            if (AppData.NeedUpdateContract == 1)
                                            {
                                                await NavigationService.NavigateAsync("/ConsentPage");
                                            }
                                            else
                                            {
                                                // With no stored deep-link route, the landing page
                                                // depends on the platform. Otherwise the stored
                                                // route is used once.
                                                if (String.IsNullOrEmpty(AppData.Route))
                                                {
                                                    if (Device.RuntimePlatform == "iOS")
                                                    {
                                                        // iOS major version 12 pushes PHPMainPage onto the
                                                        // current stack, while other iOS versions reset the
                                                        // stack to it.
                                                        if (DeviceInfo.Version.Major == 12)
                                                        {
                                                            await NavigationService.NavigateAsync("PHPMainPage");
                                                        }
                                                        else
                                                        {
                                                            await NavigationService.NavigateAsync("/PHPMainPage");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Non-iOS platforms land on whatever path
                                                        // AppData.MainURL3 holds.
                                                        await NavigationService.NavigateAsync(AppData.MainURL3);
                                                    }
                                                }
                                                else
                                                {
                                                    // The route is cleared before navigating, so it is
                                                    // consumed once even if navigation fails or the user
                                                    // returns to this page.
                                                    string url = AppData.Route;
                                                    AppData.Route = string.Empty;
                                                    await NavigationService.NavigateAsync(url ?? "");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (result.code == "9012")
                        {
                            // Update-required code. On Android, the built-in store link is
                            // replaced by result.data whenever the server sends one. The alert
                            // text follows the app language: IDR and VND have their own strings
                            // and every other language gets the generic one. The link opens after
                            // the alert is dismissed.
                            if (Device.RuntimePlatform == "Android")
                            {
                                string url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
                                if (result.data != null)
                                {
                                    url = result.data.ToString();
                                }

                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    //印尼
                                    await DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    //越南
                                    await DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    //菲律宾や台湾や他
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                // Hands the link to the system browser or store app. The user
                                // stays on the login page.
                                await Launcher.OpenAsync(url);
                            }
                            else if (Device.RuntimePlatform == "iOS")
                            {
                                // On iOS the store link is fixed and result.data is ignored.
                                // Platforms other than Android and iOS get no prompt for this
                                // code.
                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    //印尼
                                    await DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    //越南
                                    await DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    //菲律宾や台湾や他
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }

                        }
                        else if (result.code == "9011")
                        {
                            // Code 9011 carries a token in data that must be saved before moving
                            // to the SMS verification page, which resets the stack. A null data
                            // stores a null token.
                            AppData.LoginToken = result.data?.ToString();
                            await NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else if (result.code == "9001")
                        {
                            //密碼錯誤計數增加
                            AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                            // Counts a failed login and stamps its time for the lockout check in
                            // Login. The count starts at 1 from null. For example, after two
                            // failures it is 2, and a third makes it 3, which is enough to lock
                            // Login for 180 seconds. Fast login itself never checks the lockout.
                            AppData.LastLoginErrorTime = DateTime.Now;
                            await DisplayAlertAsync("2", result.message);
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        // A null result from the service is reported as a generic system error.
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown above, including failed JToken casts and navigation
                // errors, and shows the exception message. Because the handler is async void,
                // nothing escapes to the caller.
                await DisplayAlertAsync("2", ex.Message);
            }
        }

        /// <summary>
        /// Toggles password visibility. ShowPassword and PasswordType always change together, so
        /// the bound entry and the toggle glyph stay in step.
        /// </summary>
        private void Show()
        {
            if (ShowPassword)
            {
                ShowPassword = false;
                PasswordType = "\uE964";
            }
            else
            {
                ShowPassword = true;
                PasswordType = "\uE965";
            }
        }

        /// <summary>
        /// Password login. It records the model version, validates input, enforces the failure
        /// lockout, calls LoginAsync with ARC and Password, then handles the response the same way
        /// as fast login. Unlike fast login, a success here writes the typed ARC into
        /// AppData.LoginAccount when Checked is true.
        /// </summary>
        private async void Login()
        {
            if(OldCheck)
            {
                AppData.ModelVersion = 1;
            }
            else
            {
                AppData.ModelVersion = 2;
            }

            // Both fields must contain text. A null or empty value shows the localized prompt and
            // returns before any lockout check or network call.
            if (String.IsNullOrEmpty(ARC) || String.IsNullOrEmpty(Password))
            {
                var title = Language.GetString("1");
                var content = Language.GetString("6");

                await DialogService.DisplayAlertAsync(title, content, "Ok");
                return;
            }

            // The lockout applies only when a failure count and a failure time were both recorded
            // by the 9001 branch. In this class, a successful login does not reset them.
            if (AppData.LastLoginErrorTime != null && AppData.LoginErrorCount != null)
            {
                if (AppData.LoginErrorCount >= 3)
                {
                    // The elapsed time is truncated to whole seconds. For example, with 3 failures
                    // and the last one 120 seconds ago, the attempt is refused. At 179.9 seconds
                    // it counts as 179 and is still refused. At 185 seconds both counters are
                    // cleared and this attempt goes through.
                    if((int)(new TimeSpan(DateTime.Now.Ticks - AppData.LastLoginErrorTime.Value.Ticks)).TotalSeconds < 180)
                    {
                        //錯誤登入次數超過3次，
                        //有效時間為 3分鐘內，如果在送出，就提示相關訊息，
                        //如果超過時間，就當作 沒有做過登入錯誤行為
                        var title = Language.GetString("1");
                        var content = Language.GetString("7");

                        await DialogService.DisplayAlertAsync(title, content, "Ok");
                        return;
                    }
                    else
                    {
                        // Clearing both values means the next failure starts counting from 1
                        // again.
                        AppData.LastLoginErrorTime = null;
                        AppData.LoginErrorCount = null;
                    }
                }
            }

            // The same service instance is reused for the banner and gift-banner calls after a
            // successful login.
            Data3Service data3 = new Data3Service();

            try
            {
                using (UserDialogs.Instance.Loading("Loging...."))
                {
                    string ToKen = String.IsNullOrEmpty(AppData.PushCode) ? AppData.PushToken : AppData.PushCode;

                    // Sends the typed account and password together with the device id, the chosen
                    // push identifier, the app language and the app type. Every response code is
                    // handled inside the loading block below.
                    Result result = await data3.LoginAsync(ARC, Password, AppData.DeviceID, ToKen, AppData.Language, AppData.AppType);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            AppCenter.SetUserId(ARC);
                            Console.WriteLine("result=0000");
                            var info = result.data as JObject;

                            // Replaces any earlier token. This is the token fast login later
                            // sends, so a remembered account becomes fast-login capable only after
                            // this point.
                            AppData.LoginToken = info["LoginToken"]?.ToString();

                            if (info.ContainsKey("UploadPhotoStatus"))
                            {
                                //need update ?
                                if ((int)info["UploadPhotoStatus"] == 1)
                                {
                                    await NavigationService.NavigateAsync("/UploadPhotoPage");
                                    return;
                                }
                            }

                            // Same field copy as in fast login. A required numeric or URL key that
                            // is absent throws, and the catch shows its message with part of
                            // AppData already updated.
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
                            // NeedUpdateContract is read here with a plain int cast and later
                            // decides whether the user lands on ConsentPage.
                            AppData.NeedUpdateContract = (int)info["NeedUpdateContract"];
                            AppData.IsAdmin = (int)info["IsAdmin"];
                            AppData.AppShareLink = info["AppShareLink"]?.ToString();

                            AppData.HasLogin = 1;
                            // CanIRemitFee is nullable and is set after HasLogin here, but before
                            // any check can return, so the order has no visible effect.
                            AppData.CanIRemitFee = (int?)info["CanIRemitFee"];

                            int? country_login = (int?)info["CountryLogin"];
                            int forget_pw = (int)info["forget_pw"];



                            // A language mismatch stops the flow after HasLogin and the profile
                            // have been written. The user remains on this page.
                            if (AppData.Language != AppData.CountryId)
                            {
                                await DisplayAlertAsync("2", "登入帳號語系錯誤");
                                return;
                            }

                            // Banners are fetched only after the language check passes. A failure
                            // here is not fatal: the old lists remain and login continues.
                            var banners = await data3.GetBanners(AppData.Language);
                            if (banners != null)
                            {
                                if (banners.code == "0000")
                                {
                                    var json = banners.data as JArray;
                                    if (json != null)
                                    {
                                        AppData.Banners = new List<Banner>();
                                        foreach (var item in json)
                                        {
                                            Banner banner = new Banner
                                            {
                                                ActionUrl = item["ActionUrl"]?.ToString(),
                                                ImageUrl = item["ImageUrl"]?.ToString()
                                            };
                                            AppData.Banners.Add(banner);
                                        }
                                    }
                                }
                            }

                            var giftBanners = await data3.GetGiftBanners(AppData.Language);
                            if (giftBanners != null)
                            {
                                if (giftBanners.code == "0000")
                                {
                                    var json = giftBanners.data as JArray;
                                    if (json != null)
                                    {
                                        AppData.GiftBanners = new List<Banner>();
                                        foreach (var item in json)
                                        {
                                            Banner banner = new Banner
                                            {
                                                ActionUrl = item["ActionUrl"]?.ToString(),
                                                ImageUrl = item["ImageUrl"]?.ToString()
                                            };
                                            AppData.GiftBanners.Add(banner);
                                        }
                                    }
                                }
                            }

                            // Menu icons follow the same replace-if-present rule as in fast login.
                            if (info["MenuIcon"] != null)
                            {
                                AppData.MenuIcons = new List<MenuIcon>();
                                var objArr = info["MenuIcon"] as JArray;
                                if (objArr != null)
                                {
                                    foreach (var item in objArr)
                                    {
                                        MenuIcon obj = new MenuIcon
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
                                        AppData.MenuIcons.Add(obj);
                                    }
                                }
                            }

                            // An explicit CountryLogin of 0 stops the flow with the lock alert. A
                            // missing value lets login continue.
                            if (country_login == 0)
                            {
                                await DisplayAlertAsync("2", "System Lock");
                                return;
                            }
                            else
                            {
                                // Member type 0 must pass re-consent first. The saved account is
                                // not updated on this path.
                                if (AppData.MemberType == 0)
                                {
                                    await NavigationService.NavigateAsync("ReConsentPage");
                                    return;
                                }

                                // This is the step that makes fast login possible. A checked box
                                // saves the typed ARC as AppData.LoginAccount, and an unchecked
                                // box clears it, which hides fast login on the next visit.
                                if (Checked)
                                {
                                    AppData.LoginAccount = ARC;
                                }
                                else
                                {
                                    AppData.LoginAccount = "";
                                }

                                // Clears the bound password only after every blocking check has
                                // passed. Early returns keep it in the field.
                                Password = "";

                                DateTime date = DateTime.Now;
                                var provider = CultureInfo.InvariantCulture;

                                // The same invariant-culture parse as in fast login. A failed
                                // parse nulls ARCExprie rather than keeping an older value.
                                if (DateTime.TryParse(AppData.ARC_Exprie, provider, DateTimeStyles.None, out date))
                                {
                                    AppData.ARCExprie = date;
                                }
                                else
                                {
                                    AppData.ARCExprie = null;
                                }

                                // LoginStatus is set to 1 here, after HasLogin, once every
                                // blocking check has passed.
                                AppData.LoginStatus = 1;

                                // forget_pw 1 overrides every other landing decision. PasswordPage
                                // is pushed relative to this page.
                                if (forget_pw == 1)
                                {
                                    await NavigationService.NavigateAsync("PasswordPage");
                                }
                                else 
                                {
                                    // The update dialog's return value picks the destination, and
                                    // messages and routes are skipped on both answers.
                                    if(AppData.UpdateStatus == 1)
                                    {
                                        var title = Language.GetString("119");
                                        var content = Language.GetString("116");
                                        var ok = Language.GetString("117");
                                        var cancel = Language.GetString("118");

                                        var updeta = await DialogService.DisplayAlertAsync(title, content, ok, cancel);

                                        if (updeta)
                                        {
                                            await NavigationService.NavigateAsync("PHPUserPage");
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/NavigationPage/PHPMainPage");
                                        }
                                    }
                                    else
                                    {
                                        // This warning alert uses "170" directly as its text
                                        // rather than a Language.GetString lookup, and it is
                                        // awaited before the messages are processed.
                                        if (AppData.ARCExprie != null)
                                        {
                                            if (AppData.ARCExprie < DateTime.Now.AddDays(30))
                                            {
                                                await DisplayAlertAsync("2", "170");
                                            }
                                        }


                                        // An absent Messages key, or one that is not an array,
                                        // leaves the list empty and leads straight to the contract
                                        // and route logic.
                                        List<DisplayMessage> showMsg = new List<DisplayMessage>();
                                        if (info["Messages"] != null)
                                        {
                                            var objArr = info["Messages"] as JArray;
                                            if (objArr != null)
                                            {
                                                foreach (var item in objArr)
                                                {
                                                    // A missing Type is treated like Type "1" and shown
                                                    // as a plain alert instead of being ignored.
                                                    if (item["Type"] == null || item["Type"]?.ToString() == "1")
                                                    {
                                                        string Title = item["Title"]?.ToString();
                                                        string Content = item["Content"]?.ToString();
                                                        await DisplayAlertAsync(Title, Content);
                                                    }
                                                    else if (item["Type"]?.ToString() == "2")
                                                    {
                                                        DisplayMessage message = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString()
                                                        };

                                                        int id = 0;
                                                        int type = 0;
                                                        // A message without a numeric Id is dropped even
                                                        // though its Type matched, so it is neither shown
                                                        // nor navigated to.
                                                        if (int.TryParse(item["Id"]?.ToString(), out id))
                                                        {
                                                            message.Id = id;
                                                            if (int.TryParse(item["Type"]?.ToString(), out type))
                                                            {
                                                                message.Type = type;
                                                            }
                                                            showMsg.Add(message);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "3")
                                                    {
                                                        DisplayMessage message = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString()
                                                        };

                                                        int id = 0;
                                                        int type = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out id))
                                                        {
                                                            message.Id = id;
                                                            if (int.TryParse(item["Type"]?.ToString(), out type))
                                                            {
                                                                message.Type = type;
                                                            }
                                                            showMsg.Add(message);
                                                        }
                                                    }
                                                    else if (item["Type"]?.ToString() == "4")
                                                    {
                                                        // Type 4 needs Route for its later navigation. Url
                                                        // is stored but not used by this class.
                                                        DisplayMessage message = new DisplayMessage
                                                        {
                                                            Content = item["Content"]?.ToString(),
                                                            Title = item["Title"]?.ToString(),
                                                            Url = item["Url"]?.ToString(),
                                                            Route = item["Route"]?.ToString()
                                                        };

                                                        int id = 0;
                                                        int type = 0;
                                                        if (int.TryParse(item["Id"]?.ToString(), out id))
                                                        {
                                                            message.Id = id;
                                                            if (int.TryParse(item["Type"]?.ToString(), out type))
                                                            {
                                                                message.Type = type;
                                                            }
                                                            showMsg.Add(message);
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                        // Any collected message wins over the contract page and
                                        // the stored route, both of which are handled only in the
                                        // else branch.
                                        if (showMsg.Count > 0)
                                        {
                                            foreach (var item in showMsg)
                                            {
                                                // The target page reads its content from this shared
                                                // AppData slot, so the value must be set before each
                                                // navigation.
                                                AppData.DisplayMessage = item;
                                                if (item.Type == 2)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlWebPage");
                                                }
                                                else if (item.Type == 3)
                                                {
                                                    await NavigationService.NavigateAsync("/MessageUrlPage");
                                                }
                                                else if (item.Type == 4)
                                                {
                                                    await DisplayAlertAsync(item.Title, item.Content);
                                                    // Builds an absolute path from the message route.
                                                    // For example, Route "NoticePage" becomes
                                                    // "/NoticePage" and resets the stack.
                                                    string url = $"/{item.Route}";
                                                    await NavigationService.NavigateAsync(url);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Contract renewal runs only when no navigable message
                                            // was returned.
                                            if (AppData.NeedUpdateContract == 1)
                                            {
                                                await NavigationService.NavigateAsync("/ConsentPage");
                                            }
                                            else
                                            {
                                                // A route left in AppData by earlier code takes
                                                // precedence over the default main page.
                                                if (String.IsNullOrEmpty(AppData.Route))
                                                {
                                                    if (Device.RuntimePlatform == "iOS")
                                                    {
                                                        // Only major version 12 uses relative navigation to
                                                        // PHPMainPage; every other iOS version uses the
                                                        // absolute form.
                                                        if (DeviceInfo.Version.Major == 12)
                                                        {
                                                            await NavigationService.NavigateAsync("PHPMainPage");
                                                        }
                                                        else
                                                        {
                                                            await NavigationService.NavigateAsync("/PHPMainPage");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        await NavigationService.NavigateAsync(AppData.MainURL3);
                                                    }
                                                }
                                                else
                                                {
                                                    // Read, clear, then navigate, so the stored route is
                                                    // consumed exactly once. The null fallback is only a
                                                    // guard, since the empty check already excluded
                                                    // null.
                                                    string url = AppData.Route;
                                                    AppData.Route = string.Empty;
                                                    await NavigationService.NavigateAsync(url ?? "");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (result.code == "9012")
                        {
                            // An Android update prompt uses the server-provided link when
                            // result.data is present. The language-specific alert is awaited
                            // before the link opens.
                            if (Device.RuntimePlatform == "Android")
                            {
                                string url = "https://play.google.com/store/apps/details?id=com.brirafen.garbevia";
                                // Any non-null data is converted to text and used as the link,
                                // whatever its shape.
                                if (result.data != null)
                                {
                                    url = result.data.ToString();
                                }

                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    //印尼
                                    await DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    //越南
                                    await DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    //菲律宾や台湾や他
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                await Launcher.OpenAsync(url);
                            }
                            else if (Device.RuntimePlatform == "iOS")
                            {
                                // An iOS update prompt always opens the fixed store page after the
                                // alert.
                                if (AppData.Language == (int)Models.Language.Types.IDR)
                                {
                                    //印尼
                                    await DisplayAlertAsync("1", "Perbaharui aplikasi QPAY ke versi terbaru", "perbaharui");
                                }
                                else if (AppData.Language == (int)Models.Language.Types.VND)
                                {
                                    //越南
                                    await DisplayAlertAsync("1", "Cập nhật ứng dụng Qpay lên phiên bản mới nhất", "Cập nhật");
                                }
                                else
                                {
                                    //菲律宾や台湾や他
                                    await DisplayAlertAsync("New version of this app is available", "please go to the APP store to update the lastest version", "Update");
                                }
                                await Launcher.OpenAsync("https://itunes.apple.com/us/app/garbevia/id1437128135?l=zh&ls=1&mt=8");
                            }

                        }
                        else if (result.code == "9011")
                        {
                            // Keeps the server's interim token for the SMS step, and the absolute
                            // navigation leaves no login page to go back to.
                            AppData.LoginToken = result.data?.ToString();
                            await NavigationService.NavigateAsync("/SMSPage2");
                        }
                        else if (result.code == "9001")
                        {
                            //密碼錯誤計數增加
                            AppData.LoginErrorCount = AppData.LoginErrorCount == null ? 1 : AppData.LoginErrorCount + 1;
                            // The timestamp is refreshed on every failure, so the 180-second
                            // window counts from the most recent failed attempt.
                            AppData.LastLoginErrorTime = DateTime.Now;
                            await DisplayAlertAsync("2", result.message);
                        }
                        else
                        {
                            // Any unrecognized code shows the server's message text as it stands.
                            await DisplayAlertAsync("2", result.message);
                        }
                    }
                    else
                    {
                        // Without a response object there is no code to branch on, so only a
                        // generic error is shown.
                        await DisplayAlertAsync("2", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers service failures and malformed success payloads. The loading indicator
                // has already been hidden by the using block.
                await DisplayAlertAsync("2", ex.Message);
            }
        }

        /// <summary>
        /// Pushes ConsentPage relative to this page. Login and fast login instead use the absolute
        /// form, which clears the stack.
        /// </summary>
        private async void Register()
        {
            await NavigationService.NavigateAsync("ConsentPage");
        }

        /// <summary>
        /// Pushes the password recovery page on top of the login page.
        /// </summary>
        private async void Forget()
        {
            await NavigationService.NavigateAsync("ForgetPasswordPage");
        }

        /// <summary>
        /// Runs each time the page becomes active. It refreshes the cached default banner, reloads
        /// the saved account into ARC and decides whether fast login is offered. Both stages are
        /// wrapped so that any failure is swallowed and the page still appears.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The base implementation runs first, before any awaited work starts.
            base.OnNavigatedTo(parameters);

            try
            {
                try
                {
                    // The banner request sits in its own try so that a banner failure still lets
                    // the account fields below be filled.
                    Data3Service data3 = new Data3Service();
                    var result = await data3.LoadDefaultBanner(AppData.Language);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var json = result.data as JObject;
                            // Reading json here throws if data is not a JObject. The catch below
                            // absorbs it, and the account fields further down are still set.
                            if (json["imageUrl"] != null)
                            {
                                // The image is downloaded only when the server's URL differs from
                                // the stored one. An unchanged URL keeps the existing local file
                                // path and avoids a repeat download.
                                if (AppData.DefaultBannerUrl != json["imageUrl"]?.ToString())
                                {
                                    AppData.DefaultBannerUrl = json["imageUrl"]?.ToString();
                                    var imageService = new ImageService();
                                    // Stores the local path returned by
                                    // ImageService.SaveImageByUrl. The URL is saved before the
                                    // download, so a failed download leaves the new URL stored
                                    // with the old path.
                                    AppData.DefaultBannerLocationPath = await imageService.SaveImageByUrl(AppData.DefaultBannerUrl);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                // Shows the remembered account, or an empty or null value when none was saved.
                ARC = AppData.LoginAccount;
                // Fast login needs both a remembered account and a token from an earlier
                // successful login. If either is null or empty, both Checked and CanFastLogin are
                // turned off.
                if (!string.IsNullOrEmpty(AppData.LoginAccount) && !string.IsNullOrEmpty(AppData.LoginToken))
                {
                    Checked = true;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // On iOS the option appears when biometrics are usable now, or when the
                        // device reports a Face or Fingerprint type even if not yet enrolled.
                        // FingLoginAsync then guides the user to settings.
                        var type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                        bool canIusePinCodeOrFingerPrint = await CrossFingerprint.Current.IsAvailableAsync();
                        bool faceid = type == AuthenticationType.Face;
                        bool touch = type == AuthenticationType.Fingerprint;

                        // Any one of the three conditions is enough. When none holds, CanFastLogin
                        // is left unchanged rather than set to false.
                        if (canIusePinCodeOrFingerPrint || faceid || touch)
                        {
                            CanFastLogin = true;
                        }
                    }
                    else if (Device.RuntimePlatform == "Android")
                    {
                        // Android always offers the option here. The keyguard check happens only
                        // when FingLoginAsync runs.
                        CanFastLogin = true;
                    }
                    
                }
                else
                {
                    // Clearing Checked here means a later password login will not remember the
                    // account unless the user ticks the box again.
                    Checked = false;
                    CanFastLogin = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns to the previous page in the current navigation stack.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
