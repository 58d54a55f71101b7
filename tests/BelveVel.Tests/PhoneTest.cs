using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using BelveVel.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveVel.Tests
{
    // Starts the program as a user does: MainActivity on the host stand-in, against RemitServer on 127.0.0.1.
    public abstract class PhoneTest : IDisposable
    {
        protected readonly string DataDir = Directory.CreateTempSubdirectory("belvevel-").FullName;
        protected RemitServer.Server Server;

        protected Host Start()
        {
            Server ??= RemitServer.Server.Start(0);
            return Host.Start(Server.BaseUrl, DataDir);
        }

        // The login pages fill in the remembered account once their default banner is fetched; a test types after that.
        protected void OpenLogin(Host host, Action open)
        {
            Server.Store.Seed["Banners"] = new JsonObject(new[] { "1", "2", "3" }.Select(l =>
                KeyValuePair.Create(l, (JsonNode)new JsonObject { ["Default"] = new JsonObject { ["imageUrl"] = Server.BaseUrl + "banner.jpg" } })));
            host.Loop.Invoke(() => AppData.DefaultBannerUrl = AppData.DefaultBannerLocationPath = null);
            open();
            Assert.True(host.WaitFor(() => AppData.DefaultBannerLocationPath != null), host.Screen());
        }

        public virtual void Dispose()
        {
            Server?.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
