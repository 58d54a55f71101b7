/*
 * Exercises the payout choice, recipient list, add-recipient and name-fix flows by driving a
 * hosted phone UI and checking both what the screen shows and what the test server's store
 * records. Each test logs a member in, taps and types by visible text or element name, waits for
 * pages or alerts, then asserts on the static AppData fields and on the store's recipient and
 * order records. Some tests first start a new server and edit the member's JSON record so the app
 * takes a different branch. ToRecipients, ToVietnameseBankForm and LogInOlderUi carry the shared
 * steps up to a given page.
 */
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;

namespace BelveVel.Tests
{
    public class RecipientTests : PhoneTest
    {
        /// <summary>
        /// Label tables indexed by the same language number the tests pass to LogIn (1 Indonesian,
        /// 2 Vietnamese, 3 English for Philippine members); index 0 is never used here.
        /// </summary>
        static readonly string[] Next = { "", "Lanjut", "Tiếp tục", "Continue" }, Yes = { "", "Ya", "Có", "Yes" };

        /// <summary>
        /// AppData is static, so the order is cleared in the constructor and each test starts
        /// without one left over.
        /// </summary>
        public RecipientTests() => AppData.Order = null;

        /// <summary>
        /// Returns null when the member has no stored recipient of that name, which the delete and
        /// refusal tests use to prove nothing was saved.
        /// </summary>
        JsonObject Saved(string arc, string name) => Server.Store.RecipientsOf(M(arc)).FirstOrDefault(r => (string)r["name"] == name);

        // From the amount page, 1000 NTD on to the recipient list.
        void ToRecipients(int lang)
        {
            See("(RatePage)");
            host.Type("input1", "1000");
            host.Tap(Next[lang]);
            // The amount confirmation mentions 1000 NT and is accepted with that language's Yes
            // label.
            Answer("1000 NT", Yes[lang]);
            See("(RecipientPage)");
        }

        [Fact]
        public void PhilippinePayoutChoiceLeadsToTheAmountPage()
        {
            // A new server is started before the member record is changed, so the change is made
            // on that server's store.
            Server = RemitServer.Server.Start(0);
            // With CanIRemitFee at 0 the payout picker holds exactly the three remittance types
            // asserted below; the bill-payment test sets it to 1 and gets SSS.
            M("B800000001")["CanIRemitFee"] = 0;
            LogIn(3, "B800000001");
            host.Tap("Send Money");
            See("[CONFIRM]");
            host.Tap("CONFIRM");
            // CONFIRM with nothing chosen is refused with this prompt.
            Answer("Please Select PaymentType");
            // The picker's items are read on the host's loop, as every direct view access in these
            // tests is.
            var types = host.Loop.Invoke(() => ((Xamarin.Forms.Picker)host.CurrentPage.FindByName("PaymentType")).Items.ToList());
            Assert.Equal(new[] { "Cash Pick Up", "Bank Account", "GCash" }, types);
            host.Type("PaymentType", "GCash");
            host.Tap("CONFIRM");
            See("(RatePage)");
            // GCash is stored as payment type 7 with a 50000 limit.
            Assert.Equal((7, 50000), (AppData.PaymentType, AppData.MaxLimitPrice));
            // Going back to the payout page tries Cash Pick Up, which also needs a payout mode.
            host.Back();
            host.Type("PaymentType", "Cash Pick Up");
            host.Tap("CONFIRM");
            Answer("Please Select PaymentMode");
            host.Type("Location", "Cash at Home");
            host.Tap("CONFIRM");
            See("(RatePage)");
            // Cash Pick Up gives type 1 and "Cash at Home" gives mode 2; the limit stays 50000 and
            // the currency is PHP.
            Assert.Equal((1, 2, 50000, "PHP"), (AppData.PaymentType, AppData.PaymentMode, AppData.MaxLimitPrice, AppData.Currency));
        }

        [Fact]
        public void VietnamesePayoutChoiceSetsCurrencyRateAndType()
        {
            LogIn(2, "A900000001");
            host.Tap("Chuyển tiền");
            See("[Xác nhận]");
            host.Tap("Xác nhận");
            Answer("chọn loại tiền và hình thức nhận tiền");
            host.Type("Currency", "USD");
            host.Type("PaymentType", "Nhận tại ngân hàng");
            host.Tap("Xác nhận");
            See("(RatePage)");
            // Bank pickup gives payment type 1, and the rate must equal the server's current USD
            // rate.
            Assert.Equal(("USD", Server.Store.RateOf("USD").Value, 1), (AppData.Currency, AppData.Rate, AppData.PaymentType));
        }

