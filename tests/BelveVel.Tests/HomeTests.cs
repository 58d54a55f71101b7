/*
 * End-to-end tests of the logged-in home flow on the phone host: menu, banners and logout, unread
 * badges, profile updates with ARC photos, and document uploads asked for at login or at start.
 * Each test logs in through LogIn, which restarts the host and may tap a flavour flag. It then
 * checks the screen text, the server store's member record through M, and the stored photos or
 * blob containers. The constructor clears AppData.member before every test. Shoot and HasPhotos
 * pair taking a photo on the camera pages with checking that it reached the store.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;

namespace BelveVel.Tests
{
    public class HomeTests : PhoneTest
    {
        // A new app process holds no photos in memory.
        public HomeTests() => AppData.member = null;

        // (Re)starts the phone, picks the flavour on a first start and logs in; the login page is typed into once its banner is in.
        void LogIn(string arc, int lang, string next = "(MainPage)")
        {
            // host is reassigned on each call, so any LogIn or Start later in the same test drives
            // a fresh host.
            host = Start();
            // Waits until either the language page or the rate text is on screen and no loading
            // marker is left; which one appears depends on whether a flavour was already chosen.
            Assert.True(host.WaitFor(() => host.Screen() is var s && (s.Contains("(LangPage)") || s.Contains("1 NTD")) && !s.Contains("-- loading")), host.Screen());
            if (host.Screen().Contains("(LangPage)")) host.Tap(Flag[lang]);
            See("1 NTD");
            // Clearing both banner values on the loop lets the wait below tell that the login page
            // loaded its banner anew, not that a value was left over from an earlier page.
            host.Loop.Invoke(() => AppData.DefaultBannerUrl = AppData.DefaultBannerLocationPath = null);
            host.Tap(Enter[lang]);
            See("(LoginPage)");
            // Typing before DefaultBannerLocationPath is set again would race the banner load that
            // must finish first.
            Assert.True(host.WaitFor(() => AppData.DefaultBannerLocationPath != null), host.Screen());
            host.Type(Arc[lang], arc);
            host.Type(Pw[lang], "pass1234");
            host.Tap(Go[lang]);
            See(next);
        }

        /// <summary>
        /// Keys are built as the account, a slash and the photo name, so all three ARC photos of
        /// that member must be in the store and start with byte 0x89.
        /// </summary>
        void HasPhotos(string arc) => Assert.All(new[] { "ARCFrontImage", "ARCBackImage", "ARCAndPeopleImage" }, k => Assert.Equal(0x89, Server.Store.Photos[arc + "/" + k][0]));

        // Shoots a photo on the flavour's camera page and confirms it on the preview.
        void Shoot(string tile, string camera, string ok = "camera_ok2_indo")
        {
            // tile opens the photo slot, camera picks the camera source and ok confirms on the
            // preview; ok differs by flavour, as the Philippine test passes its own name.
            host.Tap(tile);
            host.Tap(camera);
            See("(CameraPage)");
            host.Tap("camera_button");
            See("(CameraPreviewPage)");
            host.Tap(ok);
        }

        [Fact]
        public void HomeMenuBannersAndLogout()
        {
            LogIn("A800000001", 1);
            // The binding context is read on the host loop and cast to the Indonesian view model,
            // so this test only fits the flavour chosen by lang 1.
            var vm = host.Loop.Invoke(() => (ViewModels.New.Indonesia.MainPageViewModel)host.CurrentPage.BindingContext);
            // Waits for two articles that each have a background image, since the next tap uses
            // the second article's image as its target.
            Assert.True(host.WaitFor(() => vm.Articles.Count == 2 && vm.Articles.All(a => a.BackgroundImage != "")), host.Screen());
            host.Tap(vm.Articles[1].BackgroundImage);
            See("web: https://app.example/promo/idr-2");
            host.Back();
            host.Tap("Perbarui Data");
            See("Ubah Data Diri");
            // The send tile must be hidden while the update page is open and must come back after
            // leaving it.
            Assert.DoesNotContain("Kirim Uang", host.Screen());
            host.Tap("Kembali");
            See("Kirim Uang");
            host.Tap("Keluar");
            // Declining the logout prompt must leave the home page in place; only accepting ends
            // the login, shown by a LoginStatus of 0.
            Answer("Apakah anda yakin ingin keluar?", "Tidak");
            Assert.Contains("Kirim Uang", host.Screen());
            host.Tap("Keluar");
            Answer("Apakah anda yakin ingin keluar?", "Ya");
            See("(ExchangePage)");
            Assert.Equal(0, AppData.LoginStatus);
        }

        [Fact]
        public void PhilippinesHomeWarnsAndLogoutEndsTheServerSession()
        {
            // A server started here replaces Server before the member record is edited, so the
            // status and token changes below apply to this run.
            Server = RemitServer.Server.Start(0);
            // Status 1 makes the home page show the under-review warning that is answered below.
            M("B800000001")["Status"] = 1;
            LogIn("B800000001", 3, "Send Money");
            Answer("Your account is under review");
            var token = AppData.LoginToken;
            // Changing the server's token makes the first logout fail as a session opened
            // elsewhere, and the member stays on the home page.
            M("B800000001")["LoginToken"] = "signed-in-elsewhere";
            host.Tap("Logout");
            Answer("Are you sure you want to log out?", "Yes");
            Answer("Please log in again with your password");
            Assert.Contains("Send Money", host.Screen());
            // Restoring the saved token lets the second logout succeed; the server then clears its
            // token, and the app must hold a token other than the saved one.
            M("B800000001")["LoginToken"] = token;
            host.Tap("Logout");
            Answer("Are you sure you want to log out?", "Yes");
            See("(ExchangePage)");
            Assert.Null(M("B800000001")["LoginToken"]);
            Assert.NotEqual(token, AppData.LoginToken);
        }

        [Fact]
        public void UnreadBadgesRefreshFromTheServer()
        {
            LogIn("A900000001", 2);
            var m = M("A900000001");
            // Reads the messages badge from the server's menu. A badge of 0 shows an image and no
            // number, while 3 would show the line with 3 under the title.
            int n = (int)Server.Store.Menu(m).First(t => (string)t["Page"] == "VNDMessagesPage")["Badge"];
            See(n == 0 ? "Tin nhắn\n<img >" : $"Tin nhắn\n{n}\n");
            Server.Store.AddMessage(m, 1, "Ưu đãi", "Hôm nay miễn phí chuyển tiền");
            // One new message must raise the badge to n + 1 within 30 seconds without any tap, so
            // the home page must refresh the badge by itself.
            Assert.True(host.WaitFor(() => host.Screen().Contains($"Tin nhắn\n{n + 1}\n"), TimeSpan.FromSeconds(30)), host.Screen());
        }

        [Fact]
        public void ProfileTakesNewArcPhotosAndSavesTheChange()
        {
            LogIn("A800000001", 1);
            host.Tap("Data Saya");
            See("SITI AMINAH");
            // The front photo is taken alone; the back and people photos each raise the check of
            // the ARC data read from them, and that check is answered before going on.
            Shoot("front_old", "photo3");
            See("(UserPage)");
            Shoot("back_old", "photo1");
            Answer("Cek kembali data ARC yang terbaca");
            Shoot("people_old", "photo1");
            Answer("Cek kembali data ARC yang terbaca");
            host.Type("Passport", "C7654321");
            host.Type("datepicker", "2032-05-31");
            host.Tap("Konfirmasi pergantian data");
            See("Konfirmasi No HP");
            // The typed phone must be the member's own; the next test shows that a different one
            // is refused.
            host.Type("prompt", "0912345001");
            host.Answer("OK");
            Answer("Data anda berhasil diperbarui");
            See("Kirim Uang");
            var m = M("A800000001");
            // The saved record must hold the new expiry and passport and an UpdateStatus of 0.
            Assert.Equal(("2032-05-31", "C7654321", 0), ((string)m["ARC_Exprie"], (string)m["Passport"], (int)m["UpdateStatus"]));
            // The update also writes the app's device token into the member record.
            Assert.Equal((string)m["DeviceToken"], AppData.DeviceToken);
            HasPhotos("A800000001");
        }

        [Fact]
        public void ProfileUpdateNeedsEveryPhotoTheSamePhoneAndAValidExpiry()
        {
            LogIn("B800000001", 3);
            host.Tap("My Profile");
            See("MARIA SANTOS");
            host.Tap("Update");
            // Tapping Update with no photos must stop at the first missing one, the front.
            Answer("Please upload the front of your ARC");
            foreach (var side in new[] { "front_old", "back_old" })
            {
                host.Tap(side);
                // Front and back come from the gallery; only the people photo is taken with the
                // camera.
                host.Tap("gallery3");
            }
            Shoot("people_old", "photo3", "camera_ok2_ph");
            Answer("Please check the data read from your ARC");
            // Yesterday's date is an expired ARC, so the second update attempt is refused even
            // with the right phone.
            host.Type("datepicker", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            void Update(string phone, string answer)
            {
                host.Tap("Update");
                See("Input Phone number");
                host.Type("prompt", phone);
                host.Answer("OK");
                Answer(answer);
            }
            // The wrong phone is refused first, and the right phone then fails on the expiry;
            // neither attempt changes the record or stores any photo.
            Update("0912345009", "is not the same one");
            Update("0912345004", "The ARC expiry date has passed");
            Assert.Equal("2030-09-30", (string)M("B800000001")["ARC_Exprie"]);
            Assert.Empty(Server.Store.Photos);
            host.Tap("Back");
            See("Send Money");
        }

        [Fact]
        public void DocumentsAskedAtLoginAreUploadedBeforeTheNextLogin()
        {
            using var blobs = Azurite.Start();
            // This member is sent to the upload page at login instead of home.
            LogIn("A800000003", 1, "(UploadPhotoPage)");
            Answer("Silahkan upload ulang dokumen di bawah");
            // The front photo slot is not shown, so only the back and the signature are asked for,
            // matching the blob checks below.
            Assert.DoesNotContain("Foto ARC depan", host.Screen());
            Shoot("back_old", "a004c.png");
            Answer("Silahkan upload ulang dokumen di bawah");
            host.Tap("Tanda tangan di sini");
            host.Tap("Kirim");
            // A finished upload ends the session and goes back to the exchange page.
            Answer("Upload berhasil, silahkan masuk kembali");
            See("(ExchangePage)");
            var m = M("A800000003");
            Assert.Equal(0, (int)m["UploadPhotoStatus"]);
            Assert.Null(m["NeedPhotos"]);
            // Each uploaded document url must name an existing blob in the container, while the
            // front url stays null because it was never asked for.
            Assert.All(new[] { "ARCBackImageUrl", "SignImageUrl" }, k => Assert.True(blobs.Container.GetBlobClient((string)m[k]).Exists().Value, k));
            Assert.Null(m["ARCFrontImageUrl"]);
            // The final login must reach the home page, so no upload detour is left.
            LogIn("A800000003", 1);
        }

        [Fact]
        public void OlderFlowHomeIsTheTabbedPageWithTheMemberTab()
        {
            LogInRoot("A800000002");
            // The older flow shows a tabbed page rather than the single home page of the newer
            // flavours.
            See("tabs:");
            host.Tap("ข้อมูลสมาชิก");
            See("DEWI LESTARI");
            // Front and back are picked as images and the people photo is taken with the camera
            // before saving.
            host.Tap("front");
            host.Tap("圖片");
            host.Tap("back");
            host.Tap("圖片");
            host.Tap("people");
            host.Tap("拍照");
            Answer("ถ่ายรูปบัตรให้ชัดและครบทั้งใบ");
            host.Type("เบอร์โทรศัพท์", "0987001122");
            host.Tap("บันทึก");
            Answer("อัปเดตข้อมูลเรียบร้อยแล้ว");
            // Saving writes the new phone to the member record and all three photos to the store.
            Assert.Equal("0987001122", (string)M("A800000002")["Phone"]);
            HasPhotos("A800000002");
        }

        [Fact]
        public void DocumentsAskedAtStartAreCheckedBeforeTheyAreSent()
        {
            using var blobs = Azurite.Start();
            LogIn("A900000001", 2);
            var m = M("A900000001");
            // Setting UpdateMode and NeedPhotos on the server record is enough for the next start
            // to open the upload page without a new login.
            m["UpdateMode"] = "1";
            m["NeedPhotos"] = new JsonArray(1, 4);
            host = Start();
            Answer("Vui lòng tải lại các giấy tờ dưới đây");
            Assert.Contains("(UploadPhotoPage)", host.Screen());
            // Sending with nothing attached must name the missing front photo, and sending again
            // names the missing signature, before the upload goes through.
            host.Tap("Gửi");
            Answer("Xin tải mặt trước ảnh thẻ cư trú");
            host.Tap("front_old");
            host.Tap("a004p2.png");
            host.Tap("Gửi");
            Answer("Xin ký tên tiếng Việt");
            host.Tap("Ký tên tại đây");
            host.Tap("Gửi");
            Answer("Tải lên thành công");
            See("(ExchangePage)");
            // A finished upload clears UpdateMode, so the restart after it shows the rate page and
            // no upload prompt.
            Assert.Null(m["UpdateMode"]);
            Assert.All(new[] { "ARCFrontImageUrl", "SignImageUrl" }, k => Assert.True(blobs.Container.GetBlobClient((string)m[k]).Exists().Value, k));
            host = Start();
            See("1 NTD");
        }
    }
}
