// Stands in for the back end's member documents and home menu: profile photos, documents asked again, unread counts on the tiles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        public static readonly string[] Documents = { "ARCFrontImageUrl", "ARCBackImageUrl", "ARCAndPeopleImageUrl", "SignImageUrl" };

        // Profile photos v1.0/Member receives as bytes, by "ARC/ARCFrontImage".
        public Dictionary<string, byte[]> Photos { get; } = new Dictionary<string, byte[]>();

        // Unread counts of the home tiles, by the end of the tile's page key ("MessagesPage"); an area keeping the counted items adds its own.
        public Dictionary<string, Func<JsonObject, int>> Badges { get; } = new Dictionary<string, Func<JsonObject, int>>();

        // The member's country menu, each tile with its unread count.
        public JsonArray Menu(JsonObject m) => new JsonArray((Seed["MenuIcons"]?[Country(m).ToString()]?.AsArray() ?? new JsonArray()).Select(i =>
        {
            var t = i.DeepClone().AsObject();
            t["Badge"] = Badges.Where(b => ((string)t["Page"] ?? "").EndsWith(b.Key)).Sum(b => b.Value(m));
            return (JsonNode)t;
        }).ToArray());

        // Documents (1 front, 2 back, 3 selfie with the ARC, 4 signature) the member must send again; all four unless the back office named some.
        public static bool NeedsDocument(JsonObject m, int i) => m["NeedPhotos"] is JsonArray a ? a.Any(n => (int)n == i) : true;
    }
}
