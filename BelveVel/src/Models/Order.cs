/*
 * Order data model serialized with Newtonsoft.Json, carrying raw server fields plus display flags
 * and texts. The JsonIgnore properties derive display values from those fields at read time, so
 * they are never serialized and change whenever PaymentMode, PaymentType, StatusKey, BankName,
 * BankID or the app language changes.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class Order
    {
        public int id { get; set; }
        public int member_id { get; set; }
        public string login_token { get; set; }
        public string Token { get; set; }
        public string OrderNo { get; set; }
        public int Country_id { get; set; }
        public string Currency { get; set; }
        public double Rate { get; set; }
        public int Amount { get; set; }
        public int ServiceCharge { get; set; }
        public int Discount { get; set; }
        public int Point { get; set; }
        public string Promo { get; set; }
        public int? MemberDiscountID { get; set; }
        public int TotalAmount { get; set; }
        public double TransferAmount { get; set; }
        public DateTime? TransferTime { get; set; }
        public DateTime? CreateDate { get; set; }
        public string ExpireDate { get; set; }
        public string Status { get; set; }
        public int StatusKey { get; set; }
        public int FixStatus { get; set; }
        public string FixName { get; set; }
        public string Reson { get; set; }
        public string RecipientID { get; set; }
        public int RecipientId { get; set; }
        public string RecipientName { get; set; }
        public string RecipientPhone { get; set; }
        public string Address { get; set; }
        public string Location { get; set; }
        public int? BankID { get; set; }
        public string BankName { get; set; }
        public string BankAccount { get; set; }
        public string PinCode { get; set; }
        public string Password { get; set; }
        public int PaymentType { get; set; }
        public int? PaymentMode { get; set; }
        public int PaymentLevel1 { get; set; }
        public int PaymentLevel2 { get; set; }
        public string NorlaTraID { get; set; }
        public DateTime? NorlaTraStartDate { get; set; }
        public DateTime? NorlaTraEndDate { get; set; }
        public string IRemitPRN { get; set; }
        public int IRemitPrice { get; set; }
        public string ATMBankName { get; set; }
        public string ATMBankCode { get; set; }
        public string ATMBankAccount { get; set; }
        public string ATMExpireDate { get; set; }
        public ATM atm { get; set; }
        public int can_edit { get; set; }
        public bool is_can_edit { get; set; }
        public bool FromList { get; set; }
        public bool isShowCustomer { get; set; }
        public bool IsShowATM { get; set; }
        public bool IsShowBarcode { get; set; }
        public bool IsShowButton { get; set; }
        public bool IsShowFB { get; set; }
        public bool IsShowFixNameButton { get; set; }
        public bool IsShowShared { get; set; }
        public bool ShowBank { get; set; }
        public bool ShowBankAccount { get; set; }
        public bool ShowPassword { get; set; }
        public bool ShowStatus { get; set; }
        public bool ShowUserID { get; set; }
        public string ShowButtonName { get; set; }
        public string Text90 { get; set; }
        public string Text91 { get; set; }
        public string Text92 { get; set; }
        public string Text93 { get; set; }
        public string Text94 { get; set; }
        public string Text95 { get; set; }
        public string Text247 { get; set; }

        /// <summary>
        /// Index 0 is empty, so PaymentMode values 1 to 7 index straight into the names.
        /// </summary>
        static readonly string[] modes = { "", "Cebuana", "M Lhuillier", "BDO/SM Mall/Palawan Pawn shop", "LBC Express", "Puregold", "RD Pawnshop", "Landbank" };

        /// <summary>
        /// A null PaymentMode makes both lifted comparisons false and yields null; 3 yields the
        /// fourth name; 0, or 8 and above, fall back to the number as text, e.g. "8".
        /// </summary>
        [JsonIgnore]
        public string PaymentModeString => PaymentMode > 0 && PaymentMode < modes.Length ? modes[PaymentMode.Value] : PaymentMode?.ToString();

        /// <summary>
        /// Only 1 and 2 have labels; any other PaymentType, e.g. 4, shows as its number, "4".
        /// </summary>
        [JsonIgnore]
        public string PaymentTypeString => PaymentType == 1 ? "Cash Pick Up" : PaymentType == 2 ? "Bank Account" : PaymentType.ToString();

        /// <summary>
        /// Builds a name from StatusKey (-1 cancel, 1 Paid, 2 exchange, 3 done, anything else new)
        /// and the current AppData.Language (IDR gives _indo, PHP gives _ph, any other gives _vn);
        /// e.g. StatusKey 2 under PHP gives "order_line_exchange_ph".
        /// </summary>
        [JsonIgnore]
        public string status_line => "order_line_" + (StatusKey == -1 ? "cancel" : StatusKey == 1 ? "Paid" : StatusKey == 2 ? "exchange" : StatusKey == 3 ? "done" : "new")
            + (AppData.Language == (int)Models.Language.Types.IDR ? "_indo" : AppData.Language == (int)Models.Language.Types.PHP ? "_ph" : "_vn");

        /// <summary>
        /// -1 is red and 3 is green; every other key, including 0, 1 and 2, gets the orange
        /// #FF9D00.
        /// </summary>
        [JsonIgnore]
        public Color StatusColor => StatusKey == -1 ? Color.Red : StatusKey == 3 ? Color.Green : Color.FromHex("#FF9D00");

        /// <summary>
        /// BankID is zero-padded to three digits and a null id counts as 0, e.g. BankName "Abc"
        /// with BankID 7 gives "Abc_007"; a null BankName gives "_007".
        /// </summary>
        [JsonIgnore]
        public string BankIcon => BankName + "_" + (BankID ?? 0).ToString("000");
    }
}
