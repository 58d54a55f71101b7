// Stands in for the back end's reward endpoints: points, gifts, discount coupons, invite code and share link, and the Facebook receipt image.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class RewardApi
    {
        static string Host(HttpRequest r) => $"{r.Scheme}://{r.Host}";

        static string InviteCode(JsonObject m) => (string)(m["InviteCode"] ??= new[] { "", "ID", "VN", "PH", "TH" }[Store.Country(m)] + ((int)m["MemberID"]).ToString("D4"));

        static IResult Exchange(Store s, JsonObject m, int id)
        {
            if (s.Gifts.FirstOrDefault(x => (int)x["id"] == id && (int)x["CountryId"] == Store.Country(m)) is not JsonObject g) return Fail(s, "9004", "NoGift", m);
            if ((int)g["stock"] <= 0) return Fail(s, "9005", "GiftGone", m);
            int point = (int)g["point"], left = ((int?)m["Point"] ?? 0) - point;
            if (left < 0) return Fail(s, "9022", "GiftNoPoints", m);
            m["Point"] = left;
            g["stock"] = (int)g["stock"] - 1;
            (m["PointLogs"] ??= new JsonArray()).AsArray().Add(new JsonObject { ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), ["log"] = (string)g["title"], ["point"] = -point });
            if ((int)g["product_type"] == 3)
                s.AddCoupon(m, $"G{s.Coupons.Count + 1:D4}", (int)g["price"], (string)g["title"], (int?)g["payment_type"] ?? 0, (int)g["days"]);
            else if ((int)g["product_type"] == 2)
                s.AddMessage(m, 1, (string)g["title"], string.Format(s.Message("GiftSent", Store.Country(m)), g["title"], Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant()));
            return StartApi.Ok(left);
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // Data3Service.LoadPoint2ListAsync; query t, hash: {last_year, last_year_point, logs [{date, log, point}]}.
            g.MapGet("/v3.0/Point2/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(new JsonObject
            {
                ["point"] = (int?)m["Point"] ?? 0, ["last_year"] = (DateTime.Today.Year - 1).ToString(), ["last_year_point"] = s.LastYearPoints(m),
                ["logs"] = new JsonArray(s.PointLogs(m).Select(l => (JsonNode)new JsonObject { ["date"] = (string)l["date"], ["log"] = (string)l["log"], ["point"] = ((int)l["point"]).ToString("+0;-0") }).ToArray())
            })));

            // Data6Service.LoadGiftsListAsync; query t, hash: the member's country's gifts.
            g.MapGet("/v6.0/Gifts/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(new JsonArray(s.Gifts.Where(x => (int)x["CountryId"] == Store.Country(m)).Select(x => (JsonNode)new JsonObject
            {
                ["id"] = (int)x["id"], ["title"] = (string)x["title"], ["content"] = (string)x["content"], ["point"] = (int)x["point"], ["gift_type"] = (int)x["gift_type"],
                ["has_product"] = (int)x["stock"] > 0 ? 1 : 0, ["product_type"] = (int)x["product_type"], ["image"] = Store.Picture($"{x["title"]} - {x["point"]}"),
                ["expire_date"] = x["days"] != null ? DateTime.Today.AddDays((int)x["days"]).ToString("yyyy-MM-dd") : null, ["message"] = (string)x["message"]
            }).ToArray()))));
            // Data6Service.ExchangeGiftAsync; query t, hash, id: data is the balance left.
            g.MapGet("/v6.0/ExchangeGift/{token}", (string token, int id) => WithMember(s, token, m => Exchange(s, m, id)));

            // Data3Service.LoadDiscountListAsync; query t, hash.
            g.MapGet("/v3.0/Discount/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(new JsonArray(s.CouponsOf(m).Select(c => (JsonNode)new JsonObject
            {
                ["id"] = (int)c["id"], ["discount_code"] = (string)c["discount_code"], ["expire_date"] = (string)c["expire_date"], ["price"] = (int)c["price"], ["memo"] = (string)c["memo"],
                ["payment_type"] = (int)c["payment_type"], ["status"] = s.CouponStatus(c), ["image"] = Store.Picture($"{c["price"]} NT - {c["discount_code"]} - {c["expire_date"]}")
            }).ToArray()))));
            // Data3Service.CheckDiscountAsync; query t, hash, id: data is the coupon's fee cut.
            g.MapGet("/v3.0/CheckDiscount/{token}", (string token, int id) => WithMember(s, token, m =>
                s.CouponsOf(m).FirstOrDefault(c => (int)c["id"] == id) is not JsonObject c ? Fail(s, "9006", "NoCoupon", m)
                : s.CouponStatus(c) switch { 0 => StartApi.Ok((int)c["price"]), 1 => Fail(s, "9007", "CouponUsed", m), _ => Fail(s, "9008", "CouponExpired", m) }));

            // Data3Service.GetInviteCode {deviceId, loginToken}.
            g.MapPost("/v3.0/GetInviteCode", (JsonObject b) => WithMember(s, (string)b["loginToken"], m => StartApi.Ok(InviteCode(m))));
            // Data3Service.LoadShareDefaultData; query token, time: {url (the share picture), text with {invite_code} and {url}}.
            g.MapGet("/v3.0/ShardDefaultInfo", (HttpRequest r, string token) => WithMember(s, token, m => StartApi.Ok(new JsonObject
            {
                ["url"] = $"{Host(r)}/share/{Store.Country(m)}", ["text"] = (string)s.Seed["Share"]["Text"][Store.Country(m).ToString()]
            })));
            // Data6Service.GetShareLink {deviceId, loginToken}: the invite link that opens the app with the referral.
            g.MapPost("/googleapi/GetShareLink", (JsonObject b) => WithMember(s, (string)b["loginToken"], m => StartApi.Ok(string.Format((string)s.Seed["Share"]["Link"], InviteCode(m)))));

            // Data6Service.GetFBSharedImageUrlAsync (FBShareImageUrl); query no: the order's receipt picture.
            g.MapGet("/fb/GetFBShareImage", (HttpRequest r, string no) =>
            {
                lock (s) return s.Orders.ContainsKey(no ?? "") ? StartApi.Ok($"{Host(r)}/fb/Receipt/{no}") : Fail(s, "9001", "NoOrder", null);
            });
        }

        // The pictures the links above name.
        public static void MapRoot(IEndpointRouteBuilder g, Store s)
        {
            g.MapGet("/share/{country}", (int country) => Results.Content(Store.Picture((string)s.Seed["Share"]["Image"][country.ToString()] ?? "").Split(',', 2)[1], "image/svg+xml"));
            g.MapGet("/fb/Receipt/{no}", (string no) =>
            {
                lock (s)
                    return s.Orders.TryGetValue(no, out var o)
                        ? Results.Content(Store.Picture($"{no} - {o["Amount"]} NTD - {o["TransferAmount"]} {o["Currency"]} - {o["RecipientName"]}").Split(',', 2)[1], "image/svg+xml")
                        : Results.NotFound();
            });
        }
    }
}
