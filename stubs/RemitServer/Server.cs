// Stands in for the app's back ends: hosts the minimal API on 127.0.0.1.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace RemitServer
{
    public sealed class Server : IDisposable
    {
        public const int DefaultPort = 5080;
        readonly WebApplication app;

        public Store Store { get; }
        public string BaseUrl { get; }
        public int Port { get; }

        Server(WebApplication app, Store store)
        {
            this.app = app;
            Store = store;
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Port = new Uri(address).Port;
            BaseUrl = $"http://127.0.0.1:{Port}/";
        }

        // Main API (ApiUrl, ApiUrlForTawainIP, PreRegisterApiUrl) under /api; the pre-registration server also under /pre/api.
        public static Server Start(int port = 0, string seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            builder.Logging.ClearProviders().AddSimpleConsole(o => o.SingleLine = true).AddFilter("Microsoft", LogLevel.Warning);
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.Converters.Add(new FloatConverter());
            });
            var app = builder.Build();
            var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("RemitServer");
            var store = new Store(seedPath, m => log.LogInformation("{m}", m));
            app.Use(async (c, next) => { store.Log($"{c.Request.Method} {c.Request.Path}{c.Request.QueryString}"); await next(); });

            var main = app.MapGroup("/api");
            // A device that can't reach the Taiwan server gets non-2xx there and falls back to PreRegisterApiUrl.
            main.AddEndpointFilter(async (c, next) => store.TaiwanIP ? await next(c) : Results.StatusCode(403));
            // Each endpoint area is a static class in Api/ with Map(IEndpointRouteBuilder, Store).
            var areas = typeof(Server).Assembly.GetTypes().Select(t => t.GetMethod("Map", new[] { typeof(IEndpointRouteBuilder), typeof(Store) })).Where(m => m != null && m.IsStatic).ToList();
            foreach (var g in new[] { main, app.MapGroup("/pre/api") })
                foreach (var m in areas)
                    m.Invoke(null, new object[] { g, store });
            // Back ends served at the root of their own host (chat, helpdesk) have MapRoot(IEndpointRouteBuilder, Store).
            foreach (var m in typeof(Server).Assembly.GetTypes().Select(t => t.GetMethod("MapRoot", new[] { typeof(IEndpointRouteBuilder), typeof(Store) })).Where(m => m != null && m.IsStatic))
                m.Invoke(null, new object[] { app, store });

            app.StartAsync().GetAwaiter().GetResult();
            return new Server(app, store);
        }

        public void Stop() => app.StopAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            Stop();
            ((IDisposable)app).Dispose();
        }

        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--port");
            string setting = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("BELVEVEL_PORT");
            using var server = Start(int.TryParse(setting, out var port) ? port : DefaultPort);
            Console.WriteLine($"RemitServer listening on {server.BaseUrl}");
            server.app.WaitForShutdown();
        }
    }

    // Newtonsoft reads a number without a fraction as Int64, so doubles always carry one (700.0).
    sealed class FloatConverter : JsonConverter<double>
    {
        public override double Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => reader.GetDouble();

        public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
        {
            var s = value.ToString("R", CultureInfo.InvariantCulture);
            writer.WriteRawValue(s.Contains('.') || s.Contains('E') ? s : s + ".0");
        }
    }
}