        [Fact]
        public void PhilippineBillPaymentChecksTheAccountAndThePrn()
        {
            Server = RemitServer.Server.Start(0);
            // CanIRemitFee set to 1 makes the bill-payment types such as SSS available.
            M("B800000001")["CanIRemitFee"] = 1;
            LogIn(3, "B800000001");
            host.Tap("Send Money");
            See("[CONFIRM]");
            // Checks run in order: a five-digit number fails the SSS format, then a well-formed
            // but rejected ID fails on the server, then Loans Programs needs a classification,
            // then the PRN is checked.
            host.Type("PaymentType", "SSS");
            host.Type("Please Input Number", "12345");
            host.Tap("CONFIRM");
            Answer("SSS Number Error");
            host.Type("Please Input Number", "1111111111");
            host.Type("PaymentLevel1", "Contribution");
            host.Tap("CONFIRM");
            Answer("ID invalid");
            host.Type("Please Input Number", "3412345678");
            host.Type("PaymentLevel1", "Loans Programs");
            host.Tap("CONFIRM");
            Answer("Please Select Classify");
            host.Type("PaymentLevel2", "Salary Loan");
            host.Type("Please Input PRN Number", "PRN0000000000");
            host.Tap("CONFIRM");
            // A rejected PRN gives a system error and leaves the member on the payout page to
            // retry.
            Answer("System Error");
            Assert.Contains("(PaymentTypePage)", host.Screen());
            host.Type("Please Input PRN Number", "PRN2401000123");
            host.Tap("CONFIRM");
            See("(NorlaTraDatePage)");
            // SSS maps to type 4, Loans Programs to level 2 and Salary Loan to level 1; the amount
            // 1500 was never typed, so it comes back with the accepted PRN.
            Assert.Equal((4, 2, 1, "3412345678", "PRN2401000123", 1500), (AppData.PaymentType, AppData.PaymentLevel1, AppData.PaymentLevel2, AppData.NorlaTraID, AppData.NorlaTraPRN, AppData.NorlaTraAmount));
        }

        [Fact]
        public void IndonesianMemberAddsARecipientNamedByTheBankAndPicksIt()
        {
            LogIn(1, "A800000001");
            host.Tap("Kirim Uang");
            ToRecipients(1);
            See("BUDI SANTOSO");
            host.Tap("Tambah");
            See("(AddRecipientPage)");
            // No recipient name is typed; the bank lookup supplies AGUS SALIM.
            host.Type("Location", "BANK BNI");
            host.Type("bankAccount", "1122334455");
            host.Type("Reson", "Keluarga");
            host.Tap("Lanjut");
            See("AGUS SALIM");
            var r = Saved("A800000001", "AGUS SALIM");
            // The stored record carries BANK BNI's id 2 and the reason exactly as typed.
            Assert.Equal(("BANK BNI", 2, "1122334455", "Keluarga"), ((string)r["bank_name"], (int)r["bank_id"], (string)r["bank_account"], (string)r["reson"]));
            host.Tap("AGUS SALIM");
            See("(OrderPage)");
            // The screen dump lists an entry as its name, placeholder and value; picking the
            // recipient fills RecipientName and sets the order's RecipientId to the stored id.
            Assert.Contains("entry #RecipientName \"\": AGUS SALIM", host.Screen());
            Assert.Equal((int)r["id"], AppData.Order.RecipientId);
        }

        [Fact]
        public void IndonesianAddIsRefusedWithTheServersReason()
        {
            LogIn(1, "A800000001");
            host.Tap("Kirim Uang");
            ToRecipients(1);
            host.Tap("Tambah");
            See("(AddRecipientPage)");
            // Leaving the bank out is refused with a bank prompt; choosing BANK BCA then gets the
            // server's own refusal text.
            host.Type("bankAccount", "1122334455");
            host.Type("Reson", "Keluarga");
            host.Tap("Lanjut");
            Answer("Silakan pilih bank penerima");
            host.Type("Location", "BANK BCA");
            host.Tap("Lanjut");
            Answer("Rekening tidak ditemukan di bank tersebut");
            Assert.Contains("(AddRecipientPage)", host.Screen());
            // The store still holds just the member's one seeded recipient.
            Assert.Single(Server.Store.RecipientsOf(M("A800000001")));
        }

