// Stands in for the back end's registration tables: sign-up progress, pre-registrations and SMS texts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace RemitServer
{
    public partial class Store
    {
        // Page each device reached (v6.0/RegisterPage, v3.0/SaveDeviceRegisterInfo).
        public Dictionary<string, int> RegisterProgress { get; } = new Dictionary<string, int>();
        // Pre-registrations keyed by passport number.
        public Dictionary<string, JsonObject> PreMembers { get; } = new Dictionary<string, JsonObject>();
        // Every SMS text sent, in order (phone, text).
        public List<KeyValuePair<string, string>> SmsTexts { get; } = new List<KeyValuePair<string, string>>();

        public static bool IsPhone(string phone) => phone != null && Regex.IsMatch(phone, "^09[0-9]{8}$");

        // Server messages of seed/register.json, in the language the client names (English when unknown).
        public string Message(string key, int lang) =>
            (string)(Seed["Messages"]?[key]?[lang.ToString()] ?? Seed["Messages"]?[key]?["3"]) ?? key;

        public void SendSmsText(string phone, string text)
        {
            lock (this) SmsTexts.Add(new KeyValuePair<string, string>(phone, text));
            Log($"SMS to {phone}: {text}");
        }

        public JsonObject MemberByPhone(string phone) =>
            Members.Values.FirstOrDefault(m => (string)m["Phone"] == phone && (bool?)m["Verified"] == false);

        public string NewPassword() => random.Next(0, 100000000).ToString("D8");
    }
}
