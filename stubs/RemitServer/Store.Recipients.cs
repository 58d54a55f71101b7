// Stands in for the back end's recipient tables: each member's payees, the banks and account holders they are checked against, payout types and iRemit accounts.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        List<JsonObject> recipients;

        // {id, ARC, payment_type, name, first_name, mid_name, last_name, bank_id, bank_name, bank_account, phone, address, recipient_id, reson, location,
        // status (0 not usable), version (0 = must be updated before use), api_type (1 = name checked with the bank), mode, fix_name, fix_status}; seed "Recipients".
        public List<JsonObject> Recipients
        {
            get
            {
                lock (Seed)
                    return recipients ??= Seeded("Recipients").Select(r => Usable(r)).ToList();
            }
        }

        // What a new record starts with: usable, current, name not checked with the bank, nothing to fix.
        static JsonObject Usable(JsonObject r)
        {
            foreach (var (k, v) in new (string, JsonNode)[] { ("payment_type", 0), ("bank_id", 0), ("status", 1), ("version", 1), ("api_type", 0), ("mode", 0), ("fix_status", 0), ("fix_name", "") })
                r[k] ??= v;
            return r;
        }

        // The member's recipients, of one payout type when given.
        public IEnumerable<JsonObject> RecipientsOf(JsonObject m, int? paymentType = null) =>
            Recipients.Where(r => (string)r["ARC"] == (string)m["ARC"] && (paymentType == null || (int?)r["payment_type"] == paymentType));

        public JsonObject Recipient(int id) => Recipients.FirstOrDefault(r => (int)r["id"] == id);

        // Seed "Banks": the banks of a country as {key, value}.
        public JsonArray Banks(int country) => Seed["Banks"]?[country.ToString()]?.DeepClone().AsArray() ?? new JsonArray();

        // The holder of an account at a bank (seed "BankAccounts": bank name → account → holder), as the bank spells it: capitals without accents.
        public string AccountHolder(string bank, string account) =>
            (string)Seed["BankAccounts"]?[bank ?? ""]?[account ?? ""] is string n ? Plain(n) : null;

        public static string Plain(string s) => string.Concat(s.Replace('đ', 'd').Replace('Đ', 'D').Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)).ToUpperInvariant().Trim();

        // Copies a RecipientUser body onto a recipient (IDR: the name is the bank's holder of the account); null when the body lacks what the payout type needs, with the reason in `error`.
        public JsonObject FillRecipient(JsonObject r, JsonObject b, int country, out string error)
        {
            string S(string k) => string.IsNullOrWhiteSpace((string)b[k]) ? null : ((string)b[k]).Trim();
            int type = (int?)b["PaymentType"] is int t && t != 0 ? t : (int?)r["payment_type"] ?? 0;
            string bank = S("BankName"), account = S("BankAccount"), name = (country == 1 ? AccountHolder(bank, account) : null) ?? S("RecipientName");
            bool needsBank = country == 1 || country == 4 || type == 2, needsAccount = needsBank || country == 3 && type >= 4;
            error = needsBank && bank == null ? "NoBank" : needsAccount && account == null ? "NoAccount" : account != null && !account.All(char.IsDigit) ? "BadAccount"
                : name == null ? country == 1 ? "NoSuchAccount" : "NoRecipientName" : country == 3 && (S("FirstName") == null || S("LastName") == null) ? "NoRecipientName" : null;
            if (error != null) return null;
            var bankId = (int?)b["BankID"] ?? (int?)Banks(country).FirstOrDefault(x => (string)x["value"] == bank)?["key"] ?? 0;
            foreach (var (k, v) in new (string, JsonNode)[] { ("payment_type", type), ("name", name), ("first_name", S("FirstName")), ("mid_name", S("MidName")), ("last_name", S("LastName")),
                ("bank_id", bankId), ("bank_name", bank ?? ""), ("bank_account", account ?? ""), ("phone", S("Phone")), ("address", S("Address")), ("recipient_id", S("RecipientID")),
                ("reson", S("ResonItem")), ("location", S("Location"))})
                r[k] = v;
            r["version"] = 1;
            return r;
        }

        public JsonObject AddRecipient(JsonObject m, JsonObject r)
        {
            r["id"] = Recipients.Select(x => (int)x["id"]).DefaultIfEmpty().Max() + 1;
            r["ARC"] = (string)m["ARC"];
            Recipients.Add(Usable(r));
            return r;
        }

        // A recipient as the client lists it: snake_case (v3.0, v6.0, v1.0/Recipient2), or PascalCase for v1.0/Recipient.
        public static JsonObject RecipientView(JsonObject r, bool pascal)
        {
            var d = r.DeepClone().AsObject();
            d.Remove("ARC");
            if (!pascal) return d;
            var p = new JsonObject { ["id"] = (int)r["id"], ["status"] = (int)r["status"], ["version"] = (int)r["version"], ["BankID"] = (int)r["bank_id"] };
            foreach (var (k, v) in new[] { ("RecipientName", "name"), ("BankName", "bank_name"), ("BankAccount", "bank_account"), ("Address", "address"), ("Location", "location"),
                ("Phone", "phone"), ("RecipientID", "recipient_id"), ("Reson", "reson") })
                p[k] = (string)r[v];
            return p;
        }

        // The payout types a country offers (seed "PaymentTypes"), enabled ones only.
        public JsonArray PaymentTypes(int country) =>
            new JsonArray((Seed["PaymentTypes"]?.AsArray() ?? new JsonArray()).Where(t => (int)t["country_id"] == country && (bool)t["enable"]).Select(t => t.DeepClone()).ToArray());
    }
}