        [Fact]
        public void OldOrUnusableRecipientsAreNotPickedAsTheyAre()
        {
            Server = RemitServer.Server.Start(0);
            // Recipient 99 is saved with status 0, which the app refuses to pick below.
            Server.Store.Recipients.Add(new JsonObject { ["id"] = 99, ["ARC"] = "A800000002", ["payment_type"] = 0, ["name"] = "ANI", ["bank_id"] = 2, ["bank_name"] = "BANK BNI",
                ["bank_account"] = "1122334455", ["status"] = 0, ["version"] = 1, ["api_type"] = 0, ["mode"] = 0, ["fix_status"] = 0, ["fix_name"] = "" });
            M("A800000002")["HiddenNotices"] = new JsonArray(1);
            LogIn(1, "A800000002");
            host.Tap("Kirim Uang");
            ToRecipients(1);
            host.Tap("ANI");
            Answer("Penerima ini belum bisa dipakai");
            // The seeded recipient 2 opens as a form instead of going straight to the order.
            host.Tap("SRI WAHYUNI");
            See("(AddRecipientPage)");
            host.Type("Location", "BANK BRI");
            host.Type("bankAccount", "0987654321");
            host.Type("Reson", "Orang tua");
            host.Tap("Lanjut");
            See("(OrderPage)");
            var r = Server.Store.Recipient(2);
            // After the form is sent, recipient 2 holds version 1 and the new reason, and the
            // order takes the new bank and account.
            Assert.Equal((1, "SRI WAHYUNI", "Orang tua"), ((int)r["version"], (string)r["name"], (string)r["reson"]));
            Assert.Equal(("BANK BRI", "0987654321", 2), (AppData.Order.BankName, AppData.Order.BankAccount, AppData.Order.RecipientId));
        }

        // A Vietnamese member adds a bank-transfer recipient with this account and asks the bank to check it.
        void ToVietnameseBankForm(string bankAccount)
        {
            LogIn(2, "A900000001");
            host.Tap("Chuyển tiền");
            See("[Xác nhận]");
            // VND with bank transfer leads to the list of bank-transfer recipients.
            host.Type("Currency", "VND");
            host.Type("PaymentType", "Chuyển khoản");
            host.Tap("Xác nhận");
            ToRecipients(2);
            See("TRAN THI BINH");
            host.Tap("Thêm");
            See("(AddRecipientPage)");
            // The typed name carries diacritics; the bank check later returns it as VO MINH DUC.
            host.Type("recipientName", "Võ Minh Đức");
            host.Type("recipientPhone", "0987654321");
            host.Type("Location", "VIETCOMBANK");
            host.Type("bankAccount", bankAccount);
            host.Type("Reson", "Gia đình");
            host.Tap("XÁC NHẬN");
        }

        [Fact]
        public void VietnameseBankRecipientIsCheckedWithTheBankAndCanBeDeleted()
        {
            // The first account is unknown to the bank, so the form stays open for a second
            // account.
            ToVietnameseBankForm("0071000999999");
            Answer("Không tìm thấy tài khoản tại ngân hàng này");
            host.Type("bankAccount", "0071000654321");
            host.Tap("XÁC NHẬN");
            Answer("Tên người nhận:VO MINH DUC", "Có");
            See("VO MINH DUC");
            // A new bank recipient is stored with payment_type 2 and api_type 0.
            Assert.Equal((2, 0), ((int)Saved("A900000001", "VO MINH DUC")["payment_type"], (int)Saved("A900000001", "VO MINH DUC")["api_type"]));
            host.Tap("VO MINH DUC");
            // Confirming the name match on pick moves api_type to 1 before the order page opens.
            Answer("Tên khớp với thông tin ngân hàng", "Có");
            See("(OrderPage)");
            Assert.Equal(1, (int)Saved("A900000001", "VO MINH DUC")["api_type"]);
            host.Back();
            See("VO MINH DUC");
            // After the delete confirmation, TRAN THI BINH must vanish from both the screen and
            // the store.
            host.Tap("Xóa");
            Answer("Bạn có muốn xoá không?", "Có");
            Assert.True(host.WaitFor(() => !host.Screen().Contains("TRAN THI BINH")), host.Screen());
            Assert.Null(Saved("A900000001", "TRAN THI BINH"));
        }

