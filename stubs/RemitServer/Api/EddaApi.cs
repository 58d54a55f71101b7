// Stands in for the payment back end's eDDA (Syralor direct debit) endpoints and the bank's web steps (SyralorService, SyralorWebPage).
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class EddaApi
    {
        static IResult Page(string body, int status = 200) => PayApi.Html("Syralor eDDA", body, status);

        static string Link(string href, string text) => $"<p><a href=\"{WebUtility.HtmlEncode(href)}\">{WebUtility.HtmlEncode(text)}</a></p>";

        // The bank page of a new session, on the payment host beside the calling endpoint.
        static IResult Web(Store s, HttpRequest r, JsonObject m, string action, string orderNo = null)
        {
            var o = s.OpenBankSession(m, action, orderNo);
            var path = r.Path.Value;
            return StartApi.Ok(new JsonObject { ["url"] = $"{r.Scheme}://{r.Host}{path.Substring(0, path.LastIndexOf('/'))}/Bank/{o["Id"]}", ["Authorization"] = o["Authorization"].DeepClone() });
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // hasBindingSyralor; query id (member), device_id, t, hash: data {has, account}.
            g.MapGet("/SyralorEdda/hasBindingSyralor", (int id) =>
            {
                lock (s)
                    return s.MemberById(id) is JsonObject m ? StartApi.Ok(new JsonObject { ["has"] = m["Syralor"] != null, ["account"] = (string)m["Syralor"]?["Account"] })
                        : Fail(s, "9301", "EddaNoMember", null);
            });
            // BindingAccountWeb {member_id, device_id, action: bind | chgpwd | forgetpwd}; query t, hash: data {url, Authorization}.
            g.MapPost("/SyralorEdda/BindingAccountWeb", (JsonObject b, HttpRequest r) =>
            {
                string action = (string)b["action"];
                lock (s)
                {
                    if (s.MemberById(int.TryParse((string)b["member_id"], out var id) ? id : 0) is not JsonObject m) return Fail(s, "9301", "EddaNoMember", null);
                    if (action != "bind" && action != "chgpwd" && action != "forgetpwd") return Fail(s, "9304", "EddaAction", m);
                    if ((m["Syralor"] != null) == (action == "bind")) return Fail(s, action == "bind" ? "9302" : "9303", action == "bind" ? "EddaBound" : "EddaNotBound", m);
                    return Web(s, r, m, action);
                }
            });
            // unBind {member_id}; query t, hash.
            g.MapPost("/SyralorEdda/unBind", (JsonObject b) =>
            {
                lock (s)
                {
                    if (s.MemberById(int.TryParse((string)b["member_id"], out var id) ? id : 0) is not JsonObject m) return Fail(s, "9301", "EddaNoMember", null);
                    if (m["Syralor"] == null) return Fail(s, "9303", "EddaNotBound", m);
                    m.Remove("Syralor");
                    return StartApi.Ok(null);
                }
            });

            // PaymentWeb {order_no}; query t, hash: the bank's page to pay an unpaid order from the member's linked account.
            g.MapPost("/SyralorEdda/PaymentWeb", (JsonObject b, HttpRequest r) =>
            {
                lock (s)
                {
                    if (s.OrderOf((string)b["order_no"]) is not JsonObject o || (int)o["StatusKey"] != 0) return Fail(s, "9031", "NoOrder", null);
                    var m = s.MemberById((int)o["member_id"]);
                    return m["Syralor"] == null ? Fail(s, "9303", "EddaNotBound", m) : Web(s, r, m, "pay", (string)o["OrderNo"]);
                }
            });

            // The bank's first step, opened by SyralorWebPage with the session's Authorization header.
            g.MapGet("/SyralorEdda/Bank/{id}", (string id, HttpRequest r) =>
            {
                lock (s)
                {
                    if (!s.BankSessions.TryGetValue(id, out var o) || (string)r.Headers.Authorization != (string)o["Token"]) return Page("<p>401 Unauthorized</p>", 401);
                    var m = s.MemberById((int)o["MemberID"]);
                    var acc = (string)m["Syralor"]?["Account"];
                    var body = (string)o["Action"] switch
                    {
                        "bind" => "<p>Choose the account to link to BelveVel</p>" + string.Concat((m["SyralorAccounts"]?.AsArray() ?? new JsonArray()).Select(a => Link($"{id}/ok?account={a}", $"Account {a}"))),
                        "chgpwd" => $"<p>Change the payment password of account {acc}; the new one is sent by SMS</p>" + Link($"{id}/ok", "Confirm"),
                        "pay" => $"<p>Pay order {o["OrderNo"]}: NT$ {s.OrderOf((string)o["OrderNo"])["TotalAmount"]} from account {acc}</p>" + Link($"{id}/ok", "Pay"),
                        "forgetpwd" => $"<p>Reset the forgotten payment password of account {acc}; the new one is sent by SMS</p>" + Link($"{id}/ok", "Confirm"),
                        _ => ""
                    };
                    return Page(body + Link($"{id}/cancel", "Cancel"));
                }
            });
            // The bank's result: ok?account= (bind) or cancel; the page's link reports the result to the app through its JavaScript bridge.
            g.MapGet("/SyralorEdda/Bank/{id}/{step}", (string id, string step, string account) =>
            {
                lock (s)
                {
                    if (!s.BankSessions.Remove(id, out var o)) return Page("<p>This step has expired</p>", 410);
                    var m = s.MemberById((int)o["MemberID"]);
                    string action = (string)o["Action"], fn = action == "pay" ? "sendRedEnvelope" : "bindingAccount";
                    if (step == "ok" && action == "bind" && m["SyralorAccounts"]?.AsArray().Any(a => (string)a == account) == true)
                        m["Syralor"] = new JsonObject { ["Account"] = account, ["BoundAt"] = System.DateTime.Now.ToString("s") };
                    else if (step == "ok" && (action == "chgpwd" || action == "forgetpwd") && m["Syralor"] is JsonObject sy)
                        s.SendSmsText((string)m["Phone"], "Syralor: " + (string)(sy["Password"] = s.NewPassword()));
                    else if (step == "ok" && action == "pay" && m["Syralor"] != null && s.OrderOf((string)o["OrderNo"]) is JsonObject order && (int)order["StatusKey"] == 0)
                    {
                        order["StatusKey"] = 1;
                        order["PaidBy"] = "eDDA " + m["Syralor"]["Account"];
                    }
                    else return Page("<p>Cancelled</p>" + Link($"javascript:{fn}Fail()", "Back to BelveVel"));
                    return Page("<p>Done</p>" + Link($"javascript:{fn}Success()", "Back to BelveVel"));
                }
            });
        }
    }
}
