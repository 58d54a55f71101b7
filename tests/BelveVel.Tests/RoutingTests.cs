/*
 * Checks where the app routes at start-up and after taps, driving it through `host` while editing
 * the test server's store between runs. `Open` restarts the app on the same phone, so the
 * persisted app data and the server store carry over between `Open` calls. `Go` taps and then
 * waits for a screen. Tests that change server seeds or settings first start their own server on
 * port 0, letting the OS choose a free port.
 */
using System;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;

namespace BelveVel.Tests
{
    public class RoutingTests : PhoneTest
    {
        // A (re)start of the app on the same phone; waits until the loading page has routed.
        void Open(string page)
        {
            host = Start();
            See(page);
        }

        void Go(string tap, string page)
        {
            host.Tap(tap);
            See(page);
        }

        /// <summary>
        /// Stores, then returns, a member record under a fixed ARC. The record carries the app's
        /// current login token, read on the app loop, so the server accepts that session. An
        /// existing record under that key is replaced.
        /// </summary>
        JsonObject Member(bool verified) => Server.Store.Members["A123456789"] = new JsonObject
        {
            ["LoginToken"] = host.Loop.Invoke(() => AppData.LoginToken), ["Phone"] = "0912345678", ["Verified"] = verified
        };

        [Fact]
        public void StartResumesWhereTheUserStopped()
        {
            Open("(LangPage)");
            // The chosen language persists, so the restart below skips the language page and lands
            // on the exchange page.
            Go("a0026.png", "1 NTD = 520.5 IDR");
            Open("1 NTD = 520.5 IDR");
            // A device ID the server lists as pre-registered routes the start to the consent page.
            // Clearing the list afterwards lets the later cases fall through to the next rule.
            Server.Store.PreRegisteredDevices.Add(host.Loop.Invoke(() => AppData.DeviceID));
            Open("(ConsentPage)");
            Server.Store.PreRegisteredDevices.Clear();
            host.Loop.Invoke(() => AppData.RegisterPage = 1);
            Open("(RegisterPage)");
            // With this setting at 0, the unfinished registration resumes on the scan preview page
            // instead of the register page.
            Server.Store.Settings["AndroidRegisterUI"] = 0;
            Open("(ScanPreviewPage)");
        }

        [Fact]
        public void UnverifiedRegistrationGoesToTheSmsPage()
        {
            Open("(LangPage)");
            Go("a0026.png", "1 NTD = 520.5 IDR");
            // An unverified member for the current token makes the start raise the verification
            // alert. Answering it leads to the SMS page, which shows the member's phone.
            Member(false);
            Open("-- alert: Peringatan --");
            Assert.Contains("belum memasukkan kode verifikasi", host.OpenAlert.Message);
            host.Answer("Ok");
            See("(SMSPage)");
            See("0912345678");
        }

        [Fact]
        public void ServerFlagsRouteBeforeAnythingElse()
        {
            Server = RemitServer.Server.Start(0);
            // A minimum version above any real one forces the update prompt. Choosing Update opens
            // the server's update URL and leaves the app on the loading page.
            Server.Store.Seed["Server"]["MinVersion"] = long.MaxValue;
            Open("New version of this app is available");
            host.Answer("Update");
            Assert.Contains(new Uri(Server.Store.UpdateURL), Xamarin.Essentials.Launcher.Opened);
            Assert.Contains("(LoadingPage)", host.Screen());
            Server.Store.Seed["Server"]["MinVersion"] = 0L;
            // A verified member with UpdateMode "1" is routed to the photo upload page once the
            // version check passes.
            Member(true)["UpdateMode"] = "1";
            Open("(UploadPhotoPage)");
        }

        [Fact]
        public void WithoutTheTaiwanServerTheStartUsesThePreRegistrationServer()
        {
            Server = RemitServer.Server.Start(0);
            Server.Store.TaiwanIP = false;
            Open("(LangPage)");
            Go("a0026.png", "(ExchangePrePage)");
            Assert.True(host.WaitFor("1 NTD = 520.5 IDR"), host.Screen());
            // Without the Taiwan check, the app switches its API base to the pre-registration
            // path.
            Assert.EndsWith("/pre/api", AppData.ApiUrl);
        }

