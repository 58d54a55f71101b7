// Stands in for the back end's member table: members as JSON records, keyed by ARC number.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        // Each member is a JsonObject holding the fields the client sends and reads (ARC, Password, Phone, Status, LoginToken, ...).
        public Dictionary<string, JsonObject> Members { get; } = new Dictionary<string, JsonObject>();

        public JsonObject MemberByToken(string token) =>
            string.IsNullOrEmpty(token) ? null : Members.Values.FirstOrDefault(m => (string)m["LoginToken"] == token);
    }
}
