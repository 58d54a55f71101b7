// Stands in for the customer-service chat back end and helpdesk (CustomerService), and the FAQ and customer links of the main API.
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class ChatApi
    {
        static IResult Doc(Store s, JsonObject doc) { lock (s) return StartApi.Ok(doc.DeepClone()); }

        static byte[] Photo(JsonNode n)
        {
            try { return Convert.FromBase64String((string)n ?? ""); } catch (FormatException) { return null; }
        }

        static JsonArray QandA(Store s, int country) => s.Seed["Chat"]["QandA"][country.ToString()]?.DeepClone().AsArray();

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // Data3Service.LoadQandAUrl (CustomerPage); query country_id, t, hash.
            g.MapGet("/v3.0/GetQandAUrl", (HttpRequest r, int country_id) =>
                QandA(s, country_id) != null ? StartApi.Ok($"{r.Scheme}://{r.Host}/FAQ/{country_id}") : Fail("9001", s.ChatText("NoCountry", 3)));
            // Data3Service.LoadCustomerUrl (Indonesia LoginTempPage); query country_id, t, hash.
            g.MapGet("/v3.0/GetCustomerUrl", (int country_id) =>
                s.Seed["Chat"]["CustomerUrl"][country_id.ToString()] is JsonNode u ? StartApi.Ok((string)u) : Fail("9001", s.ChatText("NoCountry", 3)));
        }

        // Served at the root of CustomerServiceUrl and HelpdeskUrl (and the order pages' helpdesk hosts).
        public static void MapRoot(IEndpointRouteBuilder g, Store s)
        {
            // CustomerInput; query memberid, user_source.
            g.MapGet("/CustomerInput", (int memberid, int user_source) => s.MemberById(memberid) is JsonObject m
                ? Doc(s, s.ChatDoc(m, null, Store.Country(m), user_source))
                : Fail("9001", s.ChatText("NoMember", 3)));
            // GuestInput; query device_id, country_id, user_source.
            g.MapGet("/GuestInput", (string device_id, int country_id, int user_source) => string.IsNullOrEmpty(device_id)
                ? Fail("9002", s.ChatText("NoDevice", country_id))
                : Doc(s, s.ChatDoc(null, device_id, country_id, user_source)));
            // SendMessage; body doc_id, doc_no, message, send_name, photo (base64, or null for text).
            g.MapPost("/SendMessage", (JsonObject b) =>
            {
                var doc = s.ChatDocById((int?)b["doc_id"] ?? 0);
                if (doc == null || (string)doc["doc_no"] != (string)b["doc_no"]) return Fail("9003", s.ChatText("NoDoc", 3));
                var photo = string.IsNullOrEmpty((string)b["photo"]) ? null : Photo(b["photo"]);
                if (photo == null && string.IsNullOrWhiteSpace((string)b["message"])) return Fail("9004", s.ChatText("Empty", (int)doc["country_id"]));
                return StartApi.Ok(s.AddChatMessage(doc, "cust", (string)b["send_name"] ?? "", (string)b["message"], photo).DeepClone());
            });
            // UpdateMessage; query doc_id, last_id: the helpdesk's replies after last_id.
            g.MapGet("/UpdateMessage", (int doc_id, int last_id) => s.ChatDocById(doc_id) is JsonObject doc
                ? StartApi.Ok(new JsonArray(s.ChatMessages(doc).Where(m => (int)m["id"] > last_id && (string)m["send_identity"] == "owner").Select(m => m.DeepClone()).ToArray()))
                : Fail("9003", s.ChatText("NoDoc", 3)));
            // GetQandA; query doc_id, country_id, t, hash.
            g.MapGet("/GetQandA", (int doc_id, int country_id) => StartApi.Ok(QandA(s, country_id) ?? new JsonArray()));
            g.MapGet("/Uploads/{doc_no}/{file}", (string doc_no, string file) =>
            {
                lock (s) return s.ChatUploads.TryGetValue($"{doc_no}/{file}", out var d) ? Results.File(d, file.EndsWith(".jpg") ? "image/jpeg" : "image/png") : Results.NotFound();
            });
            // The FAQ page that GetQandAUrl names: the country's questions and answers.
            g.MapGet("/FAQ/{country_id}", (int country_id) => QandA(s, country_id) is JsonArray qa
                ? Results.Content($"<html><body><h1>{WebUtility.HtmlEncode(s.ChatText("Faq", country_id))}</h1>"
                    + string.Concat(qa.Select(q => $"<h3>{WebUtility.HtmlEncode((string)q["question"])}</h3><p>{WebUtility.HtmlEncode((string)q["answer"])}</p>")) + "</body></html>", "text/html; charset=utf-8")
                : Results.NotFound());

            // Helpdesk (ErrorNotice): the screenshot and the error report go into the member's or the device's case.
            g.MapPost("/SendImage", (JsonObject b) => Report(s, s.MemberByToken((string)b["login_token"]), null, 0, null, Photo(b["upload_photo"])));
            g.MapPost("/SendImageGuest", (JsonObject b) => Report(s, null, (string)b["device_id"], (int?)b["country_id"] ?? 3, null, Photo(b["upload_photo"])));
            g.MapGet("/Login/SSOLoginByError", (string login_token, string message) => Report(s, s.MemberByToken(login_token), null, 0, message, null));
            g.MapGet("/Login/SSOLoginByErrorGuest", (string device_id, string message, int country_id) => Report(s, null, device_id, country_id, message, null));
            // Contact about an order (order list pages): the question lands in the member's case.
            g.MapGet("/Login/SSOLoginByOrderStatus", (string login_token, string order_no) => s.MemberByToken(login_token) is JsonObject m
                ? Report(s, m, null, 0, string.Format(s.ChatText("Order", Store.Country(m)), order_no), null)
                : Fail("9001", s.ChatText("NoMember", 3)));
        }

        static IResult Report(Store s, JsonObject member, string device, int country, string text, byte[] photo)
        {
            if (member == null && string.IsNullOrEmpty(device)) return Fail("9001", s.ChatText("NoMember", 3));
            if (photo == null && string.IsNullOrEmpty(text)) return Fail("9004", s.ChatText("Empty", 3));
            var doc = s.ChatDoc(member, device, member != null ? Store.Country(member) : country, 3);
            return StartApi.Ok(s.AddChatMessage(doc, "cust", (string)(member?["MemberName"]) ?? "", text, photo).DeepClone());
        }
    }
}
