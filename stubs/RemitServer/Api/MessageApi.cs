// Stands in for the back end's message endpoints: the inbox tabs, reading, push tokens, receipts and clicks, the background poll and message pages.
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class MessageApi
    {
        static JsonArray List(Store s, JsonObject m, int type) => new JsonArray(s.MessagesOf(m, type).Select(x =>
        {
            var o = x.DeepClone().AsObject();
            o["status"] = s.IsRead(m, x) ? 1 : 0;
            return (JsonNode)o;
        }).ToArray());

        static IResult Event(Store s, string name, string token, string device, int source)
        {
            lock (s) s.MessageEvents.Add(new JsonObject { ["Event"] = name, ["Token"] = token, ["DeviceID"] = device, ["Source"] = source });
            return StartApi.Ok(null);
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            s.Badges["MessagesPage"] = s.Unread;
            // Data3Service.LoadPersonalMsgListAsync, LoadPushMsgListAsync, LoadActiveMsgListAsync; query t, hash.
            g.MapGet("/v3.0/PersonalMsg/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(List(s, m, 1))));
            g.MapGet("/v3.0/PushMsg/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(List(s, m, 2))));
            g.MapGet("/v3.0/ActiveMsg/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(List(s, m, 3))));
            // Data3Service.ReadMessageAsync; query t, hash, id, type (the message's msg_type).
            g.MapGet("/v3.0/ReadMessage/{token}", (string token, int id, int type) => WithMember(s, token, m =>
            {
                if (!s.MessagesOf(m, type).Any(x => (int)x["id"] == id)) return Fail(s, "9001", "NoMessage", m);
                var a = (m["ReadMessages"] ??= new JsonArray()).AsArray();
                if (!a.Any(n => (string)n == $"{type}:{id}")) a.Add($"{type}:{id}");
                return StartApi.Ok(null);
            }));
            // Data3Service.PromoClick; query login_token, promo_id, device_id, time, hash.
            g.MapGet("/v3.0/Promo", (string login_token, int promo_id, string device_id) =>
            {
                lock (s) s.MessageEvents.Add(new JsonObject { ["Event"] = "Promo", ["PromoId"] = promo_id, ["DeviceID"] = device_id, ["ARC"] = (string)s.MemberByToken(login_token)?["ARC"] });
                return StartApi.Ok(null);
            });
            // Data3Service.MsgClick / MsgReceive, Data6Service.MsgReceive; query token (the message's), device_id, time, platform, hash, source (1 push, 2 poll).
            g.MapGet("/v3.0/Click", (string token, string device_id, int source) => Event(s, "Click", token, device_id, source));
            g.MapGet("/v3.0/Receive", (string token, string device_id, int source) => Event(s, "Receive", token, device_id, source));
            // Data6Service.LoadMessagesList (MessageJob); query t, hash: [{title, content, token}] not yet received on the device.
            g.MapGet("/v6.0/Messages/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(new JsonArray(s.Undelivered(m)
                .Select(x => (JsonNode)new JsonObject { ["title"] = (string)x["title"], ["content"] = (string)x["content"], ["token"] = (string)x["token"] }).ToArray()))));
            // Data3Service.RegisterTokenAsync {device_id, push_code, culture_name, country_id, platform, hash}.
            g.MapPost("/v3.0/RegisterToken", (JsonObject b) =>
            {
                string device = (string)b["device_id"];
                if (string.IsNullOrEmpty(device) || string.IsNullOrEmpty((string)b["push_code"])) return Fail(s, "9002", "NoDevice", null);
                lock (s)
                {
                    s.PushTokens[device] = b;
                    foreach (var m in s.Members.Values.Where(m => (string)m["DeviceID"] == device)) m["PushCode"] = (string)b["push_code"];
                }
                return StartApi.Ok(null);
            });
        }

        // The message page of the messages tabs (IDR/VND/PHPMessageUrl); query id, type.
        public static void MapRoot(IEndpointRouteBuilder g, Store s) =>
            g.MapGet("/page/message/{token}", (string token, int id, int type) =>
            {
                lock (s)
                    return s.MemberByToken(token) is JsonObject m && s.MessagesOf(m, type).FirstOrDefault(x => (int)x["id"] == id) is JsonObject x
                        ? Results.Content($"<html><body><h1>{WebUtility.HtmlEncode((string)x["title"])}</h1><p>{WebUtility.HtmlEncode((string)x["content"])}</p></body></html>", "text/html; charset=utf-8")
                        : Results.NotFound();
            });
    }
}
