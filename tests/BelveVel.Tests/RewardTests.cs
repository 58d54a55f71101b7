/*
 * Covers messages, push notifications, deep links, points, gifts, coupons, invite sharing and
 * Facebook receipt sharing on the logged-in app. Pushes are injected through
 * FirebaseMessaging.Deliver, links through a new intent on the running activity, and results are
 * read from recording fakes (posted notifications, shares, launcher and share-dialog lists) and
 * from the server store's events and records. Many tests change store records directly between
 * taps to make the app hit a server refusal. The static routing and sharing fields of AppData are
 * reset in the constructor because tests assert on them.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.App;
using Android.App.Job;
using Android.Content;
using AndroidHost;
using BelveVel.Models;
using Firebase.Messaging;
using Plugin.Share;
using Xamarin.Facebook.Share.Widget;
using Application = Xamarin.Forms.Application;

namespace BelveVel.Tests
{
    public class RewardTests : PhoneTest
    {
        public RewardTests()
        {
            // A link, push or share may set these static fields; clearing them keeps one test's
            // value from reaching the next.
            AppData.ShowPage = AppData.Route = AppData.ShareInfoText = AppData.ShareInfoImageUrl = null;
            AppData.ClickTo = 0;
            AppData.LoginErrorCount = null;
        }

        // (Re)starts the phone and opens the flavour's login page, choosing the language on a first start.
        void Open(int lang)
        {
            host = Start();
            // On a restart the app may show the language page or go straight to the landing page,
            // so either is awaited with no loading dialog.
            Assert.True(host.WaitFor(() => host.Screen() is var s && (s.Contains("(LangPage)") || s.Contains("1 NTD")) && !s.Contains("-- loading")), host.Screen());
            // The language is chosen only when the app asks for it, that is on a first start.
            if (host.Screen().Contains("(LangPage)")) host.Tap(Flag[lang]);
            See("1 NTD");
            OpenLogin(host, () => host.Tap(Enter[lang]));
        }

        void LogIn(string arc, int lang, string next = "(MainPage)")
        {
            Open(lang);
            host.Type(Arc[lang], arc);
            host.Type(Pw[lang], "pass1234");
            host.Tap(Go[lang]);
            See(next);
        }

        /// <summary>
        /// Takes a snapshot of the event list and matches event name, token and this device.
        /// </summary>
        bool Event(string name, string token) => Server.Store.MessageEvents.ToList().Any(e => (string)e["Event"] == name && (string)e["Token"] == token && (string)e["DeviceID"] == AppData.DeviceID);

        Notification Push(params string[] pairs)
        {
            // The count is taken before delivery, so the wait below only passes for a notification
            // posted by this push.
            int n = NotificationManager.Posted.Count;
            var b = new Android.OS.Bundle();
            // Pairs are key then value: ("token", "M3") puts token=M3 in the message bundle.
            for (int i = 0; i < pairs.Length; i += 2) b.PutString(pairs[i], pairs[i + 1]);
            FirebaseMessaging.Deliver(new RemoteMessage(b));
            Assert.True(host.WaitFor(() => NotificationManager.Posted.Count > n), host.Screen());
            return NotificationManager.Posted.Last();
        }

        // The system hands a tapped link to the running MainActivity.
        void View(string link) => host.Loop.Invoke(() => host.Activity.PerformNewIntent(new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse(link) }));

        string Shared(Action share)
        {
            // The action's share is the first one past n, and its text is returned.
            int n = CrossShare.Shared.Count;
            share();
            Assert.True(host.WaitFor(() => CrossShare.Shared.Count > n), host.Screen());
            return CrossShare.Shared.Last().Text;
        }

        // An order as the back office books it.
        JsonObject Order(string arc, JsonObject o)
        {
            // Number and id both come from the order count before insertion: with 3 orders the new
            // one is BV900004 with id 900004.
            string no = "BV" + (900001 + Server.Store.Orders.Count);
            o["OrderNo"] = no;
            o["id"] = 900001 + Server.Store.Orders.Count;
            o["ARC"] = arc;
            o["CreateDate"] = DateTime.Now.ToString("s");
            // Status 0 unless the caller set one.
            o["StatusKey"] ??= 0;
            // The same object is stored and returned, so later changes to it show in the store.
            return Server.Store.Orders[no] = o;
        }

        [Fact]
        public void MessagesAreMarkedReadAndAPromoLeadsToSending()
        {
            LogIn("A800000001", 1);
            host.Tap("Pesan");
            See("Selamat datang");
            host.Tap("Selamat datang");
            Answer("-- alert: Selamat datang --\nTerima kasih sudah bergabung dengan BelveVel");
            // Reading the message records "1:1" in the member's ReadMessages.
            Assert.True(host.WaitFor(() => M("A800000001")["ReadMessages"]?.AsArray().Any(n => (string)n == "1:1") == true));
            host.Tap("Aktivitas");
            See("Promo biaya kirim");
            host.Tap("Promo biaya kirim");
            See("(RatePage)");
            // The promo tap records a Promo event with id 7 before the rate page opens.
            Assert.Contains(Server.Store.MessageEvents, e => (string)e["Event"] == "Promo" && (int)e["PromoId"] == 7 && (string)e["ARC"] == "A800000001");
            Assert.Equal(2, Server.Store.Unread(M("A800000001")));
        }

        [Fact]
        public void LinksOpenInTheLauncherAndOtherMessagesAsTheirServerPage()
        {
            LogIn("A900000001", 2);
            host.Tap("Tin nhắn");
            See("Giờ phục vụ");
            host.Tap("Thông báo");
            See("Tỷ giá hôm nay");
            host.Tap("Tỷ giá hôm nay");
            // A link message opens in the launcher, not in the app.
            Assert.True(host.WaitFor(() => Xamarin.Essentials.Launcher.Opened.Contains(new Uri("https://www.example.com/tygia"))), host.Screen());
            host.Tap("Cá nhân");
            See("Giờ phục vụ");
            host.Tap("Giờ phục vụ");
            // Other messages open the server's page for that message, addressed by login token, id
            // and type.
            var page = $"{Server.BaseUrl}page/message/{AppData.LoginToken}?id=6&type=1";
            See("web: " + page);
            using var http = new HttpClient();
            // The page is HTML-decoded before the Vietnamese text is searched.
            Assert.Contains("Chăm sóc khách hàng mở cửa 09:00-21:00 mỗi ngày", System.Net.WebUtility.HtmlDecode(http.GetStringAsync(page).Result));
        }

        [Fact]
        public void TappedPushOpensTheMessagesOnceLoggedIn()
        {
            Open(1);
            var note = Push("gcm.n.title", "Kurs hari ini", "gcm.n.body", "Kurs IDR naik, kirim sekarang", "token", "M3");
            // The notification shows "title: body".
            Assert.Equal("Kurs hari ini: Kurs IDR naik, kirim sekarang", note.ToString());
            Assert.True(Event("Receive", "M3"));
            host.Loop.Invoke(() => note.ContentIntent.Send());
            // Tapping it records a Click event and sets ClickTo to 1 while the member is still
            // logged out.
            Assert.True(host.WaitFor(() => Event("Click", "M3") && AppData.ClickTo == 1), host.Screen());
            host.Type(Arc[1], "A800000001");
            host.Type(Pw[1], "pass1234");
            host.Tap(Go[1]);
            // After login the app goes to the messages the push pointed to, and only one Click
            // event exists.
            See("(MessagesPage)");
            See("Info jam layanan");
            Assert.Single(Server.Store.MessageEvents.ToList(), e => (string)e["Event"] == "Click" && (string)e["Token"] == "M3");
        }

        [Fact]
        public void BackgroundPollShowsNewMessagesOnceAndNewTokensAreRegistered()
        {
            LogIn("A800000001", 1);
            string Code() => Server.Store.PushTokens.TryGetValue(AppData.DeviceID, out var t) ? (string)t["push_code"] : null;
            // Waits until the server holds this device's push code and it matches AppData.
            Assert.True(host.WaitFor(() => Code() == AppData.PushCode && AppData.PushCode != null));
            var old = AppData.PushCode;
            FirebaseMessaging.Instance.RefreshToken();
            // A refreshed token must be registered anew for the device and copied to the member.
            Assert.True(host.WaitFor(() => Code() == AppData.PushCode && AppData.PushCode != old));
            Assert.Equal(AppData.PushCode, (string)M("A800000001")["PushCode"]);

            var x = Server.Store.AddMessage(M("A800000001"), 1, "Transfer selesai", "Uang anda sudah sampai");
            int n = NotificationManager.Posted.Count;
            ((JobScheduler)host.Activity.GetSystemService(Context.JobSchedulerService)).RunScheduled();
            Assert.True(host.WaitFor(() => NotificationManager.Posted.Skip(n).Any(p => p.ToString() == "Transfer selesai: Uang anda sudah sampai")));
            Assert.True(host.WaitFor(() => Event("Receive", (string)x["token"])));
            // Once shown, the message is acknowledged with a Receive event and nothing is left
            // undelivered.
            Assert.True(host.WaitFor(() => !Server.Store.Undelivered(M("A800000001")).Any()));
        }

        [Fact]
        public void LinksAndPushTargetsWaitForTheLogin()
        {
            Open(1);
            View("https://app.example/invite?id=ID0002");
            View("https://app.example/route?id=IDRPointPage");
            // Before login the invite link sets the referrer and the route link sets the route.
            Assert.Equal(("ID0002", "IDRPointPage"), (AppData.ReferrerUrl, AppData.Route));
            host.Type(Arc[1], "A800000001");
            host.Type(Pw[1], "pass1234");
            host.Tap(Go[1]);
            See("(PointPage)");
            // Login follows the route to PointPage and clears it.
            Assert.Empty(AppData.Route);

            var note = Push("gcm.n.title", "Ajak teman", "gcm.n.body", "Dapat poin", "url", "ShareInfoPage");
            host.Loop.Invoke(() => note.ContentIntent.Send());
            // The push's page name is stored with the IDR prefix and opens on the next start.
            Assert.True(host.WaitFor(() => AppData.ShowPage == "IDRShareInfoPage"), host.Screen());
            host = Start();
            See("(ShareInfoPage)");
            Assert.True(host.WaitFor(() => AppData.ShareInfoText != null));
            Assert.Contains("https://app.example/invite?id=ID0001", Shared(() => host.Tap("Berbagi ke teman")));
            host = Start();
            // The start after that returns to the landing page, so the page is shown once.
            See("1 NTD");
        }

        [Fact]
        public void APushOrLinkTappedOnAClosedAppIsHandledOnceItStarts()
        {
            LogIn("A800000001", 1);
            // The process has ended: the system starts a new one with the notification's intent, then with a tapped link.
            Application.Current = null;
            // The new process starts with the notification's extras: url ShareInfoPage and source
            // 1.
            host = Host.Start(Server.BaseUrl, DataDir, new Intent().PutExtra("url", "ShareInfoPage").PutExtra("source", 1));
            See("(ShareInfoPage)");
            Application.Current = null;
            host = Host.Start(Server.BaseUrl, DataDir, new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse("https://app.example/invite?id=ID0003") });
            See("1 NTD");
            // The invite link's id becomes the referrer.
            Assert.Equal("ID0003", AppData.ReferrerUrl);
        }

        [Fact]
        public void PointsShowTheBalanceAndWhatOrdersDid()
        {
            LogIn("A800000001", 1);
            var m = M("A800000001");
            // The order with 60 points is added after login, so the member logs in again to load
            // it.
            var order = Server.Store.AddOrder(m, new JsonObject { ["Amount"] = 1000, ["ServiceCharge"] = 60, ["Point"] = 60, ["Currency"] = "IDR" });
            LogIn("A800000001", 1);
            host.Tap("Poin");
            See("| -60");
            var s = host.Screen();
            // Balance 940 is 300 + 500 + 200 earned minus the order's 60.
            Assert.Contains("entry #input2 \"\": 940", s);
            // The row for last year shows the store's LastYearPoints.
            Assert.Contains($"{DateTime.Today.Year - 1} Poin\nentry #input3 \"\": {Server.Store.LastYearPoints(m)}", s);
            Assert.Equal(new[] { "+300", "+500", "+200" }, s.Split('\n').Where(l => l.StartsWith("- ") && !l.Contains("-60")).Select(l => l.Split(" | ")[1]));
            Assert.Equal(940, Server.Store.PointLogs(m).Sum(l => (int)l["point"]));
            Assert.Contains(Server.Store.PointLogs(m), l => (string)l["log"] == (string)order["OrderNo"]);
        }

        [Fact]
        public void RedeemingAGiftTakesItsPointsOffTheServersBalance()
        {
            LogIn("A900000001", 2);
            host.Tap("Quà tặng");
            See("Thẻ cào 50k");
            host.Tap("Thẻ cào 50k");
            Answer("Bạn có muốn dùng 500 điểm thưởng để đổi 'Thẻ cào 50k' không?", "Yes");
            Answer("Tổng số điểm thưởng còn lại là: 500 điểm");
            var m = M("A900000001");
            // 1000 points minus 500 leaves 500, and the gift's stock drops to 19.
            Assert.Equal((500, 19), ((int)m["Point"], (int)Server.Store.Gifts.First(g => (string)g["title"] == "Thẻ cào 50k")["stock"]));
            // The gift's code arrives as a message to the member.
            Assert.Contains(Server.Store.MessagesOf(m, 1), x => (string)x["title"] == "Thẻ cào 50k" && ((string)x["content"]).Contains("Mã số của bạn"));
            host.Back();
            host.Tap("Điểm");
            See("| -500");
            Assert.Contains("entry #input2 \"\": 500", host.Screen());
        }

        [Fact]
        public void GiftsOutOfStockOrBeyondThePointsAreRefused()
        {
            LogIn("A800000001", 1);
            host.Tap("Hadiah");
            See("Payung BelveVel");
            host.Tap("Payung BelveVel");
            // Tapping Payung BelveVel opens no alert at all.
            Assert.DoesNotContain("-- alert", host.Screen());
            var m = M("A800000001");
            // Points are cut on the store, so the app's 300-point offer passes locally and the
            // server refuses it after Yes.
            m["Point"] = 100;
            host.Tap("Voucher Diskon 50 NT");
            Answer("Apa kamu ingin menukar poin 300 dengan Voucher Diskon 50 NT?", "Yes");
            Answer("Sisa poin anda tidak cukup untuk hadiah ini");
            Assert.Equal(100, (int)m["Point"]);
            // The refused redemption adds no coupon.
            Assert.Equal(2, Server.Store.CouponsOf(m).Count());
            // With 1000 points two 500-point redemptions bring the balance to 0.
            m["Point"] = 1000;
            host.Tap("Pulsa 50rb");
            Answer("menukar poin 500", "Yes");
            Answer("Total poin yang tersisa adalah 500 poin");
            See("Pulsa 50rb");
            host.Tap("Pulsa 50rb");
            Answer("menukar poin 500", "Yes");
            Answer("Total poin yang tersisa adalah 0 poin");
            See("Pulsa 50rb");
            host.Tap("Voucher Diskon 50 NT");
            // Now the app refuses before asking, with a different text than the server's.
            Answer("Poin anda tidak cukup");
            Assert.Equal(0, (int)m["Point"]);
        }

        [Fact]
        public void CouponCarriesItsDiscountIntoTheTransfer()
        {
            LogIn("A800000001", 1);
            host.Tap("Kupon");
            See("HEMAT50");
            // The expired LAMA30 is not listed among usable coupons.
            Assert.DoesNotContain("LAMA30", host.Screen());
            host.Tap("HEMAT50");
            See("(RatePage)");
            See("entry \"\": HEMAT50");
            Assert.Contains("entry \"10\": 10", host.Screen());
            host.Type("input1", "1000");
            // Typing 1000 makes the total 1010 with the fee of 10 shown earlier.
            See("entry \"1010\": 1010");
            // The coupon's id, 50 discount and code are carried into AppData for the transfer.
            Assert.Equal((1, (short?)50, "HEMAT50"), (AppData.MemberDiscountID, AppData.MemberDiscountPrice, AppData.MemberDiscountCode));
        }

        [Fact]
        public void ACouponUsedMeanwhileIsRefusedAndMovesToUsed()
        {
            LogIn("B800000001", 3);
            host.Tap("Coupons");
            See("SAVE50");
            Assert.DoesNotContain("OLD30", host.Screen());
            var save = Server.Store.CouponsOf(M("B800000001")).First(c => (string)c["discount_code"] == "SAVE50");
            // An order using SAVE50 is booked behind the app's back, so the coupon is used by the
            // time it is tapped.
            Order("B800000001", new JsonObject { ["Amount"] = 1000, ["ServiceCharge"] = 200, ["Discount"] = 50, ["Currency"] = "PHP", ["MemberDiscountID"] = (int)save["id"] });
            host.Tap("SAVE50");
            Answer("This coupon has been used");
            // The refused coupon leaves no discount id in AppData.
            Assert.Null(AppData.MemberDiscountID);
            host.Tap("Used");
            See("SAVE50");
            host.Tap("Expired");
            See("OLD30");
            // SAVE50 moves to Used and does not show under Expired.
            Assert.DoesNotContain("SAVE50", host.Screen());
        }

        [Fact]
        public void InviteSharesTheCodeAndTheServersLink()
        {
            LogIn("B800000001", 3);
            host.Tap("Invite Friends");
            See("PH0001");
            Assert.True(host.WaitFor(() => AppData.ShareInfoText != null));
            Assert.Equal("Send money home with BelveVel! Use my invite code PH0001 when you sign up: https://app.example/invite?id=PH0001", Shared(() => host.Tap("Shared")));
            // With the token gone the next share is refused and the member must log in again.
            M("B800000001").Remove("LoginToken");
            host.Tap("Shared");
            Answer("Please log in again with your password");
        }

        [Fact]
        public void InviteInfoOpenedAfterTheInvitePageSharesTheFilledText()
        {
            LogIn("A900000001", 2);
            host.Tap("Mời bạn bè");
            See("VN0001");
            Assert.True(host.WaitFor(() => AppData.ShareInfoText != null));
            var note = Push("gcm.n.title", "Mời bạn bè", "gcm.n.body", "Nhận điểm thưởng", "url", "ShareInfoPage");
            host.Loop.Invoke(() => note.ContentIntent.Send());
            // The push's page name gets the VND prefix.
            Assert.True(host.WaitFor(() => AppData.ShowPage == "VNDShareInfoPage"), host.Screen());
            host = Start();
            See("(ShareInfoPage)");
            // Waits until the {url} placeholder in the invite text is filled.
            Assert.True(host.WaitFor(() => !AppData.ShareInfoText.Contains("{url}")), AppData.ShareInfoText);
            Assert.Equal("Chuyển tiền về nhà với BelveVel! Nhập mã giới thiệu VN0001 khi đăng ký: https://app.example/invite?id=VN0001", Shared(() => host.Tap("Chia sẻ ngay")));
        }

        [Fact]
        public void DoneOrderSharesItsReceiptOnFacebook()
        {
            LogIn("A800000001", 1);
            // Status 3 puts the order among the done ones that offer a Facebook share.
            var o = Order("A800000001", new JsonObject
            {
                ["Amount"] = 1000, ["ServiceCharge"] = 60, ["TotalAmount"] = 1060, ["Rate"] = 520.5, ["TransferAmount"] = 520500.0, ["Currency"] = "IDR", ["PaymentType"] = 2,
                ["RecipientName"] = "BUDI SANTOSO", ["StatusKey"] = 3
            });
            host.Tap("Riwayat Transaksi");
            See((string)o["OrderNo"]);
            int n = ShareDialog.Shared.Count;
            host.Tap("fb_button1.png");
            Assert.True(host.WaitFor(() => ShareDialog.Shared.Count > n), host.Screen());
            var url = ShareDialog.Shared.Last();
            // The shared link is the server's receipt page for this order.
            Assert.Equal($"{Server.BaseUrl}fb/Receipt/{o["OrderNo"]}", url);
            using var http = new HttpClient();
            // The receipt reads order number, NTD amount, payout with currency, and recipient.
            Assert.Contains($"{o["OrderNo"]} - 1000 NTD - 520500 IDR - BUDI SANTOSO", http.GetStringAsync(url).Result);
            // With the order removed, the share fails with System Error and no new share is made.
            Server.Store.Orders.Remove((string)o["OrderNo"]);
            host.Tap("fb_button1.png");
            Answer("System Error");
            Assert.Equal(n + 1, ShareDialog.Shared.Count);
        }

        [Fact]
        public void OlderTabbedHomeSharesTheInviteCode()
        {
            Server = RemitServer.Server.Start(0);
            // MemberType 0 with ModelVersion 1 sends the member through re-consent to the older
            // login page and tabbed home.
            M("A800000001")["MemberType"] = 0;
            M("A800000001")["ModelVersion"] = 1;
            LogIn("A800000001", 1, "(ReConsentPage)");
            host.Tap("Setuju");
            See("(LoginPage)");
            host.Type("entryAccount", "A800000001");
            host.Type("entryPassword", "pass1234");
            host.Tap("buttonLogin");
            See("Ajak Teman");
            host.Tap("Ajak Teman");
            See("Kode undangan saya");
            Assert.Contains("entry \"\": ID0001", host.Screen());
            // The older home shares a shorter text without a link.
            Assert.Equal("Kirim uang ke rumah pakai BelveVel. Kode undangan saya: ID0001", Shared(() => host.Tap("Bagikan")));
        }
    }
}
