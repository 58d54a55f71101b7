/*
 * Walks the remittance flow of each flavour against the stub server: the amount page's conversions
 * and limits, recipient choice, the order page and confirmation, ending in checks of AppData.Order
 * and of the order the server stored. Tests start with LogIn for a flavour's own screens or
 * LogInRoot for the older pages. IdrRate, ToOrder and Confirm chain the common steps, and Stored
 * reads the server's copy of the placed order. Texts are matched in the language each screen uses,
 * some through T.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;

namespace BelveVel.Tests
{
    public class SendTests : PhoneTest
    {
        /// <summary>
        /// AppData.Order is static, so it is cleared for each test; the refusal tests assert it
        /// stays null.
        /// </summary>
        public SendTests() => AppData.Order = null;

        // A text of the back end's language table, or its key where it has none.
        string T(int lang, string key) => (string)Server.Store.Seed["Lang"][lang.ToString()][key] ?? key;

        /// <summary>
        /// Reads a named entry's text on the app's loop.
        /// </summary>
        string Entry(string name) => host.Loop.Invoke(() => ((Xamarin.Forms.Entry)host.CurrentPage.FindByName(name)).Text);

        // Types into the page's n-th entry (0-based), for entries with neither name nor placeholder.
        void TypeAt(int n, string text) => host.Loop.Invoke(() =>
        {
            // Setting IsFocused through its property key on and off around the new text raises the
            // entry's focus and unfocus, as typing would.
            var e = All(host.CurrentPage).OfType<Xamarin.Forms.Entry>().ElementAt(n);
            e.SetValue(Xamarin.Forms.VisualElement.IsFocusedPropertyKey, true);
            e.Text = text;
            e.SetValue(Xamarin.Forms.VisualElement.IsFocusedPropertyKey, false);
        });

        // The amount page of the Indonesian flavour, from the home tile.
        void IdrRate()
        {
            // Language 1 with this member gives the Indonesian screens; the amount page is known
            // by its limit text.
            LogIn(1, "A800000001");
            host.Tap("Kirim Uang");
            See("tidak boleh lebih dari");
        }

        /// <summary>
        /// Found by the order number in AppData.Order, so it is only valid once the app has stored
        /// an order.
        /// </summary>
        JsonObject Stored => Server.Store.Orders[AppData.Order.OrderNo];

        // From the amount page on: confirm the amount and pick the recipient on the way to the order page.
        void ToOrder(string next, string sure, string yes, string recipient)
        {
            // The recipient is looked for twice: once in the list and once on the order page.
            host.Tap(next);
            Answer(sure, yes);
            See(recipient);
            host.Tap(recipient);
            See("(OrderPage)");
            See(recipient);
        }

        // Confirms the order; the phone number note comes before the store choice.
        void Confirm(string ok, string yes, string phoneNote)
        {
            // First the confirmation text "145" in the app's current language, then the
            // phone-number note; the store page comes last.
            host.Tap(ok);
            Answer(T(AppData.Language, "145"), yes);
            Answer(phoneNote);
            See("(MarketPage)");
        }

        [Fact]
        public void AmountPageConvertsBothWaysAndBuildsTheOrder()
        {
            IdrRate();
            // The shown limit per transfer is 30000 NT.
            Assert.Contains("*NTD(tidak boleh lebih dari30000)", host.Screen());
            host.Type("input1", "1000");
            // At rate 520.5, 1000 NT gives 520500; typing 1041000 back gives 1041000 / 520.5 =
            // 2000 in input1; the 1060 entry is 1000 plus the fee 60.
            Assert.Equal("520500", Entry("input2"));
            See("entry \"1060\": 1060");
            host.Type("input2", "1041000");
            Assert.Equal("2000", Entry("input1"));
            host.Tap("Lanjut");
            Answer("Total pembayaran 2000 NT, anda yakin?", "Ya");
            See("(RecipientPage)");
            var o = AppData.Order;
            // Total 2000 + 60 = 2060 with no discount, payment type 2 and currency IDR.
            Assert.Equal((2000, 520.5, 60, 0, 1041000.0, 2060, 2, "IDR"), (o.Amount, o.Rate, o.ServiceCharge, o.Discount, o.TransferAmount, o.TotalAmount, o.PaymentType, o.Currency));
        }

        [Fact]
        public void AmountPageRefusesWhatTheCodeRefuses()
        {
            IdrRate();
            // 40 is under the minimum of 50; 45000 is cut back to the limit 30000 in the entry
            // itself.
            host.Type("input1", "40");
            host.Tap("Lanjut");
            Answer("Jumlah minimal 50 NT");
            host.Type("input1", "45000");
            Assert.Equal("30000", Entry("input1"));
            // Points: 2000 exceed the balance, 50 differs from the fee 60, and 60 passes;
            // declining the question then keeps RatePage and makes no order.
            host.Type("input3", "2000");
            host.Tap("Lanjut");
            Answer("Poin anda tidak cukup");
            host.Type("input3", "50");
            host.Tap("Lanjut");
            Answer("Poin harus sama dengan ongkos kirim");
            host.Type("input3", "60");
            host.Tap("Lanjut");
            Answer("anda yakin?", "Tidak");
            Assert.Contains("(RatePage)", host.Screen());
            Assert.Null(AppData.Order);
        }

        [Fact]
        public void ServerLimitsPromotionAndStatusShapeTheAmountPage()
        {
            // A new server is started so that the stored order of 80000 dated now and the
            // promotion of 25 are in place before logging in.
            Server = RemitServer.Server.Start(0);
            Server.Store.Orders["BV0"] = new JsonObject { ["ARC"] = "A800000001", ["Amount"] = 80000, ["StatusKey"] = 1, ["CreateDate"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") };
            Server.Store.Seed["Remit"]["IDR"]["Promo"] = 25;
            IdrRate();
            // The status is changed after sign-in: 1 makes the order refused once confirmed, with
            // the amount page kept; 2 lets the same order through.
            M("A800000001")["Status"] = 1;
            // With the 80000 order stored, the limit shows 20000 instead of 30000, and the fee
            // entry shows 60 - 25 = 35.
            Assert.Contains("*NTD(tidak boleh lebih dari20000)", host.Screen());
            See("entry \"35\": 35");
            host.Type("input1", "1000");
            host.Tap("Lanjut");
            Answer("anda yakin?", "Ya");
            Answer("Akun anda belum disetujui");
            Assert.Contains("(RatePage)", host.Screen());
            M("A800000001")["Status"] = 2;
            host.Tap("Lanjut");
            Answer("anda yakin?", "Ya");
            See("(RecipientPage)");
            // 1000 + 60 - 25 = 1035.
            Assert.Equal((60, 25, 1035), (AppData.Order.ServiceCharge, AppData.Order.Discount, AppData.Order.TotalAmount));
        }

        [Fact]
        public void OlderUiAmountPageTakesPointsForTheFee()
        {
            LogInRoot("A800000001");
            See("สูงสุดต่อครั้ง (NTD): 30000");
            host.Type("input1", "2000");
            // The older page uses the same 520.5 rate: 2000 NT gives 1041000.
            Assert.Equal("1041000", Entry("input2"));
            host.Type("input3", "60");
            host.Tap("ดำเนินการต่อ");
            Answer("Total pembayaran 2000 NT, anda yakin?", "ใช่");
            See("(RecipientPage)");
            // The 60 points are recorded as Point while the total stays 2000 + 60 = 2060.
            Assert.Equal((2000, 60, 60, 2060), (AppData.Order.Amount, AppData.Order.ServiceCharge, AppData.Order.Point, AppData.Order.TotalAmount));
        }

        [Fact]
        public void OlderUiAmountPageRefusesAClearedAmount()
        {
            LogInRoot("A800000001");
            See("สูงสุดต่อครั้ง (NTD): 30000");
            host.Type("input1", "2000");
            // Clearing the entry after 2000 must not keep 2000; the refusal is text "143" of
            // language 4.
            host.Type("input1", "");
            host.Tap("ดำเนินการต่อ");
            Answer(T(4, "143"));
            Assert.Null(AppData.Order);
        }

        [Fact]
        public void OlderUiSendsDollars()
        {
            LogInRoot("A900000001");
            See("(CurrencyPage)");
            host.Type("Currency", "USD");
            host.Type("PaymentType", "Chuyển khoản");
            host.Tap(T(4, "155"));
            Answer("test");
            // After choosing dollars the limit shows 29700.
            See("สูงสุดต่อครั้ง (NTD): 29700");
            host.Type("input1", "1000");
            // At 32.26 NT a dollar, 1000 NT is 30.998…, shown as 30.99, cut rather than rounded;
            // 100 dollars back gives 3226 NT.
            Assert.Equal("30.99", Entry("input2"));
            host.Type("input2", "100");
            Assert.Equal("3226", Entry("input1"));
            host.Tap("ดำเนินการต่อ");
            Answer("Tổng số tiền là 3226 NT", "ใช่");
            See("(Recipient2Page)");
            var o = AppData.Order;
            // The dollar fee is 300, so the total is 3226 + 300 = 3526.
            Assert.Equal((3226, 32.26, 300, 100.0, 3526, "USD", 2), (o.Amount, o.Rate, o.ServiceCharge, o.TransferAmount, o.TotalAmount, o.Currency, o.PaymentType));
            See("TRAN THI BINH");
            host.Tap("TRAN THI BINH");
            See("ยืนยันการโอน (OrderPage)");
            See("entry \"\": 0071000123456");
            host.Tap("ส่ง");
            Answer(T(4, "145"), "ใช่");
            See("(MarketPage)");
            // The stored order takes recipient 3's bank and its saved reason, with the dollar
            // amounts unchanged.
            Assert.Equal(("USD", 3226, 100.0, 300, 3526, 3, "VIETCOMBANK", "Gia đình"), ((string)Stored["Currency"], (int)Stored["Amount"], (double)Stored["TransferAmount"],
                (int)Stored["ServiceCharge"], (int)Stored["TotalAmount"], (int)Stored["RecipientId"], (string)Stored["BankName"], (string)Stored["Reson"]));
        }

        [Fact]
        public void OlderUiPhilippineBankOrderCarriesTheRecipientsReason()
        {
            LogInRoot("B800000001");
            See("(PaymentType3Page)");
            // The older Philippine flow picks a group on PaymentType3Page and then the bank type
            // on Currency2Page.
            host.Type("PaymentType", "Bank, Cash pick up");
            host.Tap(T(4, "155"));
            See("(Currency2Page)");
            host.Type("PaymentType", "Bank Account");
            host.Tap(T(4, "155"));
            Answer("test");
            host.Type("input1", "1000");
            ToOrder("ดำเนินการต่อ", "1000 NT", "ใช่", "JUAN DELA CRUZ");
            host.Tap("ส่ง");
            Answer(T(4, "145"), "ใช่");
            See("(MarketPage)");
            // 1000 NT with a fee of 200 gives 1200; the reason comes from recipient 5 and the
            // app's order carries BankID 301.
            Assert.Equal((1200, 5, "Family", (int?)301), ((int)Stored["TotalAmount"], (int)Stored["RecipientId"], (string)Stored["Reson"], AppData.Order.BankID));
        }

        [Fact]
        public void ThaiMemberSendsWithTheSavedRecipientsReason()
        {
            LogInRoot("C800000001");
            See("สูงสุดต่อครั้ง (NTD): 30000");
            host.Type("input1", "1000");
            ToOrder("ดำเนินการต่อ", "การชำระเงินรวมทั้งหมด 1000NT", "ใช่", "SOMSRI SUKSAN");
            host.Tap("ส่ง");
            Answer(T(4, "145"), "ใช่");
            See("(MarketPage)");
            // The Thai fee is 150: 1000 + 150 = 1150, with the reason saved on recipient 7.
            Assert.Equal((1150, 7, "ครอบครัว"), ((int)Stored["TotalAmount"], (int)Stored["RecipientId"], (string)Stored["Reson"]));
        }

        [Fact]
        public void MemberPlacesAnOrderWithAPromoCode()
        {
            IdrRate();
            host.Type("input1", "1000");
            // The promo code goes in the fourth entry, index 3, which has neither name nor
            // placeholder.
            TypeAt(3, "HEMAT20");
            ToOrder("Lanjut", "anda yakin?", "Ya", "BUDI SANTOSO");
            // 1000 + 60 - 20 = 1040.
            See("entry #TotalAmount \"\": 1040");
            Assert.Contains("entry #Diskon \"\": 20", host.Screen());
            Confirm("Kirim", "Ya", "No Hp anda 0912345001");
            var o = Stored;
            // The server's order number is BV and 11 digits, and the PinCode it made is the one
            // the app holds.
            Assert.Matches("^BV[0-9]{11}$", AppData.Order.OrderNo);
            Assert.Equal((string)o["PinCode"], AppData.Order.PinCode);
            Assert.Equal(("A800000001", 1000, 520.5, 520500.0, 60, 20, 0, 1040, "HEMAT20", 1, "BUDI SANTOSO", "0123456789"),
                ((string)o["ARC"], (int)o["Amount"], (double)o["Rate"], (double)o["TransferAmount"], (int)o["ServiceCharge"], (int)o["Discount"], (int)o["Point"],
                (int)o["TotalAmount"], (string)o["Promo"], (int)o["RecipientId"], (string)o["RecipientName"], (string)o["BankAccount"]));
            Assert.Equal(("Keluarga", (int?)1), ((string)o["Reson"], AppData.Order.BankID));
        }

        [Fact]
        public void OrderRefusedByTheServerCanBeCancelled()
        {
            IdrRate();
            host.Type("input1", "1000");
            TypeAt(3, "SALAH1");
            ToOrder("Lanjut", "anda yakin?", "Ya", "BUDI SANTOSO");
            // An unknown code takes nothing off: the total stays 1000 + 60 = 1060.
            See("entry #TotalAmount \"\": 1060");
            host.Tap("Kirim");
            Answer(T(1, "145"), "Ya");
            Answer("Kode voucher tidak berlaku");
            // The refused order leaves the server with only its seeded orders.
            Assert.Equal(Server.Store.Seed["Orders"].AsArray().Count, Server.Store.Orders.Count);
            host.Tap("Batal");
            Answer("Batalkan pengiriman ini?", "Ya");
            See("Kirim Uang");
            Assert.Null(AppData.Order);
        }

        [Fact]
        public void CouponOrderUsesTheCoupon()
        {
            LogIn(1, "A800000001");
            // The coupon tile leads to the amount page with HEMAT50 chosen.
            host.Tap("Kupon");
            See("HEMAT50");
            host.Tap("HEMAT50");
            See("tidak boleh lebih dari");
            host.Type("input1", "1000");
            ToOrder("Lanjut", "anda yakin?", "Ya", "BUDI SANTOSO");
            // 1000 + 60 - 50 = 1010.
            See("entry #TotalAmount \"\": 1010");
            Confirm("Kirim", "Ya", "No Hp anda");
            var c = Server.Store.CouponsOf(M("A800000001")).Single(x => (string)x["discount_code"] == "HEMAT50");
            // The order records the coupon's id and 50 off, the coupon's status becomes 1, and
            // AppData.MemberDiscountID is cleared.
            Assert.Equal(((int)c["id"], 50, 1010, 1), ((int)Stored["MemberDiscountID"], (int)Stored["Discount"], (int)Stored["TotalAmount"], Server.Store.CouponStatus(c)));
            Assert.Null(AppData.MemberDiscountID);
        }

        // A Vietnamese member chooses a VND bank transfer and reaches the amount page.
        void ToVietnamAmountPage()
        {
            // Language 2 with this member gives the Vietnamese screens.
            LogIn(2, "A900000001");
            host.Tap("Chuyển tiền");
            See("picker #Currency");
            host.Type("Currency", "VND");
            host.Type("PaymentType", "Chuyển khoản");
            host.Tap("Xác nhận");
            See("Tổng số tiền chuyển không vượt quá (NTD) 30000");
        }

        [Fact]
        public void VietnamOrderPaysTheFeeWithPointsAndRetriesAfterTheSessionCode()
        {
            ToVietnamAmountPage();
            host.Type("input1", "2000");
            // 2000 NT gives 1560000, 780 a NT.
            Assert.Equal("1560000", Entry("input2"));
            // 150 points match the fee 150, so the order page shows a discount of 150 and a total
            // of 2000 + 150 - 150 = 2000.
            host.Type("input3", "150");
            ToOrder("Tiếp tục", "Tổng số tiền là 2000 NT", "Có", "TRAN THI BINH");
            See("Giảm giá\nentry \"\": 150");
            Assert.Contains("Tổng tiền (NTD)\nentry \"\": 2000", host.Screen());
            var token = (string)M("A900000001")["LoginToken"];
            // A changed LoginToken makes the server refuse with the session message; restoring it
            // lets the same order page confirm.
            M("A900000001")["LoginToken"] = "signed-in-elsewhere";
            host.Tap("Xác nhận");
            Answer(T(2, "145"), "Có");
            Answer("Do vượt quá thời gian làm đơn", "OK");
            // Nothing is stored while the token differs.
            Assert.Equal(Server.Store.Seed["Orders"].AsArray().Count, Server.Store.Orders.Count);
            M("A900000001")["LoginToken"] = token;
            Confirm("Xác nhận", "Có", "0912345003");
            Assert.Equal(("VND", 2000, 1560000.0, 150, 150, 150, 2000, 2, 3), ((string)Stored["Currency"], (int)Stored["Amount"], (double)Stored["TransferAmount"],
                (int)Stored["ServiceCharge"], (int)Stored["Discount"], (int)Stored["Point"], (int)Stored["TotalAmount"], (int)Stored["PaymentType"], (int)Stored["RecipientId"]));
            // The 150 points are taken from the member's balance, which ends at 850.
            Assert.Equal(850, (int)M("A900000001")["Point"]);
        }

        [Fact]
        public void VietnamOrderIsSentAfterTheConfirmationWasOnceDeclined()
        {
            ToVietnamAmountPage();
            host.Type("input1", "2000");
            ToOrder("Tiếp tục", "Tổng số tiền là 2000 NT", "Có", "TRAN THI BINH");
            host.Tap("Xác nhận");
            // Declining the question once leaves the page able to confirm the same order.
            Answer(T(2, "145"), "Không");
            Confirm("Xác nhận", "Có", "0912345003");
            Assert.Equal(2000, (int)Stored["Amount"]);
        }

        [Fact]
        public void PhilippineBankOrderNotesTheTwoDayCredit()
        {
            LogIn(3, "B800000001");
            host.Tap("Send Money");
            See("picker #PaymentType");
            host.Type("PaymentType", "Bank Account");
            host.Tap("CONFIRM");
            // Choosing Bank Account shows the one-day credit note before the amount page.
            Answer("Bank deposits are credited within 1 working day.");
            See("Total money transfers cannot be more than (NTD)50000");
            host.Type("input1", "30000");
            host.Tap("Continue");
            Answer("You are sure that the remittance amount is 30000 NT.", "Yes");
            // 30000 NT becomes 52500 pesos, 1.75 a NT, which is over 50,000, and the two-day note
            // follows the confirmation.
            Answer("Remit amount over 50,000 peso will be credited in 2 working days.");
            See("JUAN DELA CRUZ");
            host.Tap("JUAN DELA CRUZ");
            See("Confirm Remittance (OrderPage)");
            // 30000 + 200 fee = 30200.
            See("entry \"\": 30200");
            Confirm("Confirm", "Yes", "0912345004");
            Assert.Equal(("PHP", 30000, 52500.0, 200, 30200, 2, 5, "BDO", "001234567890"), ((string)Stored["Currency"], (int)Stored["Amount"], (double)Stored["TransferAmount"],
                (int)Stored["ServiceCharge"], (int)Stored["TotalAmount"], (int)Stored["PaymentType"], (int)Stored["RecipientId"], (string)Stored["BankName"], (string)Stored["BankAccount"]));
            Assert.Equal(("Family", (int?)301), ((string)Stored["Reson"], AppData.Order.BankID));
            // Back home, the order opens in Edit with the recipient's bank and saves.
            for (int i = 0; i < 5; i++) host.Back();
            host.Tap("Transactions");
            host.Tap("Edit");
            // The edit page preselects the order's bank BDO in its picker.
            Assert.True(host.WaitFor(() => host.Screen().Contains("picker #BankName \"--Select--\": BDO")), host.Screen());
            host.Tap("Update");
            Answer("The details are correct", "Yes");
            See("(OrderListPage)");
        }

        [Fact]
        public void PhilippineContributionCoversTheMonthsAndItsPayee()
        {
            LogIn(3, "B800000001");
            host.Tap("Send Money");
            See("picker #PaymentType");
            host.Type("PaymentType", "SSS");
            host.Type("Please Input Number", "3412345678");
            host.Type("PaymentLevel1", "Contribution");
            host.Tap("CONFIRM");
            See("(NorlaTraDatePage)");
            // 1105 a month; a start month without an end month is refused, and an end two months
            // on gives three months, 3 × 1105 = 3315.
            host.Type("AmountItem", "1105");
            host.Type("StartDate", DateTime.Now.ToString("yyyy/MM"));
            host.Tap("Confirm");
            Answer("Please input End Date");
            host.Type("EndDate", DateTime.Now.AddMonths(2).ToString("yyyy/MM"));
            Assert.Equal("3315", Entry("TotalAmount"));
            host.Tap("Confirm");
            // The 3315 bill asks 1895 NT; 200 points cover the fee 200, so the total stays 1895.
            See("entry #input1 \"\": 1895");
            host.Type("input3", "200");
            host.Tap("Continue");
            Answer("You are sure that the remittance amount is 1895 NT.", "Yes");
            // No payee of this type exists yet, so one is added first.
            Answer("Please add recipient information");
            host.Tap("Add");
            See("(AddNorlaTraUserPage)");
            host.Type("firstName", "PEDRO");
            host.Type("lastName", "GARCIA");
            host.Type("recipientPhone", "09171112222");
            host.Type("recipientID", "SSS-3412345678");
            host.Tap("Send");
            // Send is refused until the relationship and then the address are filled.
            Answer("Please input the relationship with member");
            host.Type("Reson", "Family");
            host.Tap("Send");
            Answer("Please input the address");
            host.Type("address", "Davao City");
            host.Tap("Send");
            See("(RecipientPage)");
            host.Tap("GARCIA");
            See("Confirm Remittance (OrderPage)");
            See("entry \"\": 1895");
            Confirm("Confirm", "Yes", "0912345004");
            var o = Stored;
            // The stored name has two spaces between first and last name where no middle name was
            // typed.
            Assert.Equal((4, 1, "3412345678", 3315, 3315.0, 1895, 200, 1895, "PEDRO  GARCIA", "SSS-3412345678"), ((int)o["PaymentType"], (int)o["PaymentLevel1"], (string)o["NorlaTraID"],
                (int)o["IRemitPrice"], (double)o["TransferAmount"], (int)o["Amount"], (int)o["ServiceCharge"], (int)o["TotalAmount"], (string)o["RecipientName"], (string)o["RecipientID"]));
            Assert.Equal((DateTime.Now.ToString("yyyy-MM"), DateTime.Now.AddMonths(2).ToString("yyyy-MM")), (((string)o["NorlaTraStartDate"])[..7], ((string)o["NorlaTraEndDate"])[..7]));
            Assert.Equal((200, 800), ((int)o["Point"], (int)M("B800000001")["Point"]));
            // The new payee is kept as a type 4 recipient whose bank_account is the SSS number,
            // and the order points to its id; the balance ends at 800 after 200 points.
            var payee = Server.Store.RecipientsOf(M("B800000001"), 4).Single();
            Assert.Equal(((int)payee["id"], "3412345678", "Davao City"), ((int)o["RecipientId"], (string)payee["bank_account"], (string)payee["address"]));
        }

        [Fact]
        public void PhilippineLoanPaymentOpenedAgainKeepsTheMonthlyAmount()
        {
            LogIn(3, "B800000001");
            host.Tap("Send Money");
            See("picker #PaymentType");
            host.Type("PaymentType", "Pag-IBIG");
            host.Type("Please Input Number", "121234567890");
            host.Type("PaymentLevel1", "Short-term Loan");
            host.Tap("CONFIRM");
            See("(NorlaTraDatePage)");
            // 1000 a month over three months gives 3000.
            host.Type("Price", "1000");
            host.Type("StartDate", DateTime.Now.ToString("yyyy/MM"));
            host.Type("EndDate", DateTime.Now.AddMonths(2).ToString("yyyy/MM"));
            Assert.Equal("3000", Entry("TotalAmount"));
            host.Tap("Confirm");
            See("entry #input2 \"\": 3000");
            host.Back();
            host.Back();
            See("(PaymentTypePage)");
            host.Tap("CONFIRM");
            See("(NorlaTraDatePage)");
            // Going back two pages and confirming again keeps the monthly 1000.
            Assert.Equal("1000", Entry("Price"));
        }

        [Fact]
        public void OlderUiPaysAYearOfPhilHealth()
        {
            LogInRoot("B800000001");
            See("(PaymentType3Page)");
            // The PhilHealth number goes in the first entry, which has no name or placeholder.
            host.Type("PaymentType", "SSS, Pag-lbig, Philhealth");
            host.Type("Location", "Philhealth");
            TypeAt(0, "012345678901");
            host.Tap(T(4, "155"));
            See("(NorlaTraDatePage)");
            host.Type("StartDate", DateTime.Now.ToString("yyyy/MM"));
            // Only the start month is typed; the end is filled 11 months later, twelve months in
            // all.
            Assert.Contains($"picker #EndDate \"--Select--\": {DateTime.Now.AddMonths(11):yyyy/MM}", host.Screen());
            host.Tap("Confirm");
            // The bill of 2400 asks 1372 NT, and the order page shows 1372 + 200 fee = 1572.
            See("entry #input2 \"\": 2400");
            host.Tap("ดำเนินการต่อ");
            Answer("You are sure that the remittance amount is 1372 NT.", "ใช่");
            Answer("Please add recipient information");
            host.Tap("Add");
            See("(AddNorlaTraUserPage)");
            host.Type("firstName", "ROSA");
            host.Type("lastName", "LIM");
            host.Type("recipientPhone", "09173334444");
            host.Type("recipientID", "PH-012345678901");
            host.Type("address", "Iloilo City");
            host.Type("Reson", T(4, "123"));
            host.Tap("Add");
            See("ROSA");
            host.Tap("ROSA");
            See("ยืนยันการโอน (OrderPage)");
            See("entry \"\": 1572");
            host.Tap("ส่ง");
            Answer(T(4, "145"), "ใช่");
            See("(MarketPage)");
            var o = Stored;
            // PhilHealth orders are payment type 6.
            Assert.Equal((6, "012345678901", 2400, 2400.0, 1372, 1572, "ROSA LIM"), ((int)o["PaymentType"], (string)o["NorlaTraID"], (int)o["IRemitPrice"],
                (double)o["TransferAmount"], (int)o["Amount"], (int)o["TotalAmount"], (string)o["RecipientName"]));
            Assert.Equal((DateTime.Now.ToString("yyyy-MM"), DateTime.Now.AddMonths(11).ToString("yyyy-MM")), (((string)o["NorlaTraStartDate"])[..7], ((string)o["NorlaTraEndDate"])[..7]));
        }
    }
}
