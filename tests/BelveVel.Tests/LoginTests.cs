/*
 * End-to-end tests of the login page and each detour it can take: remembered and fast logins,
 * lockout after wrong passwords, the root flavour's Thai login, SMS verification, forced and
 * forgotten passwords, phone changes and notices shown after login. Open restarts the host and
 * reaches the login page. LogIn types an account and password and taps the flavour's button. Each
 * test then answers dialogs and checks the screen, AppData and the server's member records through
 * M. The constructor clears LoginErrorCount so no lockout carries between tests. Tests that edit
 * the member records or the store first start their own server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;
using Xamarin.Forms;

namespace BelveVel.Tests
{
    public class LoginTests : PhoneTest
    {
        public LoginTests() => AppData.LoginErrorCount = null;

        // (Re)starts the phone and opens the flavour's login page, choosing the language on a first start.
        void Open(int lang = 1)
        {
            host = Start();
            // Waits for either the language page or the rate text with no loading marker left; a
            // flag is tapped only if the language page came up.
            Assert.True(host.WaitFor(() => host.Screen() is var s && (s.Contains("(LangPage)") || s.Contains("1 NTD")) && !s.Contains("-- loading")), host.Screen());
            if (host.Screen().Contains("(LangPage)")) host.Tap(Flag[lang]);
            See("1 NTD");
            ToLogin(() => host.Tap(Enter[lang]));
        }

        void ToLogin(Action act, string page = "(LoginPage)")
        {
            // page lets a caller expect another login page than the default, such as LoginTempPage
            // for a new member.
            OpenLogin(host, act);
            See(page);
        }

        void LogIn(string arc, string pw = "pass1234", int lang = 1)
        {
            // Arc, Pw and Go are indexed by lang, so the fields and the button used are the
            // flavour's own labels.
            host.Type(Arc[lang], arc);
            host.Type(Pw[lang], pw);
            host.Tap(Go[lang]);
        }

        // An Indonesian text of the registration pages, or its key where it has none.
        string T(string key) => (string)Server.Store.Seed["Lang"]["1"][key] ?? key;

        /// <summary>
        /// Reads the full type name of the current page on the host loop, so tests can tell the
        /// flavours' MainPage classes apart.
        /// </summary>
        string Page => host.Loop.Invoke(() => host.CurrentPage.GetType().FullName);

        [Theory]
        [InlineData(1, "A800000001", "Kirim Uang", "MASUK CEPAT")]
        [InlineData(2, "A900000001", "Chuyển tiền", "ĐĂNG NHẬP NHANH")]
        [InlineData(3, "B800000001", "Send Money", "FAST LOGIN")]
        public void MemberLogsInToTheHomePageAndIsRemembered(int lang, string arc, string tile, string fast)
        {
            Open(lang);
            // Tapping the unchecked box turns on remember-me before the first login; the later
            // Open checks it by the fast login button and the filled account field.
            host.Tap("[ ]");
            LogIn(arc, "wrong123", lang);
            // The wrong-password text is taken from the server store in the flavour's language.
            Answer(Server.Store.Message("WrongPassword", lang));
            LogIn(arc, lang: lang);
            See(tile);
            // lang picks the namespace: 1 must end in Indonesia.MainPage, 2 in Vietnam.MainPage
            // and 3 in Philippines.MainPage; index 0 is the empty entry.
            Assert.EndsWith(new[] { "", "Indonesia", "Vietnam", "Philippines" }[lang] + ".MainPage", Page);
            // Login hands the server's token to the app and the app's device id to the server.
            Assert.Equal((string)M(arc)["LoginToken"], AppData.LoginToken);
            Assert.Equal(AppData.DeviceID, (string)M(arc)["DeviceID"]);
            Open(lang);
            // The remembered account shows as a fast login button and as the filled account field.
            See($"[{fast}]");
            Assert.Equal(arc, AppData.LoginAccount);
            See($"\"{Arc[lang]}\": {arc}");
            // Unticking remember-me before logging in leaves LoginAccount empty and the box
            // unchecked on the next open.
            host.Tap("[x]");
            LogIn(arc, lang: lang);
            See(tile);
            Open(lang);
            Assert.Equal("", AppData.LoginAccount);
            See("[ ]");
        }

        [Fact]
        public void NewMemberLogsInOnTheLoginTempPageWithThePasswordSentBySms()
        {
            host = Start();
            See("(LangPage)");
            host.Tap(Flag[1]);
            See("1 NTD");
            // The member is created on the server with the app's current token and Verified false,
            // so the next start resumes the unfinished verification.
            Server.Store.Members["A822222222"] = new JsonObject { ["ArcNo"] = "A822222222", ["Phone"] = "0912388888", ["Lang"] = 1, ["Verified"] = false, ["LoginToken"] = AppData.LoginToken };
            Server.Store.SendSms("0912388888");
            host = Start();
            Answer("belum memasukkan kode verifikasi");
            host.Type("Masukkan kode verifikasi", Server.Store.SmsCodes["0912388888"]);
            host.Tap("Kirim");
            // Answering the dialog with the two seed texts leads to LoginTempPage instead of the
            // normal login page.
            ToLogin(() => Answer(T("251"), T("129")), "(LoginTempPage)");
            host.Type("ISI NO ARC ANDA", "A822222222");
            // The password typed is whatever the server record holds at this point.
            host.Type("ISI KATA SANDI SEMENTARA", (string)M("A822222222")["Password"]);
            host.Tap("MASUK");
            See("Kirim Uang");
            // Logging in there must fill CountryId with 1 and give the record a MemberID.
            Assert.Equal(1, (int)M("A822222222")["CountryId"]);
            Assert.NotNull(M("A822222222")["MemberID"]);
        }

        [Fact]
        public void ThreeWrongPasswordsLockTheLoginForTheCodesWindow()
        {
            Open();
            // Tapping login with empty fields is refused without counting an error, since the loop
            // below expects the count to start at 1.
            host.Tap("MASUK");
            Answer("Masukkan no ARC dan kata sandi");
            for (int i = 1; i <= 3; i++)
            {
                LogIn("A800000001", "salah123");
                Answer("No ARC atau kata sandi salah");
                // Each wrong password must raise LoginErrorCount by exactly one: 1, then 2, then
                // 3.
                Assert.True(host.WaitFor(() => AppData.LoginErrorCount == i), host.Screen());
            }
            // After three failures even the right password is refused, and the server hands out no
            // token.
            LogIn("A800000001");
            Answer("Kata sandi salah 3 kali");
            Assert.Null(M("A800000001")["LoginToken"]);
            // Moving the last error 181 seconds back ends the lock: the same filled fields then
            // log in, and the counter is cleared.
            host.Loop.Invoke(() => AppData.LastLoginErrorTime = DateTime.Now.AddSeconds(-181));
            host.Tap("MASUK");
            See("Kirim Uang");
            Assert.Null(AppData.LoginErrorCount);
        }

        [Fact]
        public void RootLoginShowsTheServersMessage()
        {
            host = Start();
            See("(LangPage)");
            // This image on the language page chooses the root flavour, which opens the Thai login
            // page.
            host.Tap("a0029.png");
            See("(LoginPage)");
            host.Type("กรอกหมายเลข ARC", "C800000001");
            host.Type("กรอกรหัสผ่าน", "wrong");
            host.Tap("เข้าสู่ระบบ");
            Answer("หมายเลข ARC หรือรหัสผ่านไม่ถูกต้อง");
            // The root flavour counts a wrong password as well.
            Assert.Equal(1, AppData.LoginErrorCount);
            M("C800000001")["UpdateStatus"] = 1;
            host.Type("กรอกรหัสผ่าน", "pass1234");
            host.Tap("เข้าสู่ระบบ");
            // With UpdateStatus 1 the update prompt appears; choosing later still opens the tabbed
            // home with the exchange tab selected and THB as the currency.
            Answer("ข้อมูลสมาชิกของคุณต้องอัปเดต", "ภายหลัง");
            See("tabs: *อัตราแลกเปลี่ยนและโอนเงิน*");
            Assert.Equal("THB", AppData.Currency);
            host.Tap("ข้อมูลสมาชิก");
            See("SOMCHAI SUKSAN");
            // Accepting opens the member tab, for the Thai member and for an Indonesian one on the older layout.
            M("A800000001")["UpdateStatus"] = 1;
            M("A800000001")["ModelVersion"] = 1;
            foreach (var (arc, name) in new[] { ("C800000001", "SOMCHAI SUKSAN"), ("A800000001", "SITI AMINAH") })
            {
                // Each pass restarts the host, which then opens the login page directly because
                // the flavour was chosen earlier in this test.
                host = Start();
                See("(LoginPage)");
                host.Type("กรอกหมายเลข ARC", arc);
                host.Type("กรอกรหัสผ่าน", "pass1234");
                host.Tap("เข้าสู่ระบบ");
                Answer("ข้อมูลสมาชิกของคุณต้องอัปเดต", "อัปเดต");
                See("*ข้อมูลสมาชิก*");
                See(name);
            }
        }

        [Fact]
        public void RefusedLoginsStayOnTheLoginPage()
        {
            Open();
            LogIn("A900000001");
            // This account belongs to the lang 2 flavour, so the Indonesian login page refuses it.
            Answer("登入帳號語系錯誤");
            // CountryLogin 0 makes the server answer with a lock, and in both refusals the app
            // stays on the login page.
            M("A800000001")["CountryLogin"] = 0;
            LogIn("A800000001");
            Answer("System Lock");
            Assert.Contains("(LoginPage)", host.Screen());
        }

        [Fact]
        public void UnverifiedMemberVerifiesOnSmsPage2()
        {
            Server = RemitServer.Server.Start(0);
            // A member added with Verified false is sent to SMSPage2 after login, already holding
            // the server's token.
            Server.Store.Members["A811111111"] = new JsonObject { ["ArcNo"] = "A811111111", ["Password"] = "pass1234", ["Phone"] = "0912399999", ["Lang"] = 1, ["Verified"] = false };
            Open();
            LogIn("A811111111");
            Answer(T("187"));
            Assert.Contains("(SMSPage2)", host.Screen());
            Assert.Equal((string)M("A811111111")["LoginToken"], AppData.LoginToken);
            // The code sent to the member's phone is read back from the server store.
            host.Type("entry", Server.Store.SmsCodes["0912399999"]);
            host.Tap(T("103"));
            Answer(T("188"));
            See("(ExchangePage)");
            Assert.True((bool)M("A811111111")["Verified"]);
        }

        [Fact]
        public void LoginDetoursFollowTheResponse()
        {
            Server = RemitServer.Server.Start(0);
            var m = M("A800000001");
            // Case sets one field on the record, logs in, expects the page that field leads to and
            // removes the field again, so each case starts from the plain record; a null key skips
            // both edits.
            void Case(string key, int value, string page)
            {
                if (key != null) m[key] = value;
                Open();
                LogIn("A800000001");
                See(page);
                if (key != null) m.Remove(key);
            }
            Case("UploadPhotoStatus", 1, "(UploadPhotoPage)");
            Case("MemberType", 0, "(ReConsentPage)");
            Case("NeedUpdateContract", 1, "(ConsentPage)");
            Case("forget_pw", 1, "(PasswordPage)");
            // A stored route sends a plain login to the point page and is used up, leaving Route
            // empty.
            AppData.Route = "/NavigationPage/IDRPointPage";
            Case(null, 0, "(PointPage)");
            Assert.Empty(AppData.Route);
        }

        [Fact]
        public void LoginPromptsFollowTheResponse()
        {
            Server = RemitServer.Server.Start(0);
            var m = M("A800000001");
            // UpdateStatus 1 gives an update prompt that can be put off.
            m["UpdateStatus"] = 1;
            Open();
            LogIn("A800000001");
            Answer("Data anda perlu diperbarui", "Nanti");
            See("Kirim Uang");
            m["UpdateStatus"] = 0;
            // An ARC expiring 20 days from today brings up the expiry warning after login.
            m["ARC_Exprie"] = DateTime.Today.AddDays(20).ToString("yyyy-MM-dd");
            Open();
            LogIn("A800000001");
            Answer("ARC anda akan habis masa berlaku");
            See("Kirim Uang");
            Open();
            // A MinVersion of long.MaxValue is above any app version and forces the update prompt,
            // whose button must open the update url.
            Server.Store.Seed["Server"]["MinVersion"] = long.MaxValue;
            // The count is taken before the login, so only links opened after it are searched.
            int opened = Xamarin.Essentials.Launcher.Opened.Count;
            LogIn("A800000001");
            Answer("Perbaharui aplikasi QPAY", "perbaharui");
            Assert.True(host.WaitFor(() => Xamarin.Essentials.Launcher.Opened.Skip(opened).Contains(new Uri(Server.Store.UpdateURL))));
        }

        [Fact]
        public void FastLoginUsesTheScreenLockAndTheSavedToken()
        {
            Open();
            host.Tap("[ ]");
            LogIn("A800000001");
            See("Kirim Uang");
            var token = (string)M("A800000001")["LoginToken"];
            Open();
            host.Tap("MASUK CEPAT");
            See("Kirim Uang");
            // Fast login must reuse the saved token and not receive a new one.
            Assert.Equal(token, AppData.LoginToken);
            // Without a secure screen lock, fast login is refused; finally restores Secure so
            // later steps and tests see a locked phone again.
            Android.App.KeyguardManager.Secure = false;
            try
            {
                Open();
                host.Tap("MASUK CEPAT");
                Answer("Kunci layar tidak diaktifkan");
            }
            finally { Android.App.KeyguardManager.Secure = true; }
            // A token changed on the server makes the saved token fail, sending the member back to
            // password login.
            M("A800000001")["LoginToken"] = "signed-in-elsewhere";
            host.Tap("MASUK CEPAT");
            Answer("Silakan masuk lagi dengan kata sandi");
            Assert.Contains("(LoginPage)", host.Screen());
        }

        [Fact]
        public void FastLoginAfterAnEditedAccountFieldKeepsTheRememberedAccount()
        {
            Open();
            host.Tap("[ ]");
            LogIn("A800000001");
            See("Kirim Uang");
            Open();
            // Editing the account field does not change whose account fast login uses; the
            // remembered account stays the first one.
            host.Type(Arc[1], "A800000002");
            host.Tap("MASUK CEPAT");
            See("Kirim Uang");
            Open();
            host.Tap("MASUK CEPAT");
            See("Kirim Uang");
            Assert.Equal("A800000001", AppData.LoginAccount);
        }

        [Fact]
        public void ForgottenPasswordIsReplacedByOneSentBySms()
        {
            Open();
            host.Tap("Lupa kata sandi?");
            See("(ForgetPasswordPage)");
            host.Type("No HP", "0912345001");
            host.Type("No ARC", "A800000001");
            host.Type("monthyearpickerview", "1990-03-16");
            host.Tap("Kirim");
            // A wrong birth date matches no member and leaves the password unchanged.
            Answer("Data tidak cocok dengan member manapun");
            Assert.Equal("pass1234", (string)M("A800000001")["Password"]);
            host.Type("monthyearpickerview", "1990-03-15");
            host.Tap("Kirim");
            ToLogin(() => Answer("SMS telah dikirim ke HP anda"));
            var sms = Server.Store.SmsTexts.Last();
            var pw = (string)M("A800000001")["Password"];
            // The last SMS must go to the member's phone and carry the new password the server
            // stored.
            Assert.Equal(("0912345001", $"Kata sandi sementara anda: {pw}"), (sms.Key, sms.Value));
            LogIn("A800000001", pw);
            // Logging in with the temporary password leads to the page where a new one is set.
            See("(PasswordPage)");
        }

        [Fact]
        public void ForcedNewPasswordIsStoredForTheNextLogin()
        {
            Server = RemitServer.Server.Start(0);
            M("A800000001")["forget_pw"] = 1;
            Open();
            LogIn("A800000001");
            Answer("Mohon ingat baik-baik");
            host.Type("Kata sandi baru", "baru5678");
            // The confirmation differs first by one digit and then only by case, and both are
            // refused, so the comparison is case-sensitive.
            host.Type("Isi ulang kata sandi baru sama seperti diatas", "baru5679");
            host.Tap("Kirim");
            Answer("Kata sandi tidak sama");
            host.Type("Isi ulang kata sandi baru sama seperti diatas", "BARU5678");
            host.Tap("Kirim");
            Answer("Kata sandi tidak sama");
            Assert.Equal("pass1234", (string)M("A800000001")["Password"]);
            host.Type("Isi ulang kata sandi baru sama seperti diatas", "baru5678");
            ToLogin(() => host.Tap("Kirim"));
            // The new password is stored and forget_pw is reset to 0, so the next login goes
            // straight home.
            Assert.Equal(("baru5678", 0), ((string)M("A800000001")["Password"], (int)M("A800000001")["forget_pw"]));
            LogIn("A800000001", "baru5678");
            See("Kirim Uang");
        }

        [Fact]
        public void ChangedPhoneIsConfirmedBySmsCode()
        {
            Open();
            host.Tap("GANTI NOMOR HP");
            See("(ChangePhonePage)");
            host.Type("No. ARC", "A800000001");
            host.Type("Kata sandi", "pass1234");
            host.Type("No HP lama", "0912345009");
            host.Type("No HP baru", "0987654321");
            host.Tap("Masukkan");
            // The old phone must match the record before any SMS is sent.
            Answer("No HP lama tidak cocok");
            host.Type("No HP lama", "0912345001");
            host.Tap("Masukkan");
            Answer("SMS telah dikirim ke HP anda");
            See("(SMSPage)");
            // The code is read for the new number, so the SMS goes to the phone being added.
            host.Type("entry", Server.Store.SmsCodes["0987654321"]);
            host.Tap(T("103"));
            Answer("Pergantian no Hp berhasil");
            See("(ExchangePage)");
            Assert.Equal("0987654321", (string)M("A800000001")["Phone"]);
        }

        [Fact]
        public void LoginNoticesAlertOpenAndRoute()
        {
            Server = RemitServer.Server.Start(0);
            var notices = Server.Store.Notices;
            // Type 1 only raises an alert, while type 4 raises an alert and then follows its Route
            // to the point page; both notices are for CountryId 1.
            notices.Add(new JsonObject { ["Id"] = 7, ["Type"] = 1, ["CountryId"] = 1, ["Title"] = "Info", ["Content"] = "Libur Lebaran" });
            notices.Add(new JsonObject { ["Id"] = 8, ["Type"] = 4, ["CountryId"] = 1, ["Title"] = "Poin", ["Content"] = "Poin baru", ["Route"] = "NavigationPage/IDRPointPage" });
            Open();
            LogIn("A800000001");
            Answer("Libur Lebaran");
            Answer("Poin baru");
            See("(PointPage)");
            // Removing ids 7 and up leaves the store's own notices, under which the other member
            // gets a web notice page with a confirm button.
            notices.RemoveAll(n => (int)n["Id"] >= 7);
            Open();
            LogIn("A800000002");
            See("(MessageUrlPage)");
            Assert.Contains("web: https://app.example/notice/1", host.Screen());
            host.Tap("Konfirmasi");
            See("Kirim Uang");
        }

        [Fact]
        public void WebNoticeCanBeHiddenFromLaterLogins()
        {
            Server = RemitServer.Server.Start(0);
            Server.Store.Notices.Add(new JsonObject { ["Id"] = 9, ["Type"] = 2, ["CountryId"] = 1, ["Title"] = "Promo", ["Url"] = "https://app.example/promo" });
            Open();
            LogIn("A800000001");
            See("(MessageUrlWebPage)");
            host.Loop.Invoke(() => ((IWebViewController)host.CurrentPage.FindByName<WebView>("messageWebView"))
                .SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "checked://promo")));
            See("Kirim Uang");
            Assert.Equal(9, (int)M("A800000001")["HiddenNotices"][0]);
            // A later login skips the hidden notice and goes straight home.
            Open();
            LogIn("A800000001");
            See("Kirim Uang");
        }
    }
}