        [Fact]
        public void VietnameseAddRefusedByTheServerStaysOnThePageWithItsReason()
        {
            ToVietnameseBankForm("0071000654321");
            See("Tên người nhận:VO MINH DUC");
            // The member has logged in on another phone meanwhile.
            M("A900000001")["LoginToken"] = "signed-in-elsewhere";
            // The name check has already passed; changing the stored token before Có makes the
            // save fail.
            host.Answer("Có");
            Answer(Server.Store.Message("LoginAgain", 3));
            See("(AddRecipientPage)");
            // Nothing is saved and the page stays, so the member can retry.
            Assert.Null(Saved("A900000001", "VO MINH DUC"));
        }

        [Fact]
        public void PhilippineMemberKeepsRecipientsFromTheHomeUpdateMenu()
        {
            LogIn(3, "B800000001");
            host.Tap("Update Data");
            host.Tap("Edit Recipient");
            See("[CONFIRM]");
            // The update menu asks for a payout type before listing recipients of that type.
            host.Type("PaymentType", "Bank Account");
            host.Tap("CONFIRM");
            See("JUAN DELA CRUZ");
            host.Tap("Add");
            See("(AddRecipientPage)");
            host.Type("firstName", "Maria");
            host.Type("lastName", "Lopez");
            host.Type("Reson", "Family");
            host.Tap("Send");
            // Sending with no bank is refused before anything reaches the server.
            Answer("Please select the Bank");
            host.Type("Location", "BPI");
            host.Type("bankAccount", "3456789012");
            host.Type("recipientID", "PH-777");
            host.Type("recipientPhone", "09171112222");
            host.Type("address", "Davao City");
            host.Tap("Send");
            See("Maria Lopez");
            var r = Saved("B800000001", "Maria Lopez");
            // BPI is stored as bank id 302 with payment_type 2.
            Assert.Equal((2, 302, "BPI", "3456789012"), ((int)r["payment_type"], (int)r["bank_id"], (string)r["bank_name"], (string)r["bank_account"]));
            // JUAN DELA CRUZ is removed behind the app's back, under a lock on the store object,
            // so the Delete below targets a record the server no longer has.
            lock (Server.Store) Server.Store.Recipients.Remove(Saved("B800000001", "JUAN DELA CRUZ"));
            host.Tap("Delete");
            Answer("Delete or not?", "Yes");
            // The server answers "not found" and Maria Lopez stays stored.
            Answer("Recipient not found");
            Assert.NotNull(Saved("B800000001", "Maria Lopez"));
        }

        [Fact]
        public void FixingTheNameOfAnOrderCorrectsRecipientAndOrder()
        {
            Server = RemitServer.Server.Start(0);
            // Order for recipient 5 with the name JUAN DELA CRUZ at BDO.
            var o = Server.Store.AddOrder(M("B800000001"), new JsonObject { ["Amount"] = 1000, ["ServiceCharge"] = 200, ["TotalAmount"] = 1200, ["Rate"] = 1.75, ["TransferAmount"] = 1750.0,
                ["Currency"] = "PHP", ["PaymentType"] = 2, ["RecipientId"] = 5, ["RecipientName"] = "JUAN DELA CRUZ", ["BankName"] = "BDO", ["BankAccount"] = "001234567890" });
            // FixStatus 1 lists the order for a name fix; the final assertion expects 0 once the
            // fix is sent.
            o["FixStatus"] = 1;
            o["ARC"] = "B800000001";
            LogIn(3, "B800000001");
            host.Tap("Transactions");
            See("fixuser3");
            host.Tap("fixuser3");
            See("(AddRecipientPage)");
            // The form opens with CRUZ as the last name; the test clears the middle name and sends
            // DELA CRUZ.
            Assert.True(host.WaitFor(() => host.Screen().Contains("entry #lastName \"Please Input Last Name\": CRUZ")), host.Screen());
            host.Type("midName", "");
            host.Type("lastName", "DELA CRUZ");
            host.Tap("Send");
            See("(OrderListPage)");
            var r = Server.Store.Recipient(5);
            // Recipient 5 gets the whole name and the new last name, keeps its bank, and is at
            // version 1.
            Assert.Equal(("JUAN DELA CRUZ", "DELA CRUZ", "BDO", 1), ((string)r["name"], (string)r["last_name"], (string)r["bank_name"], (int)r["version"]));
            Assert.Equal(("JUAN DELA CRUZ", 0), ((string)o["RecipientName"], (int)o["FixStatus"]));
        }

