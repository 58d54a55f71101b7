// Stands in for the back end's payment and order-list endpoints and the payment provider's pages (store barcodes, TSIB ATM account, card page).
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using QRCoder;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class PayApi
    {
        static readonly string[] Stores = { "Convenience store", "7-ELEVEN", "FamilyMart", "Hi-Life", "OK mart", "Welldone" };

        public static IResult Html(string title, string body, int status = 200) =>
            Results.Content($"<html><body><h3>{WebUtility.HtmlEncode(title)}</h3>{body}</body></html>", "text/html; charset=utf-8", null, status);

        static string P(string text) => $"<p>{WebUtility.HtmlEncode(text)}</p>";

        // An unpaid order's page, or why there is nothing to pay.
        static IResult Bill(Store s, string no, string title, Func<JsonObject, string> body)
        {
            lock (s)
            {
                var o = s.OrderOf(no) ?? (int.TryParse(no, out var id) ? s.OrderById(id) : null);
                if (o == null) return Html(title, P("No such order"), 404);
                if ((int)o["StatusKey"] != 0) return Html(title, P($"Order {o["OrderNo"]}: {s.Message("Order" + o["StatusKey"], 3)}"));
                return Html(title, P($"Order {o["OrderNo"]}") + P($"Amount NT$ {o["TotalAmount"]}") + body(o) + P($"Pay before {o["ExpireDate"]}"));
            }
        }

        // The member's own order, still to be paid.
        static IResult Payable(Store s, JsonObject m, JsonObject o, Func<IResult> ok) =>
            o == null || (string)o["ARC"] != (string)m["ARC"] ? Fail(s, "9031", "NoOrder", m) : (int)o["StatusKey"] != 0 ? Fail(s, "9032", "OrderClosed", m) : ok();

        // An order as the order lists read it: its status text, whether it may still be edited and whether customer service can be asked about it.
        static JsonObject View(Store s, JsonObject o, int lang)
        {
            var d = o.DeepClone().AsObject();
            int k = (int)o["StatusKey"];
            d["Status"] = s.Message("Order" + k, lang);
            d["can_edit"] = k is 0 or 1 ? 1 : 0;
            d["isShowCustomer"] = k != -1;
            foreach (var f in new[] { "RecipientId", "FixStatus", "PaymentType", "Amount", "ServiceCharge", "TotalAmount", "Rate", "TransferAmount" }) d[f] ??= 0;
            return d;
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // DataService.LoadOrderListAsync; query t, hash.
            g.MapGet("/v1.0/Order/{token}", (string token) =>
            {
                lock (s)
                    return s.MemberByToken(token) is JsonObject m ? StartApi.Ok(new JsonArray(s.OrderList(m).Select(o => (JsonNode)View(s, o, Store.Country(m))).ToArray()))
                        : Fail(s, "9009", "LoginAgain", null);
            });
            // Data3Service.LoadOrderAsync; query t, order_id, member_id, hash.
            g.MapGet("/v3.0/order/{token}", (string token, int order_id) =>
            {
                lock (s)
                {
                    if (s.MemberByToken(token) is not JsonObject m) return Fail(s, "9009", "LoginAgain", null);
                    var o = s.OrderById(order_id);
                    return o != null && (string)o["ARC"] == (string)m["ARC"] ? StartApi.Ok(View(s, o, Store.Country(m))) : Fail(s, "9031", "NoOrder", m);
                }
            });
            // Data3Service.UpdateOrderAsync; query id, t, hash; body the edited Order: the recipient's name, ID, address and bank, while the order may be edited.
            // (The Order carries RecipientID and RecipientId, so the body is read with case-sensitive names.)
            g.MapPost("/v3.0/UpdateOrderName/{token}", (string token, int id, JsonElement body) =>
            {
                var b = JsonObject.Create(body);
                lock (s)
                {
                    if (s.MemberByToken(token) is not JsonObject m) return Fail(s, "9009", "LoginAgain", null);
                    var o = s.OrderById(id);
                    if (o == null || (string)o["ARC"] != (string)m["ARC"]) return Fail(s, "9031", "NoOrder", m);
                    if ((int)View(s, o, 3)["can_edit"] != 1) return Fail(s, "9032", "OrderClosed", m);
                    if (string.IsNullOrWhiteSpace((string)b["RecipientName"])) return Fail(s, "9033", "NoName", m);
                    foreach (var f in new[] { "RecipientName", "RecipientID", "Address", "BankID", "BankName", "BankAccount" })
                        if (b[f] != null) o[f] = b[f].DeepClone();
                    return StartApi.Ok(null);
                }
            });
            // DataService.CancelOrderAsync {memberid, orderid, token, time, version, hash}: an order not yet paid is cancelled.
            g.MapPost("/v1.0/CancelOrder", (JsonObject b) =>
            {
                lock (s)
                {
                    if (s.MemberByToken((string)b["token"]) is not JsonObject m || (int?)m["MemberID"] != (int?)b["memberid"]) return Fail(s, "9009", "LoginAgain", null);
                    var o = s.OrderById((int?)b["orderid"] ?? 0);
                    return Payable(s, m, o, () => { o["StatusKey"] = -1; return StartApi.Ok(null); });
                }
            });
            // Data6Service.CreatePincodeAsync; query no, t, hash: registers the order's store pay code with the stores, data the code.
            g.MapGet("/v6.0/CreatePincode/{token}", (string token, string no) =>
            {
                lock (s)
                {
                    if (s.MemberByToken(token) is not JsonObject m) return Fail(s, "9009", "LoginAgain", null);
                    var o = s.OrderOf(no);
                    return Payable(s, m, o, () => { o["PincodeAt"] = DateTime.Now.ToString("s"); return StartApi.Ok((string)o["PinCode"]); });
                }
            });
            // Data3Service.GetQRCodeImage; query no: a PNG data URL of the QR code for the transfer to the order's virtual account.
            g.MapGet("/v1.0/QRCodeAccount", (string no) =>
            {
                lock (s)
                {
                    if (s.OrderOf(no) is not JsonObject o) return Fail(s, "9031", "NoOrder", null);
                    var m = s.MemberById((int)o["member_id"]);
                    return Payable(s, m, o, () => StartApi.Ok("data:image/png;base64," + Convert.ToBase64String(PngByteQRCodeHelper.GetQRCode(
                        $"bank:{o["ATMBankCode"]};account:{o["ATMBankAccount"]};amount:{o["TotalAmount"]};order:{o["OrderNo"]}", QRCodeGenerator.ECCLevel.M, 6))));
                }
            });
        }

        // The payment provider's pages (PaymentPageUrl, PayhubUrl, ... keep their paths): barcode[type]?no= (or id=), TSIB/ and pay/ (ATM), ecpay.aspx.
        public static void MapRoot(IEndpointRouteBuilder g, Store s)
        {
            IResult Barcode(int type, string no, string id) => Bill(s, no ?? id, Stores[type is > 0 and < 6 ? type : 0] + " payment", o =>
                P($"Pay code {o["PinCode"]}") + P($"Barcode 1: {DateTime.Parse((string)o["ExpireDate"]):yyMMdd}6BV") + P($"Barcode 2: {o["PinCode"]}") + P($"Barcode 3: {(int)o["TotalAmount"]:D9}"));
            g.MapGet("/barcode", (string no, string id) => Barcode(0, no, id));
            g.MapGet("/barcode{type:int}", (int type, string no, string id) => Barcode(type, no, id));
            IResult Atm(string no) => Bill(s, no, "ATM transfer", o => P($"Bank Taishin International Bank ({o["ATMBankCode"]})") + P($"Account {o["ATMBankAccount"]}"));
            g.MapGet("/TSIB/", (string no) => Atm(no));
            g.MapGet("/pay/", (string no) => Atm(no));
            g.MapGet("/ecpay.aspx", (string no) => Bill(s, no, "Card payment (ECPay)", o => P("Visa / MasterCard / JCB")));
        }
    }
}
