// Stands in for the back end's rate and order endpoints (rate pages, order pages): rate, fee and limit, member status, promo check, placing the order.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class OrderApi
    {
        // Data3Service.LoadInfoAsync / LoadInfo2Async: {Rate, ServiceCharge, MaxAmountByOrder, Messages [{Title, Content}], Promo {promo_price} or null}.
        static IResult Info(Store s, int member_id, string currency)
        {
            lock (s)
            {
                if (s.MemberById(member_id) is not JsonObject m) return Fail(s, "9003", "LoginAgain", null);
                if (s.RateOf(currency) is not double rate || s.Remit(currency) is not JsonObject r) return Fail(s, "9004", "NoCurrency", m);
                return StartApi.Ok(new JsonObject
                {
                    ["Rate"] = rate,
                    ["ServiceCharge"] = (int)r["ServiceCharge"],
                    ["MaxAmountByOrder"] = s.MaxAmount(m, currency),
                    ["Messages"] = r["Messages"]?.DeepClone() ?? new JsonArray(),
                    ["Promo"] = (int?)r["Promo"] is int p ? new JsonObject { ["promo_price"] = p } : null
                });
            }
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // query t, member_id, hash, version, device, currency [, app_type | payment_type (v2.0)].
            g.MapGet("/v3.0/Info", (int member_id, string currency) => Info(s, member_id, currency));
            g.MapGet("/v2.0/Info", (int member_id, string currency) => Info(s, member_id, currency));

            // DataService.CheckStatusAsync; query t, member_id, login_token, hash: only an approved member (Status 2) may send.
            g.MapGet("/v1.0/CheckStatus", (int member_id, string login_token) =>
            {
                lock (s)
                {
                    var m = s.MemberByToken(login_token);
                    if (m == null || (int?)m["MemberID"] != member_id) return Fail(s, "9003", "LoginAgain", s.MemberById(member_id));
                    return (int?)m["Status"] == 2 ? StartApi.Ok(null) : Fail(s, "9013", "NotApproved", m);
                }
            });

            // Data3Service.LoadCheckAsync; query t, member_id, hash, version, device, currency, promo_code, device_id: {Rate, discount (the code's fee cut)}.
            g.MapGet("/v3.0/Check", (int member_id, string currency, string promo_code) =>
            {
                lock (s)
                {
                    if (s.MemberById(member_id) is not JsonObject m) return Fail(s, "9003", "LoginAgain", null);
                    if (s.RateOf(currency) is not double rate) return Fail(s, "9004", "NoCurrency", m);
                    var d = new JsonObject { ["Rate"] = rate };
                    if (string.IsNullOrEmpty(promo_code)) return StartApi.Ok(d);
                    if (s.PromoDiscount(m, promo_code) is not int cut) return Fail(s, "9020", "BadPromo", m);
                    d["discount"] = cut;
                    return StartApi.Ok(d);
                }
            });

            // Data3Service.CreateOrderAsync; query t, hash, device_id, version, device, token; body Order.
            // data "pincode;orderNo;total;atmBankCode;atmBankAccount;expireDate"; "9100" sends the member back to log in.
            // The body is read case-sensitively: an Order carries both RecipientId (the record) and RecipientID (the ID card number).
            g.MapPost("/v3.0/Order", async (string token, HttpRequest q) =>
            {
                var o = (await JsonNode.ParseAsync(q.Body)).AsObject();
                lock (s)
                {
                    if (s.MemberByToken(token) is not JsonObject m) return Fail(s, "9100", "LoginAgain", null);
                    string t = (string)o["Token"], cur = (string)o["Currency"];
                    if (!string.IsNullOrEmpty(t) && s.OrdersOf(m).FirstOrDefault(x => (string)x["Token"] == t) is JsonObject same) return StartApi.Ok(Reply(same));
                    if ((int?)m["Status"] != 2) return Fail(s, "9013", "NotApproved", m);
                    if (s.Remit(cur) == null) return Fail(s, "9004", "NoCurrency", m);
                    int amount = (int?)o["Amount"] ?? 0, point = (int?)o["Point"] ?? 0, fee = (int?)o["ServiceCharge"] ?? 0, cut = (int?)o["Discount"] ?? 0;
                    if (amount < 50 || amount > s.MaxAmount(m, cur)) return Fail(s, "9021", "OverLimit", m);
                    if (point < 0 || point > ((int?)m["Point"] ?? 0)) return Fail(s, "9022", "NoPoints", m);
                    if (o["MemberDiscountID"] is JsonNode c ? s.CouponPrice(m, (int)c) == null : !string.IsNullOrEmpty((string)o["Promo"]) && s.PromoDiscount(m, (string)o["Promo"]) == null)
                        return Fail(s, "9020", "BadPromo", m);
                    if (cut < 0 || cut > fee) return Fail(s, "9023", "BadDiscount", m);
                    var r = (int?)o["RecipientId"] is int rid and > 0 ? s.RecipientsOf(m).FirstOrDefault(x => (int)x["id"] == rid && (int?)x["status"] != 0) : null;
                    if (r == null && ((int?)o["RecipientId"] > 0 || string.IsNullOrEmpty((string)o["RecipientName"]))) return Fail(s, "9026", "NoRecipient", m);
                    // Blanks the list left out are filled from the recipient's record.
                    foreach (var (k, v) in new[] { ("RecipientName", "name"), ("BankName", "bank_name"), ("BankAccount", "bank_account"), ("RecipientPhone", "phone"), ("Address", "address"), ("RecipientID", "recipient_id") })
                        if (r != null && string.IsNullOrEmpty((string)o[k])) o[k] = (string)r[v];
                    if (r != null && (int?)o["BankID"] is null or 0) o["BankID"] = (int)r["bank_id"];
                    o["TotalAmount"] = fee + amount - cut;
                    o.Remove("login_token");
                    return StartApi.Ok(Reply(s.AddOrder(m, o)));
                }
            });
        }

        static string Reply(JsonObject o) => $"{o["PinCode"]};{o["OrderNo"]};{o["TotalAmount"]};{o["ATMBankCode"]};{o["ATMBankAccount"]};{o["ExpireDate"]}";
    }
}