        // A member of the older UI (ModelVersion 1) logs in on the root login page and lands on the payout tab.
        void LogInOlderUi(string arc = "B800000001", string tab = "(PaymentType3Page)")
        {
            Server = RemitServer.Server.Start(0);
            // ModelVersion 1 puts the member on the older UI; the phone is restarted so it picks
            // the language on the root login page.
            M(arc)["ModelVersion"] = 1;
            host = Start();
            See("(LangPage)");
            host.Tap("a0029.png");
            See("(LoginPage)");
            host.Type("กรอกหมายเลข ARC", arc);
            host.Type("กรอกรหัสผ่าน", "pass1234");
            host.Tap("เข้าสู่ระบบ");
            // B800000001 lands on the payout tab; the Vietnamese member lands on the currency page
            // instead.
            See(tab);
        }

        [Fact]
        public void OlderVietnameseUiNeedsCurrencyAndPayout()
        {
            LogInOlderUi("A900000001", "(CurrencyPage)");
            host.Tap("ถัดไป");
            // Next is refused until a currency is chosen, then until a payout is chosen.
            Answer("กรุณาเลือกสกุลเงิน");
            host.Type("Currency", "VND");
            host.Tap("ถัดไป");
            Answer("กรุณาเลือกวิธีรับเงิน");
            host.Type("PaymentType", "Chuyển tận nhà");
            host.Tap("ถัดไป");
            See("(Rate2Page)");
            // Home delivery gives payment type 3 with the server's VND rate.
            Assert.Equal((3, "VND", Server.Store.RateOf("VND").Value), (AppData.PaymentType, AppData.Currency, AppData.Rate));
        }

        [Fact]
        public void OlderUiChecksTheBillPaymentAccountOrGoesOnToThePayout()
        {
            LogInOlderUi();
            host.Type("PaymentType", "SSS, Pag-lbig, Philhealth");
            host.Type("Location", "SSS");
            // Contribution with an ID the server rejects gives "ID invalid"; the accepted ID gives
            // type 4 with level 1.
            host.Type("entry", "1111111111");
            host.Type("PaymentLevel1", "contribution");
            host.Tap("ถัดไป");
            Answer("ID invalid");
            host.Type("entry", "3412345678");
            host.Tap("ถัดไป");
            See("(NorlaTraDatePage)");
            Assert.Equal((4, 1, "3412345678"), (AppData.PaymentType, AppData.PaymentLevel1, AppData.NorlaTraID));
            // Going back, the bank or cash route goes through the currency page and gives type 2
            // in PHP.
            host.Back();
            host.Type("PaymentType", "Bank, Cash pick up");
            host.Tap("ถัดไป");
            See("(Currency2Page)");
            host.Type("PaymentType", "Bank Account");
            host.Tap("ถัดไป");
            See("(Rate2Page)");
            Assert.Equal((2, "PHP"), (AppData.PaymentType, AppData.Currency));
        }

        [Fact]
        public void OlderUiAddsARecipientAndPicksIt()
        {
            LogInOlderUi();
            host.Type("PaymentType", "Bank, Cash pick up");
            host.Tap("ถัดไป");
            See("(Currency2Page)");
            host.Type("PaymentType", "Bank Account");
            host.Tap("ถัดไป");
            // An alert containing "test" appears after the payout is chosen and is dismissed
            // before the amount is entered.
            Answer("test");
            host.Type("input1", "1000");
            host.Tap("ดำเนินการต่อ");
            Answer("1000 NT", "ใช่");
            See("JUAN DELA CRUZ");
            host.Tap("Add");
            See("(AddRecipient3Page)");
            host.Type("firstName", "Maria");
            host.Type("lastName", "Lopez");
            host.Type("Reson", "ครอบครัว");
            host.Type("Location", "LANDBANK");
            host.Type("bankAccount", "7788990011");
            host.Type("recipientID", "PH-777");
            host.Type("recipientPhone", "09171112222");
            host.Type("address", "Davao City");
            host.Tap("Add");
            See("Maria Lopez");
            var r = Saved("B800000001", "Maria Lopez");
            // LANDBANK is stored as bank id 303.
            Assert.Equal((2, 303, "7788990011"), ((int)r["payment_type"], (int)r["bank_id"], (string)r["bank_account"]));
            host.Tap("Maria Lopez");
            See("(OrderPage)");
            // Picking the new recipient copies its name and bank into the order.
            Assert.Equal(("Maria Lopez", "LANDBANK"), (AppData.Order.RecipientName, AppData.Order.BankName));
        }
    }
}
