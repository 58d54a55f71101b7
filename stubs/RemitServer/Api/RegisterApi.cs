// Stands in for the back end's sign-up endpoints: ID-card OCR, face check, registration, SMS verification, pre-registration.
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
    public static class RegisterApi
    {
        static readonly string[] Photos = { "ARCFrontImageUrl", "ARCBackImageUrl", "ARCAndPeopleImageUrl", "SignImageUrl" };
        static readonly string[] Bytes = { "ARCFrontImage", "ARCBackImage", "ARCAndPeopleImage", "SignImage", "Screenshot", "PassportFrontImage", "PassportAndPeopleImage" };

        static int Lang(JsonNode n) => int.TryParse(n?.ToString(), out var l) ? l : 3;

        // A photo sent as base64 must be a PNG or JPEG.
        static bool IsImage(JsonNode n)
        {
            try
            {
                var d = Convert.FromBase64String((string)n ?? "");
                return d.Length > 3 && (d[0] == 0x89 && d[1] == 0x50 || d[0] == 0xFF && d[1] == 0xD8);
            }
            catch (FormatException) { return false; }
        }

        // Keeps what the client sent, less the image bytes (the photos are in blob storage under the *Url names).
        static JsonObject Record(JsonObject b)
        {
            foreach (var k in Bytes) b.Remove(k);
            return b;
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // Data3Service.ScanARCAsync {front, back, device_id, language}: the OCR reads no text (the card counts as valid), the user fills the fields in.
            g.MapPost("/googleapi/GetARCInfo", (JsonObject b) => IsImage(b["front"]) && IsImage(b["back"])
                ? StartApi.Ok(new JsonObject { ["isValid"] = true }) : Fail("9005", s.Message("BadPhoto", Lang(b["language"]))));

            // PreRegisterService.ScanPassportAsync {front, device_id, language, device_version}.
            g.MapPost("/googleapi/GetPassportInfo", (JsonObject b) => IsImage(b["front"])
                ? StartApi.Ok(new JsonObject()) : Fail("9005", s.Message("BadPhoto", Lang(b["language"]))));

            // Data3Service.CheckFaceMaskByByteAsync / ByUrlAsync: the face check passes every readable photo.
            g.MapPost("/OpenCV/CheckARCPhoto", (JsonObject b) => Results.Ok(new Reply("0000", IsImage(b["image"]) ? "" : s.Message("BadPhoto", 3), new JsonObject { ["isOK"] = IsImage(b["image"]) })));
            g.MapPost("/OpenCV/CheckARCPhotoByURL", (JsonObject b) => StartApi.Ok(new JsonObject { ["isOK"] = !string.IsNullOrEmpty((string)b["url"]) }));

            // Progress beacons: Data6Service.RegisterPageAsync (id) and Data3Service.SaveDeviceRegisterInfo (page_index).
            g.MapGet("/v6.0/RegisterPage/{device_id}", (string device_id, int id) => { lock (s) s.RegisterProgress[device_id] = id; return StartApi.Ok(null); });
            g.MapGet("/v3.0/SaveDeviceRegisterInfo", (string device_id, int page_index) => { lock (s) s.RegisterProgress[device_id] = page_index; return StartApi.Ok(null); });

            // Data6Service.CheckARCInfo; query arc, country_id, t, hash.
            g.MapGet("/v6.0/CheckARCInfo", (string arc, int? country_id) =>
            {
                lock (s)
                    return s.Members.TryGetValue(arc ?? "", out var m) && (bool?)m["Verified"] != false
                        ? Fail("9002", s.Message("ArcTaken", country_id ?? 3)) : StartApi.Ok(null);
            });

            // Data6Service.RegisterAsync: a Member with the blob names of its photos; answers {LoginToken, SendStatus}.
            g.MapPost("/v6.0/Register", (JsonObject b) =>
            {
                int lang = Lang(b["Lang"]);
                string arc = (string)b["ArcNo"], phone = (string)b["Phone"], token = Guid.NewGuid().ToString();
                if (string.IsNullOrEmpty(arc) || string.IsNullOrEmpty(phone)) return Fail("9001", s.Message("Missing", lang));
                if (Photos.Any(k => string.IsNullOrEmpty((string)b[k]))) return Fail("9005", s.Message("BadPhoto", lang));
                lock (s)
                {
                    if (s.Members.TryGetValue(arc, out var old) && (bool?)old["Verified"] != false) return Fail("9002", s.Message("ArcTaken", lang));
                    var m = s.Members[arc] = Record(b);
                    m["LoginToken"] = token;
                    m["Verified"] = false;
                    // The app sends the country of its last login (none on a new phone): a new member's is the flavour it signed up in.
                    m["country_id"] = lang;
                }
                bool sent = Store.IsPhone(phone);
                if (sent) s.SendSms(phone);
                return StartApi.Ok(new JsonObject { ["LoginToken"] = token, ["SendStatus"] = sent ? 1 : -1 });
            });

            // Data3Service.VerifyAsync {smscode, token, sms_type, device_id, time, country_id, hash}: sms_type 1 confirms a
            // phone change; otherwise the member's code, and a new member gets the temporary password it logs in with.
            g.MapPost("/v3.0/Verify", (JsonObject b) =>
            {
                int lang = Lang(b["country_id"]);
                if ((int?)b["sms_type"] == 1) return s.ConfirmPhoneChange((string)b["device_id"], (string)b["smscode"]) ? StartApi.Ok(null) : Fail("9003", s.Message("WrongCode", lang));
                lock (s)
                {
                    var m = s.MemberByToken((string)b["token"]);
                    var phone = (string)m?["Phone"] ?? "";
                    if (m == null) return Fail("9004", s.Message("NoMember", lang));
                    if (!s.SmsCodes.TryGetValue(phone, out var code) || code != (string)b["smscode"]) return Fail("9003", s.Message("WrongCode", lang));
                    s.SmsCodes.Remove(phone);
                    m["DeviceID"] = (string)b["device_id"];
                    m["Verified"] = true;
                    if (m["Password"] == null)
                    {
                        m["Password"] = s.NewPassword();
                        s.SendSmsText(phone, string.Format(s.Message("Password", lang), m["Password"]));
                    }
                    return StartApi.Ok(null);
                }
            });

            // DataService.ReSendSMS {DeviceToken, Phone} and Data6Service.ReSendSMS {DeviceToken = LoginToken, Phone, SMSType}.
            IResult ReSend(JsonObject b)
            {
                string phone = (string)b["Phone"], token = (string)b["DeviceToken"];
                JsonObject m;
                lock (s)
                {
                    m = s.MemberByToken(token) ?? s.Members.Values.FirstOrDefault(x => (string)x["DeviceToken"] == token) ?? s.MemberByPhone(phone);
                    if (m == null || (string)m["Phone"] != phone) return Fail("9004", s.Message("NoMember", Lang(m?["Lang"])));
                    if (!Store.IsPhone(phone)) return Fail("9006", s.Message("BadPhone", Lang(m["Lang"])));
                }
                s.SendSms(phone);
                return Results.Ok(new Reply("0000", s.Message("Sent", Lang(m["Lang"])), null));
            }
            g.MapPost("/v1.0/ReSendSMS", ReSend);
            g.MapPost("/v6.0/ReSendSMS", ReSend);

            // Data3Service.UpdatePhoneAsync {old_phone, new_phone, token, device_id, time, country_id, hash}: the code goes to the new number.
            g.MapPost("/v3.0/UpdatePhone", (JsonObject b) =>
            {
                int lang = Lang(b["country_id"]);
                string phone = (string)b["new_phone"];
                lock (s)
                {
                    var m = s.MemberByToken((string)b["token"]);
                    if (m == null || (string)m["Phone"] != (string)b["old_phone"]) return Fail("9004", s.Message("NoMember", lang));
                    if (!Store.IsPhone(phone)) return Fail("9006", s.Message("BadPhone", lang));
                    if (s.Members.Values.Any(x => x != m && (string)x["Phone"] == phone && (bool?)x["Verified"] != false)) return Fail("9007", s.Message("PhoneTaken", lang));
                    m["Phone"] = phone;
                }
                s.SendSms(phone);
                return Results.Ok(new Reply("0000", s.Message("PhoneChanged", lang), null));
            });

            // PreRegisterService.CheckIPLocation; query country_id: open to Indonesians outside Taiwan.
            g.MapGet("/v6.0/CheckIPLocation", (int country_id) =>
                country_id == 1 && !s.TaiwanIP ? StartApi.Ok(null) : Fail("9008", s.Message("PreClosed", country_id)));

            // PreRegisterService.RegisterAsync: a PreMember with the blob names of its photos.
            g.MapPost("/v6.0/PreRegister", (JsonObject b) =>
            {
                int lang = Lang(b["Lang"]);
                string passport = (string)b["Passport"];
                if (new[] { "MemberName", "Passport" }.Any(k => string.IsNullOrEmpty((string)b[k]))) return Fail("9001", s.Message("Missing", lang));
                if (new[] { "PassportImageUrl", "PassportAndPeopleImageUrl", "SignImageUrl" }.Any(k => string.IsNullOrEmpty((string)b[k]))) return Fail("9005", s.Message("BadPhoto", lang));
                lock (s)
                {
                    s.PreMembers[passport] = Record(b);
                    s.PreRegisteredDevices.Add((string)b["DeviceID"] ?? "");
                }
                return StartApi.Ok(null);
            });
        }

        // The pre-registration site (AppData.PreRegisterUrl) that the app shows once a passport is pre-registered (Indonesians only).
        public static void MapRoot(IEndpointRouteBuilder g, Store s) =>
            g.MapGet("/pre-register", () => Results.Content($"<html><body><h3>{WebUtility.HtmlEncode(s.Message("PreDone", 1))}</h3></body></html>", "text/html; charset=utf-8"));
    }
}
