/*
 * Tests that drive the app through its payment flows as a user would, against RemitServer's
 * in-memory store, and check both the screen and the stored rows. Most tests seed orders with
 * Order, log in through PhoneTest's LogIn or LogInRoot, then tap and wait on screen text. Order,
 * M, See and Answer share the one Server; the rows handed back are the store's own objects, so
 * setting a field in a test changes what the app fetches next. AtMarket skips the order form by
 * navigating straight to a market page, and Web fetches whatever the web view points at.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;

namespace BelveVel.Tests
{
    /// <summary>
    /// Runs after PhoneTest's setup, so each test has its own data directory; the server is started
    /// by whichever of Order or LogIn comes first.
    /// </summary>
    public class PayTests : PhoneTest
    {
        // The back office's order row for the member, in the given status.
        JsonObject Order(string arc, int status, int amount, string recipient, int payment = 2)
        {
            // Tests seed orders before logging in, so the server may not exist yet; Start later
            // reuses it through the same ??=.
            Server ??= RemitServer.Server.Start(0);
            // The store is shared with the server's request handling, so the row is numbered and
            // inserted under its lock.
            lock (Server.Store)
            {
                var orders = Server.Store.Orders;
                // With no orders yet this gives "BV" plus today's yyMMdd plus "00001"; the
                // initializer runs before the indexer assignment, so Count inside it still
                // excludes this row and id is also 1.
                string no = $"BV{DateTime.Now:yyMMdd}{orders.Count + 1:D5}";
                // The assignment's value is the new row itself, which the tests keep and change to
                // steer the server.
                return orders[no] = new JsonObject
                {
                    ["OrderNo"] = no, ["id"] = orders.Count + 1, ["member_id"] = (int)M(arc)["MemberID"], ["ARC"] = arc, ["StatusKey"] = status, ["PinCode"] = "P" + (123456700 + orders.Count),
                    ["ATMBankCode"] = "812", ["ATMBankAccount"] = "9527" + no.Substring(2), ["ExpireDate"] = DateTime.Now.AddDays(3).ToString("yyyy/MM/dd HH:mm"), ["CreateDate"] = DateTime.Now.AddMinutes(orders.Count).ToString("s"),
                    ["Amount"] = amount, ["ServiceCharge"] = 60, ["TotalAmount"] = amount + 60, ["Rate"] = 520.5, ["TransferAmount"] = amount * 520.5, ["Currency"] = "IDR",
                    ["PaymentType"] = payment, ["RecipientId"] = 7, ["RecipientName"] = recipient, ["BankName"] = "BANK BRI", ["BankAccount"] = "0123456789", ["ATMBankName"] = "台新銀行"
                };
            }
        }

        /// <summary>
        /// Links, changes the password of, and unlinks the Syralor account for an
        /// Indonesian-flavour member (language 1), checking the member row after each step.
        /// </summary>
        [Fact]
        public void MemberLinksAndUnlinksASyralorBankAccount()
        {
            LogIn(1, "A800000001");
            host.Tap("eDDA");
            See("Pilih cara bayar");
            host.Tap("edda_syralor_bank_account_indo");
            See("(EddaLinkBankAccountPage)");
            host.Tap("edda_link_bank_button_indo");
            See("[Account 700100067890]");
            host.Tap("Account 700100067890");
            See("[Back to BelveVel]");
            host.Tap("Back to BelveVel");
            See("Kirim Uang");
            Assert.Equal("700100067890", (string)M("A800000001")["Syralor"]["Account"]);
            host.Tap("eDDA");
            See("Pilih cara bayar");
            host.Tap("edda_syralor_bank_account_indo");
            See("700100067890");
            host.Tap("edda_change_button_indo");
            See("Change the payment password of account 700100067890");
            host.Tap("Confirm");
            See("[Back to BelveVel]");
            // The password change is expected to send an SMS to the member's phone that carries
            // the password now stored in the row.
            Assert.Equal(("0912345001", "Syralor: " + M("A800000001")["Syralor"]["Password"]), (Server.Store.SmsTexts.Last().Key, Server.Store.SmsTexts.Last().Value));
            host.Tap("Back to BelveVel");
            See("Kirim Uang");
            host.Tap("eDDA");
            See("Pilih cara bayar");
            host.Tap("edda_syralor_bank_account_indo");
            See("700100067890");
            host.Tap("edda_remove_button_indo");
            See("Rekening bank telah diputuskan");
            Assert.Null(M("A800000001")["Syralor"]);
        }

        [Fact]
        public void MemberPaysAnOrderFromTheLinkedAccount()
        {
            // Status 0 is an unpaid order, the only kind this flow pays.
            var o = Order("A800000001", 0, 1000, "BUDI SANTOSO");
            LogIn(1, "A800000001");
            AtMarket(o, "IDRMarketPage");
            See("(MarketPage)");
            host.Tap("edda_syralor_pay_icon_indo");
            // With no Syralor link the pay icon only raises an alert; the link is then written
            // straight into the member row instead of through the bank pages.
            Answer("Belum ada rekening bank yang terhubung");
            M("A800000001")["Syralor"] = new JsonObject { ["Account"] = "700100012345" };
            host.Tap("edda_syralor_pay_icon_indo");
            // 1060 is the row's TotalAmount: the amount of 1000 plus the fixed service charge of
            // 60.
            See($"Pay order {o["OrderNo"]}: NT$ 1060 from account 700100012345");
            host.Tap("Pay");
            See("[Back to BelveVel]");
            host.Tap("Back to BelveVel");
            See("Kirim Uang");
            // Paying moves the row to status 1 and records the linked account it was paid from.
            Assert.Equal((1, "eDDA 700100012345"), ((int)o["StatusKey"], (string)o["PaidBy"]));
        }

        [Fact]
        public void BankStepsCancelledOrRefusedLeaveTheLinkAsItWas()
        {
            // This member's login raises a notice page, confirmed with the given button before the
            // home page shows.
            LogIn(1, "A800000002", "Konfirmasi");
            host.Tap("eDDA");
            See("Pilih cara bayar");
            host.Tap("edda_syralor_bank_account_indo");
            See("(EddaLinkBankAccountPage)");
            host.Tap("edda_link_bank_button_indo");
            See("[Cancel]");
            // Before the user cancels, the bank page must offer no account to choose.
            Assert.DoesNotContain("[Account", host.Screen());
            host.Tap("Cancel");
            See("Cancelled");
            host.Tap("Back to BelveVel");
            See("(EddaLinkBankAccountPage)");
            Assert.Null(M("A800000002")["Syralor"]);
            // Seeding a link and retrying shows the already-linked message instead of the bank
            // page.
            M("A800000002")["Syralor"] = new JsonObject { ["Account"] = "700200099999" };
            host.Tap("edda_link_bank_button_indo");
            See("Rekening bank sudah terhubung");
        }

        // The order page's last step: the order the server booked becomes the app's order and the market page opens.
        void AtMarket(JsonObject o, string page) => host.Loop.Invoke(() =>
        {
            // Runs on the UI loop because AppData and the pages belong to it; only the fields the
            // market page reads are copied.
            AppData.Order = new BelveVel.Models.Order { OrderNo = (string)o["OrderNo"], PinCode = (string)o["PinCode"], TotalAmount = (int)o["TotalAmount"], ATMBankCode = (string)o["ATMBankCode"], ATMBankAccount = (string)o["ATMBankAccount"] };
            // The navigation task is not awaited; callers wait on the screen with See instead.
            Prism.Navigation.Xaml.Navigation.GetNavigationService(host.CurrentPage).NavigateAsync(page);
        });

        // What the page's web view loads: the payment provider's page (RemitServer), fetched as the phone would.
        string Web()
        {
            // Takes the first screen line starting with "web: " and drops those five characters to
            // get the URL; First throws if no web view is shown.
            var url = host.Screen().Split('\n').First(l => l.StartsWith("web: ")).Substring(5);
            using var http = new System.Net.Http.HttpClient();
            // Blocks on the request, since the tests are synchronous.
            return http.GetStringAsync(url).Result;
        }

        /// <summary>
        /// True while the activity's window has the Secure flag, which keeps its contents out of
        /// screenshots; the barcode pages are expected to set it.
        /// </summary>
        bool Locked => host.Loop.Invoke(() => host.Activity.Window.Attributes.Flags.HasFlag(Android.Views.WindowManagerFlags.Secure));

        [Fact]
        public void MemberGetsTheStorePinCodeAndBarcodeForTheOrder()
        {
            LogIn(1, "A800000001");
            host.Tap("Kirim Uang");
            See("tidak boleh lebih dari");
            // Orders here go through the whole app form, so the row is found afterwards by the
            // number the app stored.
            host.Type("input1", "1000");
            host.Tap("Lanjut");
            host.Answer("Ya");
            See("BUDI SANTOSO");
            host.Tap("BUDI SANTOSO");
            See("(OrderPage)");
            host.Tap("Kirim");
            host.Answer("Ya");
            Answer("No Hp anda 0912345001");
            See("(MarketPage)");
            var o = Server.Store.Orders[AppData.Order.OrderNo];
            host.Tap("d003.png");
            See($"{o["PinCode"]}");
            // 1000 plus the 60 charge, as the page shows it in yuan.
            Assert.Contains("1060元", host.Screen());
            // Showing the pin code is expected to stamp the row with PincodeAt.
            Assert.NotNull(o["PincodeAt"]);
            Assert.False(Locked);
            host.Tap("Bayar pakai Barcode");
            See("Barcode Pembayaran");
            Assert.True(Locked);
            Assert.Contains($"/barcode2?no={o["OrderNo"]}", host.Screen());
            Assert.Contains("FamilyMart payment", Web());
            Assert.Contains($"Barcode 2: {o["PinCode"]}", Web());
            // Each Back leaves one page, so two presses return from the barcode to the market
            // page.
            host.Back();
            See("(PincodePage)");
            host.Back();
            See("(MarketPage)");
            host.Tap("atm");
            See("Bayar lewat ATM");
            Assert.Contains($"/pay/?no={o["OrderNo"]}", host.Screen());
            Assert.Contains($"Account {o["ATMBankAccount"]}", Web());
        }

        [Fact]
        public void VietnameseMemberGetsTheTransferQrCodeUntilTheOrderIsPaid()
        {
            // Language 2 is the Vietnamese flavour; AtMarket opens its own market page.
            var o = Order("A900000001", 0, 1140, "NGUYEN");
            LogIn(2, "A900000001");
            AtMarket(o, "VNDMarketPage");
            See("(MarketPage)");
            Assert.NotNull(o["PincodeAt"]);
            host.Tap("qrcode");
            See("(QRCodePage)");
            // Reads the QR page's image source through its binding context; the cast throws if the
            // source is not a data URL.
            var qr = host.Loop.Invoke(() => ((FFImageLoading.Forms.DataUrlImageSource)((dynamic)host.CurrentPage.BindingContext).ImageSource).DataUrl);
            // Checks only that the base64 payload after the data URL prefix starts with a fixed
            // 11-character sequence.
            Assert.Equal("iVBORw0KGgo", qr.Substring("data:image/png;base64,".Length, 11));
            // Marking the order paid while the QR page is open makes the return to the market page
            // report that the order can no longer change.
            o["StatusKey"] = 1;
            host.Back();
            See("Đơn hàng này không thể thay đổi nữa");
        }

        [Fact]
        public void OlderUiMemberSeesThePinCodeAndTheStoresGuide()
        {
            var o = Order("A800000001", 0, 1000, "BUDI SANTOSO");
            // LogInRoot sets ModelVersion 1 first, so the member lands on the tabbed home instead
            // of the flavour home.
            LogInRoot("A800000001");
            See("tabs:");
            // The older UI navigates by an absolute path under a NavigationPage, unlike the
            // flavour market pages.
            AtMarket(o, "/NavigationPage/MarketPage");
            See("== ชำระเงินที่ร้านสะดวกซื้อ (MarketPage)");
            See("เลือกร้านสะดวกซื้อที่จะชำระเงิน");
            host.Tap("d004.png");
            See((string)o["PinCode"]);
            Assert.Contains("1060元", host.Screen());
            host.Tap("seven");
            See("web: https://guide.example/7-eleven");
        }

        [Fact]
        public void MemberSeesTheirOrdersAndPaysOneAgain()
        {
            // Three orders in statuses 0, 1 and 3 show the three labels; the fourth belongs to
            // another member and must stay off the list.
            var fresh = Order("A800000001", 0, 1000, "BUDI SANTOSO");
            var paid = Order("A800000001", 1, 2000, "ANI WIJAYA");
            var done = Order("A800000001", 3, 3000, "RINA");
            Order("A800000002", 0, 4000, "OTHER");
            LogIn(1, "A800000001");
            host.Tap("Riwayat Transaksi");
            See($"- {fresh["OrderNo"]} | Belum dibayar");
            Assert.Contains($"- {paid["OrderNo"]} | Sudah dibayar", host.Screen());
            Assert.Contains($"- {done["OrderNo"]} | Selesai", host.Screen());
            Assert.DoesNotContain("OTHER", host.Screen());
            // The InProcess filter is expected to drop the unpaid order and keep the paid one.
            host.Tap("InProcess");
            Assert.DoesNotContain((string)fresh["OrderNo"], host.Screen());
            Assert.Contains((string)paid["OrderNo"], host.Screen());
            // The list goes back to All before the barcode button is tapped.
            host.Tap("All");
            host.Tap("barcode_button1");
            See("(BarcodePage)");
            Assert.True(Locked);
            Assert.Contains($"/barcode?id={fresh["OrderNo"]}", host.Screen());
            // The barcode page for the unpaid order shows its pin code and the 1060 total.
            Assert.Contains($"Pay code {fresh["PinCode"]}", Web());
            Assert.Contains("Amount NT$ 1060", Web());
        }

        [Fact]
        public void OrderFollowUpsShowTheAtmAccountAndAskCustomerService()
        {
            var fresh = Order("A800000001", 0, 1000, "BUDI SANTOSO");
            LogIn(1, "A800000001");
            host.Tap("Riwayat Transaksi");
            See((string)fresh["OrderNo"]);
            host.Tap("atm_button1");
            See("Bayar lewat ATM");
            Assert.Contains($"Account {fresh["ATMBankAccount"]}", Web());
            host.Back();
            See((string)fresh["OrderNo"]);
            host.Tap("chat1");
            See("(CustomerChatPage)");
            // Opening the chat is expected to post a message naming the order, found among the
            // messages of every chat document.
            Assert.Contains(Server.Store.ChatDocs.SelectMany(d => Server.Store.ChatMessages(d)), c => ((string)c["message"] ?? "").Contains((string)fresh["OrderNo"]));
            // Moving the creation time three hours back is expected to remove the ATM button once
            // the list reloads on return, so the test waits rather than checking at once.
            fresh["CreateDate"] = DateTime.Now.AddHours(-3).ToString("s");
            host.Back();
            See("(OrderListPage)");
            Assert.True(host.WaitFor(() => !host.Screen().Contains("atm_button1")), host.Screen());
        }

        [Fact]
        public void AnOrderHeldForTheRecipientIsFixedFromTheList()
        {
            var o = Order("A800000001", 0, 1000, "BUDI SANTOS");
            // Pointing at recipient 1 and setting FixStatus 1 marks the order as held for its
            // recipient; such a card shows fixuser1 and no barcode button.
            o["RecipientId"] = 1;
            o["FixStatus"] = 1;
            LogIn(1, "A800000001");
            host.Tap("Riwayat Transaksi");
            See("fixuser1");
            Assert.DoesNotContain("barcode_button1", host.Screen());
            host.Tap("fixuser1");
            See("(AddRecipientPage)");
            // The recipient form fills in asynchronously, so the test waits for the old account
            // before typing the new one.
            Assert.True(host.WaitFor(() => host.Screen().Contains(": 0123456789")), host.Screen());
            host.Type("bankAccount", "0123456780");
            host.Tap("Lanjut");
            See("barcode_button1");
            // Only the account is typed, yet the row is expected to take the name BUDI SANTOSO,
            // lose its hold (FixStatus 0) and get the new account.
            Assert.Equal(("BUDI SANTOSO", "0123456780", 0), ((string)o["RecipientName"], (string)o["BankAccount"], (int)o["FixStatus"]));
        }

        [Fact]
        public void PhilippineMemberEditsTheRecipientOfAnOrderNotYetSent()
        {
            // Language 3 is the Philippine flavour; payment type 1 is passed, and RecipientID and
            // Address are the fields its edit form shows.
            var o = Order("B800000001", 0, 1000, "JUAN CRUZ", 1);
            o["RecipientID"] = "ID-1";
            o["Address"] = "Cebu";
            LogIn(3, "B800000001");
            host.Tap("Transactions");
            See("JUAN CRUZ");
            host.Tap("Edit");
            See("(OrderEditPage)");
            Assert.True(host.WaitFor(() => host.Screen().Contains("entry #RecipientName \"\": JUAN CRUZ")), host.Screen());
            host.Type("RecipientName", "JUAN DELA CRUZ");
            host.Type("Address", "Manila");
            host.Tap("Update");
            Answer("The details are correct", "Yes");
            See("JUAN DELA CRUZ");
            // RecipientID was not edited and must survive the update unchanged.
            Assert.Equal(("JUAN DELA CRUZ", "Manila", "ID-1"), ((string)o["RecipientName"], (string)o["Address"], (string)o["RecipientID"]));
            host.Tap("Edit");
            Assert.True(host.WaitFor(() => host.Screen().Contains("entry #RecipientName \"\": JUAN DELA CRUZ")), host.Screen());
            // Status 2 is set while the form is open, so the next update is refused and the row
            // keeps the earlier name.
            o["StatusKey"] = 2;
            host.Type("RecipientName", "PEDRO");
            host.Tap("Update");
            host.Answer("Yes");
            See("This order can no longer be changed");
            Assert.Equal("JUAN DELA CRUZ", (string)o["RecipientName"]);
        }

        [Fact]
        public void OlderUiMemberCancelsAnUnpaidOrder()
        {
            // Two unpaid orders and one paid one give exactly two cancel buttons.
            var older = Order("A800000001", 0, 500, "RINA");
            Order("A800000001", 1, 2000, "ANI WIJAYA");
            var fresh = Order("A800000001", 0, 1000, "BUDI SANTOSO");
            LogInRoot("A800000001");
            See("tabs:");
            host.Tap("ประวัติการทำรายการ");
            See("[ยกเลิก]");
            Assert.Equal(2, host.Screen().Split("[ยกเลิก]").Length - 1);
            // The list is newest first, so the first cancel button belongs to fresh.
            host.Tap("ยกเลิก");
            See("- Dibatalkan");
            // A cancelled order has status -1.
            Assert.Equal(-1, (int)fresh["StatusKey"]);
            // After the cancel, only RINA's older unpaid order still offers the button.
            Assert.Contains("RINA", Assert.Single(host.Screen().Split('\n'), l => l.Contains("[ยกเลิก]")));
            // Marking it paid behind the app's back makes the second cancel fail and leaves the
            // row's status at 1.
            older["StatusKey"] = 1;
            host.Tap("ยกเลิก");
            See("Pesanan ini tidak dapat diubah lagi");
            Assert.Equal(1, (int)older["StatusKey"]);
        }

        [Fact]
        public void VietnameseOrderListShowsEachStateAndItsFollowUps()
        {
            var fresh = Order("A900000001", 0, 1000, "NGUYEN");
            Order("A900000001", 1, 2000, "TRAN");
            LogIn(2, "A900000001");
            host.Tap("Lịch sử giao dịch");
            // The order number appears in its card's code line, between separators.
            See($"Mã đơn: | {fresh["OrderNo"]} | ");
            // Each card's status line, newest first: the paid, the new, then the seeded one held for its name and the finished one.
            Assert.Equal(new[] { "order_line_Paid_vn", "order_line_new_vn", "order_line_Paid_vn", "order_line_done_vn" }, host.Loop.Invoke(() =>
                ((Xamarin.Forms.ITemplatedItemsView<Xamarin.Forms.Cell>)host.CurrentPage.FindByName("MyListView1")).TemplatedItems.Cast<Xamarin.Forms.ViewCell>()
                .SelectMany(c => All(c.View)).OfType<Xamarin.Forms.Image>().Select(i => (i.Source as Xamarin.Forms.FileImageSource)?.File).Where(f => f?.StartsWith("order_line") == true).ToArray()));
            // The held card is marked by the fixuser2 image.
            Assert.Contains("<img fixuser2>", host.Screen());
            host.Tap("barcode_button2");
            See("(BarcodePage)");
            // This flavour's barcode URL passes the order number as no, where the Indonesian order
            // list uses id.
            Assert.Contains($"/barcode?no={fresh["OrderNo"]}", host.Screen());
        }
    }
}
