// Stands in for the back end's member table: members as JSON records, keyed by ARC number.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        Dictionary<string, JsonObject> members;

        // Each member is a JsonObject holding the fields the client sends and reads (ARC, Password, Phone, Status, LoginToken, ...);
        // the seed's "Members" section starts the table.
        public Dictionary<string, JsonObject> Members
        {
            get
            {
                lock (Seed)
                    return members ??= (Seed["Members"]?.AsObject() ?? new JsonObject()).ToDictionary(p => p.Key, p => p.Value.DeepClone().AsObject());
            }
        }

        public JsonObject MemberByToken(string token) =>
            string.IsNullOrEmpty(token) ? null : Members.Values.FirstOrDefault(m => (string)m["LoginToken"] == token);
    }
}
