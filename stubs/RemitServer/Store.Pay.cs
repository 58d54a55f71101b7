// Stands in for the payment back end's tables: eDDA (Syralor) bindings on the member records and the bank's web sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace RemitServer
{
    public partial class Store
    {
        // Bank web sessions by id {Token, Action (bind, chgpwd, forgetpwd, pay), MemberID, OrderNo}; the first page needs the token as Authorization.
        public Dictionary<string, JsonObject> BankSessions { get; } = new Dictionary<string, JsonObject>();

        public JsonObject OrderOf(string no) => no != null && Orders.TryGetValue(no, out var o) ? o : null;

        public JsonObject OrderById(int id) => Orders.Values.FirstOrDefault(o => (int?)o["id"] == id);

        public List<JsonObject> OrderList(JsonObject m) => OrdersOf(m).OrderByDescending(o => (string)o["CreateDate"]).ToList();

        public JsonObject OpenBankSession(JsonObject m, string action, string orderNo = null)
        {
            var id = Guid.NewGuid().ToString("N");
            BankSessions[id] = new JsonObject { ["Token"] = "Bearer " + Guid.NewGuid().ToString("N"), ["Action"] = action, ["MemberID"] = (int)m["MemberID"], ["OrderNo"] = orderNo };
            return new JsonObject { ["Id"] = id, ["Authorization"] = (string)BankSessions[id]["Token"] };
        }
    }
}
