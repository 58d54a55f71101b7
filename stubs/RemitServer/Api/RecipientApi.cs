// Stands in for the back end's recipient endpoints (recipient lists, add/edit pages, bank list, bank-account name checks) of every flavour.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class RecipientApi
    {
        // Add: POST v1.0/Recipient (IDR, Thai), v1.0/Recipient2 (VND), v1.0/Recipient3 and v3.0/Recipient3 (PHP); query t, hash; body RecipientUser. data = the new id.
        static IResult Add(Store s, JsonObject b)
        {
            lock (s)
            {
                if (s.MemberByToken((string)b["login_token"]) is not JsonObject m) return Fail(s, "9009", "LoginAgain", null);
                if (s.FillRecipient(new JsonObject(), b, Store.Country(m), out var e) is not JsonObject r) return Fail(s, "9040", e, m);
                return StartApi.Ok((int)s.AddRecipient(m, r)["id"]);
            }
        }

        // Edit: PUT v6.0/Recipient1/2/3; body RecipientUser with id, and OrderId when an order's recipient name is fixed (the order takes the new details).
        static IResult Update(Store s, JsonObject b)
        {
            lock (s)
            {
                if (s.MemberByToken((string)b["login_token"]) is not JsonObject m) return Fail(s, "9009", "LoginAgain", null);
                if (Own(s, m, (int?)b["id"]) is not JsonObject r) return Fail(s, "9041", "NoSuchRecipient", m);
                if (s.FillRecipient(r.DeepClone().AsObject(), b, Store.Country(m), out var e) is not JsonObject c) return Fail(s, "9040", e, m);
                foreach (var p in c.ToList()) r[p.Key] = p.Value?.DeepClone();
                r["fix_status"] = 0;
                if ((int?)b["OrderId"] is int id && s.OrdersOf(m).FirstOrDefault(o => (int?)o["id"] == id) is JsonObject o)
                {
                    foreach (var (k, v) in new[] { ("RecipientName", "name"), ("RecipientID", "recipient_id"), ("Address", "address"), ("BankName", "bank_name"), ("BankAccount", "bank_account") })
                        o[k] = (string)r[v];
                    o["BankID"] = (int)r["bank_id"];
                    o["FixStatus"] = 0;
                }
                return StartApi.Ok(null);
            }
        }

        static JsonObject Own(Store s, JsonObject m, int? id) => s.Recipient(id ?? 0) is JsonObject r && (string)r["ARC"] == (string)m["ARC"] ? r : null;

        // Lists; query [payment_type,] t, hash.
        static IResult List(Store s, string token, int? type, bool pascal)
        {
            lock (s)
                return s.MemberByToken(token) is JsonObject m
                    ? StartApi.Ok(new JsonArray(s.RecipientsOf(m, type).Select(r => (JsonNode)Store.RecipientView(r, pascal)).ToArray())) : Fail(s, "9009", "LoginAgain", null);
        }

        // The bank's answer to a name check: holder, bank, account and a note on whether the name typed matches.
        static IResult Holder(Store s, JsonObject m, string bank, string account, string typed)
        {
            if (s.AccountHolder(bank, account) is not string h) return Fail(s, "0100", "NoSuchAccount", m);
            var same = typed == null || Store.Plain(typed) == h;
            return StartApi.Ok(new JsonObject { ["name"] = h, ["bank"] = bank, ["account"] = account, ["message"] = s.Message(same ? "NameMatches" : "NameDiffers", Store.Country(m)) });
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            foreach (var p in new[] { "/v1.0/Recipient", "/v1.0/Recipient2", "/v1.0/Recipient3", "/v3.0/Recipient3" }) g.MapPost(p, (JsonObject b) => Add(s, b));
            foreach (var n in new[] { 1, 2, 3 }) g.MapPut("/v6.0/Recipient" + n, (JsonObject b) => Update(s, b));

            // v1.0/Recipient: every recipient of the member (PascalCase); v1.0/Recipient2, v3.0/Recipient2 and v3.0/Recipient3: those of one payout type.
            g.MapGet("/v1.0/Recipient/{token}", (string token) => List(s, token, null, true));
            foreach (var p in new[] { "/v1.0/Recipient2/{token}", "/v3.0/Recipient2/{token}", "/v3.0/Recipient3/{token}" })
                g.MapGet(p, (string token, int payment_type) => List(s, token, payment_type, false));

            // Data6Service.LoadRecipient2Async / LoadRecipient3Async; query id, t, hash.
            foreach (var p in new[] { "/v6.0/Recipient2/{token}", "/v6.0/Recipient3/{token}" })
                g.MapGet(p, (string token, int id) =>
                {
                    lock (s)
                    {
                        if (s.MemberByToken(token) is not JsonObject m) return Fail(s, "9009", "LoginAgain", null);
                        return Own(s, m, id) is JsonObject r ? StartApi.Ok(Store.RecipientView(r, false)) : Fail(s, "9041", "NoSuchRecipient", m);
                    }
                });

            // Data3Service.DelRecipientAsync {memberid, recipientid, token, time, version, hash}.
            g.MapPost("/v3.0/DelRecipient", (JsonObject b) =>
            {
                lock (s)
                {
                    if (s.MemberByToken((string)b["token"]) is not JsonObject m || (int?)m["MemberID"] != (int?)b["memberid"]) return Fail(s, "9009", "LoginAgain", null);
                    if (Own(s, m, (int?)b["recipientid"]) is not JsonObject r) return Fail(s, "9041", "NoSuchRecipient", m);
                    s.Recipients.Remove(r);
                    return StartApi.Ok(null);
                }
            });

            // Data3Service.GetBankAsync; query id (country), t: [{key, value}].
            g.MapGet("/v3.0/Bank", (int id) => StartApi.Ok(s.Banks(id)));

            // VND bank transfer: the bank's holder of the account typed ("0100" + message when the bank has no such account); query t, hash; body RecipientUser.
            g.MapPost("/v3.0/CheckRecipient2", (JsonObject b) =>
            {
                lock (s)
                    return s.MemberByToken((string)b["login_token"]) is JsonObject m ? Holder(s, m, (string)b["BankName"], (string)b["BankAccount"], (string)b["RecipientName"])
                        : Fail(s, "9009", "LoginAgain", null);
            });

            // A saved VND recipient checked with its bank; the update takes the holder's name and marks it checked (api_type 1). Query recipient_id, t, hash.
            g.MapGet("/v3.0/CheckQuickRecipient2", (int recipient_id) =>
            {
                lock (s)
                    return s.Recipient(recipient_id) is JsonObject r ? Holder(s, s.Members.Values.FirstOrDefault(m => (string)m["ARC"] == (string)r["ARC"]), (string)r["bank_name"], (string)r["bank_account"], (string)r["name"])
                        : Fail(s, "9041", "NoSuchRecipient", null);
            });
            g.MapGet("/v3.0/UpdateQuickRecipient2", (int recipient_id) =>
            {
                lock (s)
                {
                    if (s.Recipient(recipient_id) is not JsonObject r || s.AccountHolder((string)r["bank_name"], (string)r["bank_account"]) is not string h) return Fail(s, "9041", "NoSuchRecipient", null);
                    r["name"] = h;
                    r["api_type"] = 1;
                    return StartApi.Ok(null);
                }
            });
        }
    }
}
