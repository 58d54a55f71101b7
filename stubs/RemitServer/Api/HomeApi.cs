// Stands in for the back end's home and profile endpoints: menu badges, logout, member data and its update, documents sent again.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class HomeApi
    {
        static readonly string[] Photos = { "ARCFrontImage", "ARCBackImage", "ARCAndPeopleImage" };
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        static bool IsImage(JsonNode n)
        {
            try { var d = Convert.FromBase64String((string)n ?? ""); return d.Length > 3 && (d[0] == 0x89 && d[1] == 0x50 || d[0] == 0xFF && d[1] == 0xD8); }
            catch (FormatException) { return false; }
        }

        static JsonObject Profile(JsonObject m) => new JsonObject
        {
            ["MemberName"] = m["MemberName"]?.DeepClone(), ["ARC"] = m["ARC"]?.DeepClone(), ["ARC_Exprie"] = m["ARC_Exprie"]?.DeepClone(), ["Phone"] = m["Phone"]?.DeepClone(),
            ["Point"] = (int?)m["Point"] ?? 0, ["Passport"] = m["Passport"]?.DeepClone(), ["Status"] = (int?)m["Status"] ?? 2
        };

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // Data3Service.LoadMeunIconListAsync; query t, hash.
            g.MapGet("/v3.0/MenuIconList/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(s.Menu(m))));

            // Data6Service.LogoutAsync; query t, hash: the token stops working, data is the device's next (guest) token.
            g.MapGet("/v6.0/Logout/{token}", (string token) => WithMember(s, token, m =>
            {
                m.Remove("LoginToken");
                return StartApi.Ok(Guid.NewGuid().ToString());
            }));

            // DataService.LoadMemberAsync (query id, t, hash) and Data6Service.LoadMemberAsync (query t, hash).
            g.MapGet("/v1.0/Member/{token}", (string token, int id) => WithMember(s, token, m => (int?)m["MemberID"] == id ? StartApi.Ok(Profile(m)) : Fail(s, "9004", "NoMember", m)));
            g.MapGet("/v6.0/Member/{token}", (string token) => WithMember(s, token, m => StartApi.Ok(Profile(m))));

            // DataService.UpdateMemberAsync: a Member {id, ArcNo, ArcExpire, Phone, Passport, three ARC photos as base64}; data is a new device token.
            g.MapPost("/v1.0/Member/{token}", (string token, JsonObject b) => WithMember(s, token, m =>
            {
                string arc = (string)b["ArcNo"], phone = (string)b["Phone"], old = (string)m["ARC"];
                if (Photos.Any(k => !IsImage(b[k]))) return Fail(s, "9005", "BadPhoto", m);
                if (Store.Day(b["ArcExpire"]) is not DateTime day || day <= DateTime.Today) return Fail(s, "9010", "ArcExpired", m);
                if (string.IsNullOrEmpty(arc) || arc != old && s.Members.ContainsKey(arc)) return Fail(s, "9002", "ArcTaken", m);
                if (phone != (string)m["Phone"] && !Store.IsPhone(phone)) return Fail(s, "9006", "BadPhone", m);
                if (phone != (string)m["Phone"] && s.Members.Values.Any(x => (string)x["Phone"] == phone)) return Fail(s, "9007", "PhoneTaken", m);
                s.Members.Remove(old);
                s.Members[arc] = m;
                foreach (var k in Photos) s.Photos[$"{arc}/{k}"] = Convert.FromBase64String((string)b[k]);
                m["ARC"] = arc;
                m["ARC_Exprie"] = day.ToString("yyyy-MM-dd");
                m["Phone"] = phone;
                m["Passport"] = (string)b["Passport"] ?? (string)m["Passport"];
                m["UpdateStatus"] = 0;
                return StartApi.Ok((string)(m["DeviceToken"] = Guid.NewGuid().ToString()));
            }));

            // Data6Service.LoadUpdatePhotoAsync; query t, hash: which of the four documents to send again.
            g.MapGet("/v6.0/LoadUpdatePhoto/{token}", (string token) => WithMember(s, token, m =>
            {
                var d = new JsonObject { ["arc"] = m["ARC"]?.DeepClone() };
                for (int i = 1; i <= 4; i++) d["is_need_update" + i] = Store.NeedsDocument(m, i) ? 1 : 0;
                return StartApi.Ok(d);
            }));

            // Data6Service.UploadPhotoAsync: a Member {ArcNo, blob names of the documents sent (*ImageUrl), SignImage, Lang, DeviceID, ...}.
            g.MapPost("/v6.0/UploadPhoto/{token}", (string token, JsonObject b) => WithMember(s, token, m =>
            {
                if ((string)b["ArcNo"] != (string)m["ARC"]) return Fail(s, "9004", "NoMember", m);
                if (Enumerable.Range(1, 4).Any(i => Store.NeedsDocument(m, i) && string.IsNullOrEmpty((string)b[Store.Documents[i - 1]]))) return Fail(s, "9005", "BadPhoto", m);
                foreach (var k in Store.Documents.Where(k => !string.IsNullOrEmpty((string)b[k]))) m[k] = (string)b[k];
                m.Remove("NeedPhotos");
                m.Remove("UpdateMode");
                m["UploadPhotoStatus"] = 0;
                return StartApi.Ok(null);
            }));
        }

        // Banner images (seed "Banners" names them by path, made absolute once the server has its address).
        public static void MapRoot(IEndpointRouteBuilder app, Store s)
        {
            // The name is ignored, so every banner path gets the same PNG from this stub, whereas
            // the real server returns the image that the name points to.
            app.MapGet("/banners/{name}", (string name) => Results.Bytes(Png, "image/png"));
            app.ServiceProvider.GetRequiredService<IHostApplicationLifetime>().ApplicationStarted.Register(() =>
            {
                var b = app.ServiceProvider.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().Replace("localhost", "127.0.0.1");
                void Walk(JsonNode n)
                {
                    if (n is JsonObject o)
                        foreach (var p in o.ToList())
                            if (p.Key.EndsWith("mageUrl") && ((string)p.Value)?.StartsWith("/") == true) o[p.Key] = b + (string)p.Value;
                            else Walk(p.Value);
                    else if (n is JsonArray a) foreach (var x in a) Walk(x);
                }
                lock (s.Seed) Walk(s.Seed["Banners"]);
            });
        }
    }
}
