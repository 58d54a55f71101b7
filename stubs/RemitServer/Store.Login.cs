// Stands in for the back end's login tables: the login reply, login notices and phone changes waiting for their SMS code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        static readonly string[] Currencies = { "", "IDR", "VND", "PHP", "THB" };
        List<JsonObject> notices;

        // Login notices {Id, Type 1-4, Title, Content, Url, Route, CountryId, ARC (one member only)}; seed "Notices".
        public List<JsonObject> Notices
        {
            get
            {
                lock (Seed)
                    return notices ??= Seeded("Notices").ToList();
            }
        }

        // Device → (ARC, new phone) from v3.0/ChangePhone, until v3.0/Verify (sms_type 1) confirms the code sent to the new phone.
        public Dictionary<string, (string Arc, string Phone)> PhoneChanges { get; } = new Dictionary<string, (string, string)>();

        public static DateTime? Day(JsonNode n) =>
            DateTimeOffset.TryParse(n?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d.Date : null;

        // Gives a member made by v6.0/Register the login's field names (ARC, CountryId, MemberID, ARC_Exprie).
        public void Complete(string arc, JsonObject m)
        {
            m["ARC"] ??= arc;
            m["CountryId"] ??= int.TryParse((m["country_id"] ?? m["Lang"])?.ToString(), out var c) ? c : 3;
            m["ARC_Exprie"] ??= Day(m["ArcExpire"])?.ToString("yyyy-MM-dd");
            m["MemberID"] ??= Members.Values.Max(x => (int?)x["MemberID"] ?? 0) + 1;
        }

        // The data of v3.0/Login and v3.0/FastLogin: the country's defaults under the member's own fields, its rate, menu and notices.
        public JsonObject LoginData(JsonObject m)
        {
            int c = (int)m["CountryId"];
            var d = Seed["Login"]["Defaults"].DeepClone().AsObject();
            foreach (var p in Seed["Login"][c.ToString()]?.AsObject() ?? new JsonObject()) d[p.Key] = p.Value?.DeepClone();
            foreach (var k in d.Select(p => p.Key).ToList().Concat(new[] { "ARC", "CountryId", "MemberID", "LoginToken" }))
                if (m[k] != null) d[k] = m[k].DeepClone();
            d["Rate"] = (double)Seed["Rates"][Currencies[c]];
            d["MenuIcon"] = Seed["MenuIcons"]?[c.ToString()]?.DeepClone() ?? new JsonArray();
            var hidden = (m["HiddenNotices"]?.AsArray() ?? new JsonArray()).Select(n => (int)n).ToList();
            d["Messages"] = new JsonArray(Notices.Where(n => ((int?)n["CountryId"] ?? c) == c && ((string)n["ARC"] ?? (string)m["ARC"]) == (string)m["ARC"] && !hidden.Contains((int)n["Id"]))
                .Select(n => n.DeepClone()).ToArray());
            return d;
        }

        // v3.0/Verify with sms_type 1: the code sent to the new phone moves the member to it.
        public bool ConfirmPhoneChange(string device, string code)
        {
            lock (this)
            {
                if (device == null || !PhoneChanges.TryGetValue(device, out var c) || !SmsCodes.TryGetValue(c.Phone, out var sent) || sent != code) return false;
                PhoneChanges.Remove(device);
                SmsCodes.Remove(c.Phone);
                Members[c.Arc]["Phone"] = c.Phone;
                return true;
            }
        }
    }
}
