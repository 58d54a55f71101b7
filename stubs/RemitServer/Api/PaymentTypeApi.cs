// Stands in for the back end's payout-choice endpoints (payment type pages, currency page, iRemit bill payments).
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace RemitServer
{
    public static class PaymentTypeApi
    {
        public static void Map(IEndpointRouteBuilder g, Store s)
        {
            // DataService.GetPaymetnType {country_id (text), t, hash}: the country's payout types with their modes and levels.
            g.MapPost("/v1.0/GetPaymentTypeList", (JsonObject b) => StartApi.Ok(s.PaymentTypes(int.TryParse((string)b["country_id"], out var c) ? c : 0)));

            // Data3Service.LoadRateAsync; query currency, time, hash.
            g.MapGet("/v3.0/Rate/{device}", (string currency) => s.RateOf(currency) is double r ? StartApi.Ok(r) : Results.Ok(new Reply("9004", s.Message("NoCurrency", 2), null)));

            // Data3Service.CheckIRemitIDAsync; query payment_type, iremit_id, payment_level_1, time, hash: {status "valid" | "invalid"}.
            // Valid when iRemit knows the member number for that agency (seed "IRemit" Accounts) and the payment content is one of the agency's.
            g.MapGet("/v3.0/ValidateIRemitID", (int payment_type, string iremit_id, int payment_level_1) =>
            {
                var type = s.PaymentTypes(3).FirstOrDefault(t => (string)t["code"] == payment_type.ToString());
                bool known = s.Seed["IRemit"]?["Accounts"]?[payment_type.ToString()]?.AsArray().Any(a => (string)a == iremit_id) == true,
                    level = type?["app_payment_level1"]?.AsArray().Any(l => (string)l["code"] == payment_level_1.ToString()) == true;
                return StartApi.Ok(new JsonObject { ["status"] = known && level ? "valid" : "invalid", ["iremit_id"] = iremit_id });
            });

            // Data3Service.GetPRNAmountAsync; query prnNo, time, hash: {amount} the payment reference number is due for.
            g.MapGet("/v3.0/GetPRNAmount", (string prnNo) => (int?)s.Seed["IRemit"]?["PRN"]?[prnNo ?? ""] is int a
                ? StartApi.Ok(new JsonObject { ["prnNo"] = prnNo, ["amount"] = a }) : Results.Ok(new Reply("9042", s.Message("NoSuchPRN", 3), null)));
        }
    }
}
