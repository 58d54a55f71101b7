// Stands in for the back end's login endpoints (login pages, fast login, forgotten and forced password, phone change, login notices).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class LoginApi
    {
        static int Lang(JsonNode n) => int.TryParse(n?.ToString(), out var l) ? l : 3;

        // Data3Service.LoginAsync / FastLoginAsync {account, password (FastLogin: the saved LoginToken), device_id, push_code,
        // country_id, app_type, version, platform, promo_id, push_enable_status, device_version, hash}.
        static IResult Login(Store s, JsonObject b, bool fast)
        {
            int lang = Lang(b["country_id"]);
            string arc = (string)b["account"] ?? "", pw = (string)b["password"];
            lock (s)
            {
                if (long.TryParse((string)b["version"], out var v) && v < (long)s.Seed["Server"]["MinVersion"])
                    return Results.Ok(new Reply("9012", "", s.UpdateURL));
                if (!s.Members.TryGetValue(arc, out var m) || !fast && (string)m["Password"] != pw) return Fail("9001", s.Message("WrongPassword", lang));
                if (fast && (string)m["LoginToken"] != pw) return Fail("9009", s.Message("LoginAgain", lang));
                if (!fast) m["LoginToken"] = Guid.NewGuid().ToString();
                m["DeviceID"] = (string)b["device_id"];
                m["PushCode"] = (string)b["push_code"];
                s.Complete(arc, m);
                if ((bool?)m["Verified"] == false)
                {
                    s.SendSms((string)m["Phone"]);
                    return Results.Ok(new Reply("9011", s.Message("Verify", lang), (string)m["LoginToken"]));
                }
                return StartApi.Ok(s.LoginData(m));
            }
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            g.MapPost("/v3.0/Login", (JsonObject b) => Login(s, b, false));
            g.MapPost("/v3.0/FastLogin", (JsonObject b) => Login(s, b, true));

            // Data3Service.LoadDefaultBanner (query id = language), GetBanners and GetGiftBanners ({country}): seed "Banners".
            g.MapGet("/v1.0/LoadDefaultBanner", (int id) => StartApi.Ok(s.Seed["Banners"]?[id.ToString()]?["Default"]?.DeepClone() ?? new JsonObject()));
            g.MapGet("/v3.0/Banners/{country}", (int country) => StartApi.Ok(s.Seed["Banners"]?[country.ToString()]?["Main"]?.DeepClone() ?? new JsonArray()));
            g.MapGet("/v3.0/GiftBanners/{country}", (int country) => StartApi.Ok(s.Seed["Banners"]?[country.ToString()]?["Gift"]?.DeepClone() ?? new JsonArray()));

            // Data3Service.ForgetPassword {phone, arc_no, birthday, device_id, country_id, time, hash}: a temporary password by SMS, changed at the next login.
            g.MapPost("/v6.0/ForgetPassword", (JsonObject b) =>
            {
                int lang = Lang(b["country_id"]);
                lock (s)
                {
                    if (!s.Members.TryGetValue((string)b["arc_no"] ?? "", out var m) || (string)m["Phone"] != (string)b["phone"] || Store.Day(m["BirthDay"]) != Store.Day(b["birthday"]))
                        return Fail("9004", s.Message("NoSuchMember", lang));
                    m["Password"] = s.NewPassword();
                    m["forget_pw"] = 1;
                    s.SendSmsText((string)m["Phone"], string.Format(s.Message("Password", lang), m["Password"]));
                    return StartApi.Ok(null);
                }
            });

            // DataService.UpdatePasswordAsync {country_id, password, token, device_id, time, version, hash}.
            g.MapPost("/v1.0/UpdatePassword", (JsonObject b) =>
            {
                lock (s)
                {
                    if (s.MemberByToken((string)b["token"]) is not JsonObject m) return Fail("9009", s.Message("LoginAgain", Lang(b["country_id"])));
                    m["Password"] = (string)b["password"];
                    m["forget_pw"] = 0;
                    return StartApi.Ok(null);
                }
            });

            // Data3Service.ChangePhoneAsync {arc_no, password, phone1 (old), phone2 (new), device_id, country_id, time, hash}: the code goes to the new phone.
            g.MapPost("/v3.0/ChangePhone", (JsonObject b) =>
            {
                int lang = Lang(b["country_id"]);
                string arc = (string)b["arc_no"] ?? "", phone = (string)b["phone2"];
                lock (s)
                {
                    if (!s.Members.TryGetValue(arc, out var m) || (string)m["Password"] != (string)b["password"]) return Fail("9001", s.Message("WrongPassword", lang));
                    if ((string)m["Phone"] != (string)b["phone1"]) return Fail("9005", s.Message("OldPhone", lang));
                    if (!Store.IsPhone(phone)) return Fail("9006", s.Message("BadPhone", lang));
                    if (s.Members.Values.Any(x => (string)x["Phone"] == phone)) return Fail("9007", s.Message("PhoneTaken", lang));
                    s.PhoneChanges[(string)b["device_id"] ?? ""] = (arc, phone);
                    s.SendSms(phone);
                    return StartApi.Ok(null);
                }
            });

            // Data3Service.NoShowMessage; query id, t, hash: the notice is left out of the member's next logins.
            g.MapGet("/v3.0/NoShowMessage/{token}", (string token, int id) =>
            {
                lock (s)
                {
                    if (s.MemberByToken(token) is not JsonObject m) return Fail("9009", s.Message("LoginAgain", 3));
                    (m["HiddenNotices"] ??= new JsonArray()).AsArray().Add(id);
                    return StartApi.Ok(null);
                }
            });
        }
    }
}