        [Fact]
        public void ChosenLanguageOpensItsLandingPageAndIsKept()
        {
            Open("(LangPage)");
            Go("a0027.png", "1 NTD = 780 VND");
            Assert.Contains("1 USD = 32.26 NTD", host.Screen());
            // "leng" returns to the language choice, now shown in the language picked before.
            Go("leng", "Chọn ngôn ngữ");
            Go("a0028.png", "1 NTD = 1.75 PHP");
            Open("1 NTD = 1.75 PHP");
            // The last choice is kept across a restart. It is stored as 3, the same value the
            // consent URL carries in the contract test below.
            Assert.Equal(3, host.Loop.Invoke(() => AppData.Language));
        }
            [Fact]
        public void ThaiOpensOnlyWhenTheServerAllowsItAndShowsTheUsdRates()
        {
            Server = RemitServer.Server.Start(0);
            Server.Store.Settings["CanThai"] = 0;
            Open("(LangPage)");
            Go("a0029.png", "暫不開放泰國");
            host.Answer("Ok");
            Server.Store.Settings["CanThai"] = 1;
            Open("(LangPage)");
            Go("a0029.png", "(LoginPage)");
            Open("(LoginPage)");
            // This page lists the USD-based reference rates and returns to the login page with
            // Back.
            Go("Other Bank Reference Rate", "1 USD = 32.260   NTD");
            Assert.Contains("1 USD = 16790.320   IDR", host.Screen());
            Go("Back", "(LoginPage)");
        }

        [Fact]
        public void ExchangePageShowsTodaysRateAndLeadsOn()
        {
            Open("(LangPage)");
            Go("a0026.png", "1 NTD = 520.5 IDR");
            Go("Masuk", "(LoginPage)");
            // The exchange page fetches the rate again each time it reappears, so Back shows the
            // new value.
            Server.Store.Seed["Rates"]["IDR"] = 530.25;
            host.Back();
            See("1 NTD = 530.25 IDR");
            Go("DAFTAR", "(ConsentPage)");
            host.Back();
            See("1 NTD = 530.25 IDR");
            Go("leng", "(LangPage)");
        }

        [Fact]
        public void MissingRateShowsSystemError()
        {
            Server = RemitServer.Server.Start(0);
            // With no PHP rate in the seed, choosing that language ends in the system error
            // screen.
            Server.Store.Seed["Rates"].AsObject().Remove("PHP");
            Open("(LangPage)");
            Go("a0028.png", "System Error");
        }

        [Fact]
        public void ContractAgreeLeadsToTheRegistrationTheServerSelects()
        {
            Open("(LangPage)");
            Go("a0028.png", "1 NTD = 1.75 PHP");
            Go("New registration", "(ConsentPage)");
            Assert.Contains($"web: {Server.BaseUrl}consent?leng=3", host.Screen());
            Go("Cancel", "1 NTD = 1.75 PHP");
            Go("New registration", "(ConsentPage)");
            Go("Agree", "(ScanARCPage)");
            Server.Store.Settings["AndroidRegisterUI"] = 0;
            Open("1 NTD = 1.75 PHP");
            Go("New registration", "(ConsentPage)");
            Go("Agree", "(ScanPage)");
        }

        /// <summary>
        /// Sets the account before opening the login page so the ARC entry is prefilled, then
        /// submits the password. Callers check the page that follows.
        /// </summary>
        void Login(string arc)
        {
            Open("(LangPage)");
            Go("a0026.png", "Masuk");
            host.Loop.Invoke(() => AppData.LoginAccount = arc);
            Go("Masuk", $"entry \"Nomor ARC\": {arc}");
            host.Type("Kata Sandi", "pass1234");
            host.Tap("MASUK");
        }

        [Fact]
        public void NewContractAfterLoginIsRecorded()
        {
            Server = RemitServer.Server.Start(0);
            var m = Server.Store.Members["A800000001"];
            m["NeedUpdateContract"] = 1;
            Server.Store.Seed["Contract"]["version"] = 20200101;
            Login("A800000001");
            Answer("ini adalah kontrak baru");
            // An expired token makes the first agree fail with a re-login alert. Restoring the
            // app's token lets the second agree succeed, and the server records the contract
            // version and clears the flag.
            m["LoginToken"] = "expired";
            Go("Setuju", "Please log in again");
            host.Answer("Ok");
            m["LoginToken"] = host.Loop.Invoke(() => AppData.LoginToken);
            Go("Setuju", "(MainPage)");
            Assert.Equal((20200101, 0), ((int)m["ContractVersion"], (int)m["NeedUpdateContract"]));
        }

        [Fact]
        public void ReConsentIsRecorded()
        {
            Server = RemitServer.Server.Start(0);
            var m = Server.Store.Members["A800000001"];
            // MemberType 0 routes the login to re-consent, and agreeing sets it to 1.
            m["MemberType"] = 0;
            Login("A800000001");
            See("(ReConsentPage)");
            Go("Setuju", "(LoginPage)");
            Assert.Equal(1, (int)m["MemberType"]);
        }
    }
}
