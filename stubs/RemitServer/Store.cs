// Stands in for the back ends' database and SMS gateway: in-memory state seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        readonly Random random = new Random();

        public Store(string seedPath, Action<string> log)
        {
            Log = log ?? Console.WriteLine;
            seedPath ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
            Seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            // seed/*.json beside it add their own sections.
            var more = Path.Combine(Path.GetDirectoryName(seedPath), "seed");
            if (Directory.Exists(more))
                foreach (var f in Directory.GetFiles(more, "*.json"))
                    Merge(Seed, JsonNode.Parse(File.ReadAllText(f)).AsObject());
        }

        // Objects merge key by key (so each seed file may add texts to "Lang"); anything else replaces.
        static void Merge(JsonObject into, JsonObject from)
        {
            foreach (var p in from.ToList())
                if (into[p.Key] is JsonObject a && p.Value is JsonObject b) Merge(a, b);
                else into[p.Key] = p.Value?.DeepClone();
        }

        public Action<string> Log { get; }
        public JsonObject Seed { get; }

        // A copy of each record in a seed section (none where the seed has no such section).
        IEnumerable<JsonObject> Seeded(string section) => (Seed[section]?.AsArray() ?? new JsonArray()).Select(n => n.DeepClone().AsObject());
        // The flags v6.0/Init sends (AndroidRegisterUI, RegisterScreen, CustNotice, CanThai, ...).
        public JsonObject Settings => Seed["Init"].AsObject();
        public bool TaiwanIP
        {
            get => (bool)Seed["Server"]["TaiwanIP"];
            set => Seed["Server"]["TaiwanIP"] = value;
        }
        public string UpdateURL
        {
            get => (string)Seed["Server"]["UpdateURL"];
            set => Seed["Server"]["UpdateURL"] = value;
        }
        public HashSet<string> PreRegisteredDevices { get; } = new HashSet<string>();
        public Dictionary<string, string> SmsCodes { get; } = new Dictionary<string, string>();

        public JsonArray Texts(int lang) =>
            new JsonArray((Seed["Lang"][lang.ToString()]?.AsObject() ?? new JsonObject())
                .Select(p => (JsonNode)new JsonObject { ["key"] = p.Key, ["value"] = p.Value?.DeepClone() }).ToArray());

        public string SendSms(string phone)
        {
            lock (this)
            {
                var code = random.Next(0, 1000000).ToString("D6");
                SmsCodes[phone] = code;
                Log($"SMS to {phone}: {code}");
                return code;
            }
        }
    }
}
