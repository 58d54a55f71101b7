/*
 * Drives the sign-up flows: the newer camera pages, the original pages with a restart in the
 * middle, the SMS page, the ARC form checks and passport pre-registration. It checks the member
 * records, the uploaded blobs in an Azurite emulator and the verification state on the test
 * server. Unlike the other phone tests, controls here are found through the current page's bound
 * commands (Press, Touch) and by the position of shown entries (Fill), not by their labels. The
 * class keeps its own host, See, M and Answer, and one emulator shared by every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace BelveVel.Tests
{
    public class RegisterTests : PhoneTest
    {
        /// <summary>
        /// Static, so the emulator is started once and reused by every test in the class.
        /// </summary>
        static Azurite blobs;
        static readonly string[] Flag = { "", "a0026.png", "a0027.png", "a0028.png" }, Join = { "", "DAFTAR", "ĐĂNG KÝ", "New registration" },
            Shot = { "", "Foto", "CHỤP ẢNH", "Take a photo" }, Use = { "", "Foto sudah ok", "Xác nhận", "Use" }, Arc = { "", "AB12345678", "AC12345678", "AD12345678" };
        Host host;

        public RegisterTests()
        {
            // Only the first constructor starts Azurite; a null result fails every test with the
            // install hint.
            blobs ??= Azurite.Start();
            Assert.True(blobs != null, "azurite: npm install --no-save --prefix .ci/azurite azurite");
            AppData.AzureConnectionString = blobs.ConnectionString;
        }

        /// <summary>
        /// Looks up a seeded UI text by language number and key, for example T(1, "136") for the
        /// consent button text in language 1.
        /// </summary>
        string T(int lang, string key) => (string)Server.Store.Seed["Lang"][lang.ToString()][key];

        JsonObject M(string arc) => Server.Store.Members[arc];

        // The text is up and no loading dialog covers it (a camera activity is above the app's dialog).
        void See(string text) => Assert.True(host.WaitFor(() => host.Screen() is var s && s.Contains(text)
            && (!s.Contains("-- loading") || s.Contains("-- alert") || s.Contains("-- dialog") || s.Contains("CameraActivity"))), host.Screen());

        /// <summary>
        /// Waits for an alert, then taps its first button for yes or its last for no; with one
        /// button both choices tap the same one.
        /// </summary>
        void Answer(bool yes = true)
        {
            See("-- alert");
            var b = host.OpenAlert.Buttons;
            host.Answer(yes ? b[0] : b[b.Count - 1]);
        }

        /// <summary>
        /// An element counts as shown only if every VisualElement from it up through its parents is
        /// visible; non-visual elements pass through, and the null above the root ends the
        /// recursion as true.
        /// </summary>
        static bool Shown(Element e) => e == null || (!(e is VisualElement v) || v.IsVisible) && Shown(e.Parent);

        /// <summary>
        /// All shown elements of type X on the current page, read on the host's loop in the order
        /// All yields them.
        /// </summary>
        X[] On<X>() => host.Loop.Invoke(() => All(host.CurrentPage).Where(Shown).OfType<X>().ToArray());

        /// <summary>
        /// Reads the named property off the page's binding context by reflection; a missing
        /// property gives null from GetProperty and then throws.
        /// </summary>
        object Command(string name) => host.Loop.Invoke(() => host.CurrentPage.BindingContext.GetType().GetProperty(name).GetValue(host.CurrentPage.BindingContext));

        // Taps the button bound to the page's command.
        void Press(string command)
        {
            var c = Command(command);
            // Matches by command instance, so only a shown Button or ImageButton bound to that
            // exact command is pressed.
            var b = On<View>().First(v => (v as Button)?.Command == c || (v as ImageButton)?.Command == c);
            host.Loop.Invoke(() => ((IButtonController)b).SendClicked());
            host.Settle();
        }

        // Taps the picture whose gesture runs the command with this parameter.
        void Touch(string command, string parameter)
        {
            var c = Command(command);
            // The view is chosen by command and parameter, but the first tap recognizer on it is
            // fired, which is the matching one when the view has only one.
            var v = On<View>().First(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => g.Command == c && (string)g.CommandParameter == parameter));
            host.Loop.Invoke(() => v.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(v));
            host.Settle();
        }

        // Types into the page's entries in order (null skips one).
        void Fill(params string[] values)
        {
            // Entries are typed by their placeholder, so values[i] goes to the i-th shown entry;
            // Fill(null, "0812345678") leaves the first entry and types into the second.
            var e = On<Entry>();
            for (int i = 0; i < values.Length; i++)
                if (values[i] != null) host.Type(host.Loop.Invoke(() => e[i].Placeholder), values[i]);
        }

        void Pick(int picker, DateTime date)
        {
            // Index among the shown date pickers; 0 is the card's expiry date, which the ARC test
            // sets 20 days out to be refused.
            var p = On<DatePicker>()[picker];
            host.Loop.Invoke(() => p.Date = date);
        }

        void Sign()
        {
            // Exactly one signature pad must be shown; a three-point stroke keeps it from being
            // empty.
            var pad = On<SignaturePadView>().Single();
            host.Loop.Invoke(() => pad.AddStroke(new[] { new Point(10, 40), new Point(60, 10), new Point(110, 40) }));
        }

        // First start: the language, the landing page's sign-up button and the contract.
        void Open(int lang)
        {
            host = Start();
            See("(LangPage)");
            host.Tap(Flag[lang]);
            See("1 NTD");
            host.Tap(Join[lang]);
            See("(ConsentPage)");
            // Accepts the contract with the language's seeded button text.
            host.Tap(T(lang, "136"));
        }

        // The in-app camera (CameraView) of the new pages, then its preview.
        void Camera(string side, string photo)
        {
            // TapCommand selects the photo slot ("1" to "3"); CameraCommand then opens the camera
            // for that photo.
            Touch("TapCommand", side);
            Touch("CameraCommand", photo);
            See("(CameraPage)");
            Press("CaptureCommand");
            See("(CameraPreviewPage)");
            // The preview may show an alert first; it is accepted before the photo is sent.
            if (host.OpenAlert != null) Answer();
            Press("SendCommand");
        }

        // CameraActivity of the original pages: take, close the hint, use.
        void CameraActivity(int lang)
        {
            See("== CameraActivity");
            host.Tap(Shot[lang]);
            host.Back();
            host.Tap(Use[lang]);
        }

        // The new pages up to the SMS page: three photos, the ARC form, phone and signature.
        void RegisterNewUi(int lang, string phone)
        {
            Open(lang);
            See("(ScanARCPage)");
            Camera("1", "ARCFront");
            See("(ScanARCPage)");
            Camera("2", "ARCBack");
            See("(ScanARCPage)");
            Camera("3", "ARCAndPeople");
            See("(ScanARCPage)");
            Press("NextCommand");
            Answer();
            See("(RegisterPage)");
            // Language 3's form has four entries and the others two; the ARC comes last in both.
            Fill(lang == 3 ? new[] { "DELA CRUZ", "JUAN", "REYES", Arc[lang] } : new[] { "BUDI SANTOSO", Arc[lang] });
            // An expiry two years ahead passes the check that refuses a card expiring within 20
            // days.
            Pick(0, DateTime.Today.AddYears(2));
            Pick(1, new DateTime(1990, 5, 17));
            Press("NextCommand");
            Answer();
            See("(RegisterInputPage)");
            Fill(phone, "INV123");
            Sign();
            Press("NextCommand");
            See("(SMSPage)");
        }

        /// <summary>
        /// Each listed field must hold a blob name starting with the ARC and an underscore, and
        /// that blob must exist in the container.
        /// </summary>
        void AssertUploaded(JsonObject m, params string[] photos)
        {
            foreach (var k in photos)
            {
                Assert.StartsWith(Arc[(int)m["Lang"]] + "_", (string)m[k]);
                Assert.True(blobs.Container.GetBlobClient((string)m[k]).Exists().Value, k);
            }
            // No SignImage field may be stored on the member.
            Assert.Null(m["SignImage"]);
        }

        [Theory]
        [InlineData(1, "(LoginTempPage)")]
        [InlineData(2, "(ExchangePage)")]
        [InlineData(3, "(ExchangePage)")]
        public void NewUiRegistersWithTheCameraAndVerifiesThePhone(int lang, string next)
        {
            RegisterNewUi(lang, "0912345678");
            var m = M(Arc[lang]);
            // Reads FirstName and falls back to MemberName, so one assertion covers both form
            // layouts.
            Assert.Equal(lang == 3 ? "JUAN" : "BUDI SANTOSO", (string)(m["FirstName"] ?? m["MemberName"]));
            Assert.Equal("INV123", (string)m["InviteCode"]);
            // The member starts unverified and already has the app's login token.
            Assert.False((bool)m["Verified"]);
            AssertUploaded(m, "ARCFrontImageUrl", "ARCBackImageUrl", "ARCAndPeopleImageUrl", "SignImageUrl", "ScreenshotUrl");
            Assert.Equal(AppData.LoginToken, (string)m["LoginToken"]);
            // SMS codes are kept by phone number.
            Fill(Server.Store.SmsCodes["0912345678"]);
            void Verify()
            {
                Press("CheckCommand");
                Answer(false);
                See(next);
            }
            if (lang == 1) OpenLogin(host, Verify); else Verify();
            Assert.True((bool)m["Verified"]);
            var sms = Server.Store.SmsTexts.Last().Value;
            // The SMS is the language's Password message filled with the stored password.
            Assert.Equal(string.Format(Server.Store.Message("Password", lang), m["Password"]), sms);
            if (lang != 1) return;
            // The password is taken from the last eight characters of that SMS to log in on the
            // temporary login page.
            Fill(Arc[1], sms.Substring(sms.Length - 8));
            Press("LoginCommand");
            See("(MainPage)");
            Assert.Equal(AppData.LoginToken, (string)m["LoginToken"]);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void OriginalUiRegistersAndResumesAfterARestart(int lang)
        {
            Server ??= RemitServer.Server.Start(0);
            // Both settings at 0 select the original pages with ScanPage and the camera activity.
            Server.Store.Settings["AndroidRegisterUI"] = 0;
            Server.Store.Settings["RegisterScreen"] = 0;
            Open(lang);
            See("(ScanPage)");
            Touch("TapCommand", "1");
            // The front photo comes from the photo command and the back from the camera activity.
            Touch("PhotoCommand", "ARCFront");
            Answer();
            Touch("TapCommand", "2");
            Touch("CameraCommand", "ARCBack");
            CameraActivity(lang);
            See("(ScanPage)");
            Press("NextCommand");
            Answer();
            See("(ScanPreviewPage)");
            Fill(lang == 3 ? new[] { "DELA CRUZ", "JUAN", "REYES", Arc[lang] } : new[] { "BUDI SANTOSO", Arc[lang] });
            Pick(0, DateTime.Today.AddYears(2));
            Press("NextCommand");
            Answer();
            See("(Register2Page)");
            // The server records registration step 2 for this device; the phone is then restarted
            // and must resume on Register2Page.
            Assert.True(host.WaitFor(() => { lock (Server.Store) return Server.Store.RegisterProgress.GetValueOrDefault(AppData.DeviceID) == 2; }));
            host = Start();
            See("(Register2Page)");
            Fill("0923456789");
            Touch("TapCommand", "3");
            Touch("CameraCommand", "ARCAndPeople");
            CameraActivity(lang);
            See("(Register2Page)");
            Sign();
            Press("NextCommand");
            See("(SMSPage)");
            var m = M(Arc[lang]);
            AssertUploaded(m, "ARCFrontImageUrl", "ARCBackImageUrl", "ARCAndPeopleImageUrl", "SignImageUrl");
            // The original pages upload no screenshot.
            Assert.Null((string)m["ScreenshotUrl"]);
            Fill(Server.Store.SmsCodes["0923456789"]);
            Press("CheckCommand");
            Answer(false);
            See("(ExchangePage)");
            Assert.True((bool)m["Verified"]);
        }

        [Fact]
        public void SmsPageTakesACorrectedPhoneAndRefusesAWrongCode()
        {
            RegisterNewUi(1, "0912345678");
            var m = M(Arc[1]);
            Fill("000000");
            Press("CheckCommand");
            // A wrong code is refused with the server's message.
            See(Server.Store.Message("WrongCode", 1));
            Answer();
            var first = Server.Store.SmsCodes["0912345678"];
            Press("ReSendCommand");
            Answer();
            // Resending replaces the code stored for that phone.
            Assert.NotEqual(first, Server.Store.SmsCodes["0912345678"]);
            Fill(null, "0812345678");
            Press("UpdateCommand");
            // 0812345678 is refused as a bad phone; 0987654321 is accepted and written to the
            // member.
            See(Server.Store.Message("BadPhone", 1));
            Answer();
            Fill(null, "0987654321");
            Press("UpdateCommand");
            See("0987654321");
            Answer();
            Assert.Equal("0987654321", (string)m["Phone"]);
            Fill(Server.Store.SmsCodes["0987654321"]);
            Press("CheckCommand");
            Answer(false);
            See("(LoginTempPage)");
            // The last SMS went to the corrected phone.
            Assert.StartsWith("0987654321", Server.Store.SmsTexts.Last().Key);
        }

        [Fact]
        public void ArcFormRefusesAShortArcAnExpiringCardAndARegisteredArc()
        {
            Server ??= RemitServer.Server.Start(0);
            // A verified member already holds this ARC with phone 0911111111, which must be left
            // unchanged.
            Server.Store.Members[Arc[1]] = new JsonObject { ["ArcNo"] = Arc[1], ["Phone"] = "0911111111", ["Verified"] = true };
            Open(1);
            See("(ScanARCPage)");
            // Next with no photos asks for the front photo first.
            Press("NextCommand");
            See("Silahkan upload ARC Depan");
            Answer();
            Camera("1", "ARCFront");
            Camera("2", "ARCBack");
            Camera("3", "ARCAndPeople");
            See("(ScanARCPage)");
            Press("NextCommand");
            Answer();
            See("(RegisterPage)");
            // "AB1234567" has 9 characters; an ARC needs 10, two letters and eight digits, such as
            // "AB12345678".
            Fill("BUDI SANTOSO", "AB1234567");
            Press("NextCommand");
            See("10 (2 HURUF + 8 ANGKA)");
            Answer();
            Fill(null, Arc[1]);
            Pick(0, DateTime.Today.AddDays(20));
            Press("NextCommand");
            See(T(1, "77"));
            Answer();
            Pick(0, DateTime.Today.AddYears(2));
            Press("NextCommand");
            Answer();
            // The form passes the app's checks, and the server then refuses the taken ARC, leaving
            // the member on the form.
            See(Server.Store.Message("ArcTaken", 1));
            Answer();
            Assert.Contains("(RegisterPage)", host.Screen());
            Assert.Equal("0911111111", (string)M(Arc[1])["Phone"]);
        }

        [Fact]
        public void PassportPreRegistrationOpensItsWebPageFromThenOn()
        {
            Server ??= RemitServer.Server.Start(0);
            // Outside Taiwan the landing page offers passport pre-registration instead of sign-up.
            Server.Store.TaiwanIP = false;
            host = Start();
            See("(LangPage)");
            host.Tap(Flag[1]);
            See("(ExchangePrePage)");
            Press("RegisterCommand");
            See("(ScanPassportPage)");
            Press("NextCommand");
            See("Silahkan upload Passport Depan");
            Answer();
            Camera("1", "PassportFront");
            See("(ScanPassportPage)");
            Camera("3", "PassportAndPeople");
            See("(ScanPassportPage)");
            Press("NextCommand");
            See("(PreRegisterPage)");
            // The first entry is skipped; name and passport number go into the next two.
            Fill(null, "SITI AMINAH", "C1234567");
            Press("NextCommand");
            See("Silahkan untuk tanda tangan");
            Answer();
            Sign();
            Press("NextCommand");
            Answer();
            var site = "web: " + Server.BaseUrl + "pre-register";
            See(site);
            // The pre-register URL must serve the PreDone message.
            Assert.Contains(Server.Store.Message("PreDone", 1), new System.Net.Http.HttpClient().GetStringAsync(AppData.PreRegisterUrl).Result);
            var p = Server.Store.PreMembers["C1234567"];
            Assert.Equal("SITI AMINAH", (string)p["MemberName"]);
            foreach (var k in new[] { "PassportImageUrl", "PassportAndPeopleImageUrl", "SignImageUrl" })
                Assert.True(blobs.Container.GetBlobClient((string)p[k]).Exists().Value, k);
            // The device is recorded, so after a restart the app opens the same web page.
            Assert.Contains(AppData.DeviceID, Server.Store.PreRegisteredDevices);
            host = Start();
            See(site);
        }
    }
}
