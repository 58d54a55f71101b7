// Stands in for the back end's rate and contract endpoints (exchange pages, IndexPage, ConsentPage, ReConsentPage).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static RemitServer.StartApi;

namespace RemitServer
{
    public static class RoutingApi
    {
        // Seed "Rates": how much of each currency 1 NTD buys.
        static double? Rate(Store s, string c) => (double?)s.Seed["Rates"][c ?? ""];

        // Runs a change on the member holding the token.
        static IResult WithMember(Store s, string token, Action<JsonObject> change)
        {
            lock (s)
            {
                if (s.MemberByToken(token) is not JsonObject m) return Fail("9003", "Please log in again");
                change(m);
                return StartApi.Ok(null);
            }
        }

        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // DataService.LoadRateAsync; query currency, time, hash. USD is quoted the other way: NTD for 1 USD.
            g.MapGet("/v1.0/Rate", (string currency) => Rate(s, currency) is double r
                ? StartApi.Ok(currency == "USD" ? Math.Round(1 / r, 2) : r) : Fail("9004", "No rate for " + currency));

            // DataService.LoadRealRateAsync: a bare object {USDTWD: {Exrate}, USDIDR: {Exrate}, ...}.
            g.MapGet("/v1.0/RealRate", () =>
            {
                double usd = Rate(s, "USD").Value;
                var o = new JsonObject { ["USDTWD"] = new JsonObject { ["Exrate"] = 1 / usd } };
                foreach (var p in s.Seed["Rates"].AsObject().Where(p => p.Key != "USD"))
                    o["USD" + p.Key] = new JsonObject { ["Exrate"] = (double)p.Value / usd };
                return Results.Ok(o);
            });

            // Data6Service.LoadContractAsync; query t, hash, c (language): {version (yyyyMMdd), url}.
            g.MapGet("/v6.0/LoadContract", (int c, HttpRequest q) => StartApi.Ok(new JsonObject
            {
                ["version"] = s.Seed["Contract"]["version"].DeepClone(),
                ["url"] = $"{q.Scheme}://{q.Host}/consent?leng={c}"
            }));

            // Data6Service.UpdateContract; query t, version, hash.
            g.MapGet("/v6.0/UpdateContract/{token}", (string token, int version) => WithMember(s, token, m =>
            {
                m["ContractVersion"] = version;
                m["NeedUpdateContract"] = 0;
            }));

            // DataService.ReConsentAsync {login_token, time, hash}.
            g.MapPost("/v1.0/ReConsent", (JsonObject b) => WithMember(s, (string)b["login_token"], m => m["MemberType"] = 1));
        }

        // The contract page (AppData.ContractUrl, ReConsentUrl and the url LoadContract gives).
        public static void MapRoot(IEndpointRouteBuilder app, Store s) =>
            app.MapGet("/consent", (int leng) => Results.Content(
                $"<html><body><h3>Alreren service contract</h3><p>Version {s.Seed["Contract"]["version"]}, language {leng}</p></body></html>", "text/html; charset=utf-8"));
    }
}
