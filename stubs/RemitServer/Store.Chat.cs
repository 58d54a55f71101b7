// Stands in for the chat back end's tables: a case document per member or guest device, its messages and uploaded photos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        // Case documents as the client reads them (id, doc_no, member_id, device_id, country_id, cust_service_message_log, ...).
        public List<JsonObject> ChatDocs { get; } = new List<JsonObject>();
        // Photos by "doc_no/file", served under /Uploads.
        public Dictionary<string, byte[]> ChatUploads { get; } = new Dictionary<string, byte[]>();
        int chatMessageId;

        public static int Country(JsonObject member) => int.TryParse(member?["CountryId"]?.ToString(), out var c) ? c : 3;

        public JsonObject MemberById(int id) => Members.Values.FirstOrDefault(m => (int?)m["MemberID"] == id);

        // The open case of a member (or of a guest's device); a new one starts with the helpdesk's greeting.
        public JsonObject ChatDoc(JsonObject member, string device, int country, int source)
        {
            lock (this)
            {
                var doc = ChatDocs.FirstOrDefault(d => member != null ? (int?)d["member_id"] == (int?)member["MemberID"] : (string)d["device_id"] == device);
                if (doc != null) return doc;
                int id = ChatDocs.Count + 1;
                doc = new JsonObject
                {
                    ["id"] = id, ["doc_no"] = $"CS{id:D6}", ["member_id"] = (int?)member?["MemberID"] ?? 0, ["device_id"] = device, ["country_id"] = country,
                    ["user_source"] = source, ["status"] = 0, ["create_date"] = Now(), ["member_name"] = member?["MemberName"]?.DeepClone(),
                    ["arc_no"] = member?["ARC"]?.DeepClone(), ["phone_no"] = member?["Phone"]?.DeepClone(), ["cust_service_message_log"] = new JsonArray()
                };
                ChatDocs.Add(doc);
                AddChatMessage(doc, "owner", "Helpdesk", ChatText("Welcome", country));
                return doc;
            }
        }

        public JsonObject ChatDocById(int id) { lock (this) return ChatDocs.FirstOrDefault(d => (int)d["id"] == id); }

        // Adds a message as the customer ("cust") or an agent ("owner") would; a photo is kept as an upload named by the message.
        public JsonObject AddChatMessage(JsonObject doc, string identity, string name, string text, byte[] photo = null)
        {
            lock (this)
            {
                int id = ++chatMessageId;
                if (photo != null)
                {
                    text = $"{id}.{(photo.Length > 1 && photo[0] == 0xFF && photo[1] == 0xD8 ? "jpg" : "png")}";
                    ChatUploads[$"{doc["doc_no"]}/{text}"] = photo;
                }
                var m = new JsonObject
                {
                    ["id"] = id, ["doc_id"] = doc["id"].DeepClone(), ["doc_no"] = doc["doc_no"].DeepClone(), ["message"] = text, ["send_name"] = name,
                    ["send_type"] = photo != null ? "image" : "text", ["send_identity"] = identity, ["send_time"] = Now()
                };
                doc["cust_service_message_log"].AsArray().Add(m);
                return m;
            }
        }

        public List<JsonObject> ChatMessages(JsonObject doc) { lock (this) return doc["cust_service_message_log"].AsArray().Select(m => m.AsObject()).ToList(); }

        // Texts of seed/chat.json by language, English when the language has none.
        public string ChatText(string key, int lang) => (string)(Seed["Chat"][key][lang.ToString()] ?? Seed["Chat"][key]["3"]);

        // Taiwan time, as the chat back end stamps its messages.
        static DateTime Now() => new DateTime(DateTime.UtcNow.AddHours(8).Ticks);
    }
}
