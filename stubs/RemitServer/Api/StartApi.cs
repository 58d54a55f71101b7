// Stands in for the back end's start-up endpoints (LoadingPage, LangPage).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RemitServer
{
    public record Reply(string code, string message, object data);

    public static class StartApi
    {
        public static IResult Ok(object data) => Results.Ok(new Reply("0000", "", data));

        public static IResult Fail(string code, string message) => Results.Ok(new Reply(code, message, null));

        // A refusal in the member's language; with no member, the default one.
        public static IResult Fail(Store s, string code, string key, JsonObject m) => Results.Ok(new Reply(code, s.Message(key, Store.Country(m)), null));

        // Runs f under the store's lock on the member holding the token.
        public static IResult WithMember(Store s, string token, Func<JsonObject, IResult> f)
        {
            lock (s) return s.MemberByToken(token) is JsonObject m ? f(m) : Fail(s, "9009", "LoginAgain", null);
        }

        public static void Map(IEndpointRouteBuilder g, Store store)
        {
            // PreRegisterService.CheckCanConnectTW and Data6Service.LoadInfoAsync; query t, hash, version, platform, device_id, token.
            // An app older than Server.MinVersion must update; a device with a member gets its registration state.
            g.MapGet("/v6.0/Init/{loginToken}", (string loginToken, string version, string device_id) =>
            {
                if (long.TryParse(version, out var v) && v < (long)store.Seed["Server"]["MinVersion"])
                    return Results.Ok(new Reply("9012", "", new JsonObject { ["UpdateURL"] = store.UpdateURL }));
                var d = store.Settings.DeepClone().AsObject();
                lock (store)
                    if ((store.MemberByToken(loginToken) ?? store.Members.Values.FirstOrDefault(m => device_id != null && (string)m["DeviceID"] == device_id)) is JsonObject m)
                    {
                        d["RegisterStatus"] = (bool?)m["Verified"] == false ? 1 : 3;
                        d["RegisterPhone"] = (string)m["Phone"];
                        if (m["UpdateMode"] != null) d["UpdateMode"] = m["UpdateMode"].DeepClone();
                    }
                return Ok(d);
            });

            // Data3Service/DataService.LoadLangDataAsync; query id, t, hash.
            g.MapGet("/v1.0/Lang", (int id) => Ok(store.Texts(id)));

            // PreRegisterService.HasPreRegister; query device_id, country_id, t, hash.
            g.MapGet("/v3.0/HasPreRegister", (string device_id) =>
            {
                lock (store)
                    return Ok(device_id != null && store.PreRegisteredDevices.Contains(device_id));
            });
        }
    }
}
