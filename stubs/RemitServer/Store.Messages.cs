// Stands in for the back end's message tables: personal, push and activity messages, what each member read, push receipts and clicks, push tokens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        List<JsonObject> inbox;

        // Messages {id, msg_type (1 personal, 2 push, 3 activity), CountryId, ARC (one member only), title, content, date, type (URL, MESSAGE, RATE, else a web page),
        // url, promo_id, token (named by pushes, receipts and clicks)}; seed "Inbox", where "days" dates a message from today.
        public List<JsonObject> Inbox
        {
            get
            {
                lock (Seed)
                    return inbox ??= Seeded("Inbox").Select(n => Dated(n, "date", "yyyy-MM-dd HH:mm"))
                        .Select(x => { x["token"] ??= "M" + x["id"]; return x; }).ToList();
            }
        }

        // Receipts, clicks and promo clicks {Event (Receive, Click, Promo), DeviceID, Source, Token, PromoId, ARC}.
        public List<JsonObject> MessageEvents { get; } = new List<JsonObject>();
        // Device → the body of v3.0/RegisterToken {device_id, push_code, culture_name, country_id, platform}.
        public Dictionary<string, JsonObject> PushTokens { get; } = new Dictionary<string, JsonObject>();

        // A seed record's "days" (from today) becomes its date.
        static JsonObject Dated(JsonObject o, string key, string format)
        {
            if (o["days"] != null) o[key] = DateTime.Today.AddDays((int)o["days"]).ToString(format);
            o.Remove("days");
            return o;
        }

        public IEnumerable<JsonObject> MessagesOf(JsonObject m, int type) => Inbox.Where(x => (int)x["msg_type"] == type && ((int?)x["CountryId"] ?? Country(m)) == Country(m)
            && ((string)x["ARC"] ?? ArcOf(m)) == ArcOf(m)).OrderByDescending(x => (string)x["date"]);

        public bool IsRead(JsonObject m, JsonObject x) => m["ReadMessages"] is JsonArray a && a.Any(n => (string)n == $"{x["msg_type"]}:{x["id"]}");

        public int Unread(JsonObject m) => new[] { 1, 2, 3 }.Sum(t => MessagesOf(m, t).Count(x => !IsRead(m, x)));

        // Unread messages not yet received on the member's device (what the background poll shows).
        public IEnumerable<JsonObject> Undelivered(JsonObject m) => new[] { 1, 2, 3 }.SelectMany(t => MessagesOf(m, t)).Where(x => !IsRead(m, x)
            && !MessageEvents.Any(e => (string)e["Event"] == "Receive" && (string)e["Token"] == (string)x["token"] && (string)e["DeviceID"] == (string)m["DeviceID"]));

        // A message to one member, as the back office or a gift exchange sends it.
        public JsonObject AddMessage(JsonObject m, int type, string title, string content, string kind = "MESSAGE", string url = null)
        {
            lock (Seed)
            {
                int id = Inbox.Select(x => (int)x["id"]).DefaultIfEmpty().Max() + 1;
                var x = new JsonObject
                {
                    ["id"] = id, ["msg_type"] = type, ["CountryId"] = Country(m), ["ARC"] = ArcOf(m), ["title"] = title, ["content"] = content,
                    ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), ["type"] = kind, ["url"] = url, ["token"] = "M" + id
                };
                Inbox.Add(x);
                return x;
            }
        }
    }
}
