// Stands in for the back end's order table: remittance orders keyed by order number, with the rates, fees and limits they are made under.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        Dictionary<string, JsonObject> orders;

        // Each order is the Order the client posted (Amount, Rate, ServiceCharge, Discount, Point, Promo, TotalAmount, TransferAmount, Currency,
        // PaymentType, Recipient*, Bank*, NorlaTra*, ...) plus OrderNo, member_id, ARC, PinCode, ATMBankCode/Account, ExpireDate, CreateDate, StatusKey (0 new);
        // the seed's "Orders" are those the back office has moved on (StatusKey 3 done, FixStatus 1 the recipient's name to fix).
        public Dictionary<string, JsonObject> Orders
        {
            get
            {
                lock (Seed)
                    return orders ??= Seeded("Orders").ToDictionary(o => (string)o["OrderNo"]);
            }
        }

        public IEnumerable<JsonObject> OrdersOf(JsonObject m) => Orders.Values.Where(o => (string)o["ARC"] == (string)m["ARC"]);

        // Seed "Remit": per currency {ServiceCharge, MaxAmountByOrder, Promo (a running promotion's fee cut), Messages}; seed "MonthlyMax" caps a member's NTD per month.
        public JsonObject Remit(string currency) => Seed["Remit"][currency ?? ""]?.AsObject();

        // NTD for 1 USD; for other currencies how much 1 NTD buys (seed "Rates").
        public double? RateOf(string currency) =>
            (double?)Seed["Rates"][currency ?? ""] is double r ? currency == "USD" ? Math.Round(1 / r, 2) : r : null;

        // What is left of the member's monthly maximum caps the per-order maximum.
        public int MaxAmount(JsonObject m, string currency)
        {
            var month = DateTime.Now.ToString("yyyy-MM");
            int used = OrdersOf(m).Where(o => ((string)o["CreateDate"] ?? "").StartsWith(month) && (int?)o["StatusKey"] != -1).Sum(o => (int?)o["Amount"] ?? 0);
            return Math.Max(0, Math.Min((int)Remit(currency)["MaxAmountByOrder"], (int)Seed["MonthlyMax"] - used));
        }

        // Fee cut of a promo code (seed "PromoCodes") or of the member's usable coupon with that code, else null.
        public int? PromoDiscount(JsonObject m, string code) => string.IsNullOrEmpty(code) ? null : (int?)Seed["PromoCodes"]?[code.ToUpperInvariant()]
            ?? CouponsOf(m).Where(c => (string)c["discount_code"] == code).Select(c => CouponPrice(m, (int)c["id"])).FirstOrDefault(p => p != null);

        // Books the order: number, store pin code and TSIB virtual account; the points used leave the member's balance.
        public JsonObject AddOrder(JsonObject m, JsonObject o)
        {
            var now = DateTime.Now;
            string no = $"BV{now:yyMMdd}{Orders.Count + 1:D5}";
            o["OrderNo"] = no;
            o["id"] = Orders.Values.Select(x => (int?)x["id"] ?? 0).DefaultIfEmpty().Max() + 1;
            o["member_id"] = (int)m["MemberID"];
            o["ARC"] = (string)m["ARC"];
            o["PinCode"] = "P" + random.Next(100000000, 999999999);
            o["ATMBankCode"] = "812";
            o["ATMBankAccount"] = "9527" + no.Substring(2);
            o["ExpireDate"] = now.AddDays(3).ToString("yyyy/MM/dd HH:mm");
            o["ATMExpireDate"] = (string)o["ExpireDate"];
            o["CreateDate"] = now.ToString("yyyy-MM-ddTHH:mm:ss");
            o["StatusKey"] = 0;
            m["Point"] = ((int?)m["Point"] ?? 0) - ((int?)o["Point"] ?? 0);
            return Orders[no] = o;
        }
    }
}
