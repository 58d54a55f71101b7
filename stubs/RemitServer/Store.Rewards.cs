// Stands in for the back end's reward tables: point history, the gift catalogue and its exchanges, discount coupons, invite codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        List<JsonObject> gifts, coupons;

        // Gifts {id, CountryId, title, content, point, gift_type (1 asks first), product_type (2 goods sent as a message, 3 a coupon), stock,
        // price and days (the coupon's fee cut and validity), payment_type, message}; seed "Gifts".
        public List<JsonObject> Gifts
        {
            get { lock (Seed) return gifts ??= Seeded("Gifts").ToList(); }
        }

        // Coupons {id, ARC, discount_code, price (fee cut, NTD), memo, payment_type, expire_date}; seed "Coupons", where "days" dates the expiry from today.
        public List<JsonObject> Coupons
        {
            get
            {
                lock (Seed)
                    return coupons ??= Seeded("Coupons").Select((n, i) =>
                    {
                        var c = Dated(n, "expire_date", "yyyy-MM-dd");
                        c["id"] = i + 1;
                        return c;
                    }).ToList();
            }
        }

        // A coupon is used (1) once an order not cancelled carries it, expired (-1) after its day (Taiwan time), else unused (0).
        public int CouponStatus(JsonObject c) =>
            Orders.Values.Any(o => (int?)o["MemberDiscountID"] == (int)c["id"] && (int?)o["StatusKey"] != -1) ? 1
            : Day(c["expire_date"]) < DateTime.UtcNow.AddHours(8).Date ? -1 : 0;

        public IEnumerable<JsonObject> CouponsOf(JsonObject m) => Coupons.Where(c => (string)c["ARC"] == ArcOf(m));

        // A member's ARC, also before a login has copied its key into the record.
        public string ArcOf(JsonObject m) => (string)m["ARC"] ?? Members.FirstOrDefault(p => p.Value == m).Key;

        // The fee cut of the member's coupon when it may still be used, else null.
        public int? CouponPrice(JsonObject m, int? id) =>
            CouponsOf(m).FirstOrDefault(c => (int)c["id"] == id) is JsonObject c && CouponStatus(c) == 0 ? (int)c["price"] : null;

        public JsonObject AddCoupon(JsonObject m, string code, int price, string memo, int paymentType, int days)
        {
            var c = new JsonObject
            {
                ["id"] = Coupons.Count + 1, ["ARC"] = ArcOf(m), ["discount_code"] = code, ["price"] = price, ["memo"] = memo,
                ["payment_type"] = paymentType, ["expire_date"] = DateTime.Today.AddDays(days).ToString("yyyy-MM-dd")
            };
            Coupons.Add(c);
            return c;
        }

        // The point history, newest first: the member's "PointLogs" {date, log, point} (seeded, gift exchanges) and the points orders used.
        // Their sum is the balance "Point", which AddOrder and gift exchanges keep.
        public List<JsonObject> PointLogs(JsonObject m) => (m["PointLogs"]?.AsArray() ?? new JsonArray()).Select(n => Dated(n.AsObject(), "date", "yyyy-MM-dd HH:mm"))
            .Concat(OrdersOf(m).Where(o => (int?)o["Point"] > 0).Select(o => new JsonObject
            {
                ["date"] = DateTime.Parse((string)o["CreateDate"]).ToString("yyyy-MM-dd HH:mm"), ["log"] = (string)o["OrderNo"], ["point"] = -(int)o["Point"]
            })).OrderByDescending(l => (string)l["date"]).ToList();

        // Points earned last year that are still left (spent points go first to the oldest); they expire at the end of this year.
        public int LastYearPoints(JsonObject m)
        {
            var logs = PointLogs(m);
            int y = DateTime.Today.Year - 1;
            int earned = logs.Where(l => l["date"].ToString().StartsWith(y.ToString()) && (int)l["point"] > 0).Sum(l => (int)l["point"]);
            int spent = -logs.Where(l => string.Compare((string)l["date"], y.ToString()) >= 0 && (int)l["point"] < 0).Sum(l => (int)l["point"]);
            return Math.Clamp(earned - spent, 0, (int?)m["Point"] ?? 0);
        }

        public static string Picture(string text) =>
            $"data:image/svg+xml;utf8,<svg xmlns='http://www.w3.org/2000/svg'><text y='20'>{text.Replace("&", "&amp;").Replace("<", "&lt;")}</text></svg>";
    }
}
