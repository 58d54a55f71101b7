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
        protected static readonly string[] Flag = { "", "a0026.png", "a0027.png", "a0028.png", "a0029.png" }, Enter = { "", "Masuk", "ĐĂNG NHẬP", "Login" },
            Arc = { "", "Nomor ARC", "Số thẻ cư trú", "ARC" }, Pw = { "", "Kata Sandi", "Mật khẩu", "Password" }, Go = { "", "MASUK", "ĐĂNG NHẬP", "LOGIN" },
            Home = { "", "Kirim Uang", "Chuyển tiền", "Send Money" };
        protected Host host;
        protected readonly string DataDir = Directory.CreateTempSubdirectory("belvevel-").FullName;
        protected RemitServer.Server Server;

        protected Host Start()
        {
            Server ??= RemitServer.Server.Start(0);
            return Host.Start(Server.BaseUrl, DataDir);
        }

        // The page or alert is up and no loading dialog covers it.
        protected void See(string text) => Assert.True(host.WaitFor(() => host.Screen() is var s && s.Contains(text) && (!s.Contains("-- loading") || s.Contains("-- alert"))), host.Screen());

        protected void Answer(string text, string button = "Ok")
        {
            See(text);
            host.Answer(button);
        }

        protected JsonObject M(string arc) => Server.Store.Members[arc];

        // The element and everything below it.
        protected static IEnumerable<Xamarin.Forms.Element> All(Xamarin.Forms.Element e) =>
            new[] { e }.Concat(((Xamarin.Forms.IElementController)e).LogicalChildren.SelectMany(All));

        // The login pages fill in the remembered account once their default banner is fetched; a test types after that.
        protected void OpenLogin(Host host, Action open)
        {
            Server.Store.Seed["Banners"] = new JsonObject(new[] { "1", "2", "3" }.Select(l =>
                KeyValuePair.Create(l, (JsonNode)new JsonObject { ["Default"] = new JsonObject { ["imageUrl"] = Server.BaseUrl + "banner.jpg" } })));
            host.Loop.Invoke(() => AppData.DefaultBannerUrl = AppData.DefaultBannerLocationPath = null);
            open();
            Assert.True(host.WaitFor(() => AppData.DefaultBannerLocationPath != null), host.Screen());
        }

        // The member logs in to the flavour's home page.
        protected void LogIn(int lang, string arc, string notice = null)
        {
            host = Start();
            See("(LangPage)");
            host.Tap(Flag[lang]);
            See("1 NTD");
            // As a remembered account, so the page's own fill-in after its banner call can't wipe what is typed.
            host.Loop.Invoke(() => AppData.LoginAccount = arc);
            host.Tap(Enter[lang]);
            See("(LoginPage)");
            host.Type(Arc[lang], arc);
            host.Type(Pw[lang], "pass1234");
            host.Tap(Go[lang]);
            // A member with a login notice confirms it first.
            if (notice != null)
            {
                See("(MessageUrlPage)");
                host.Tap(notice);
            }
            See(Home[lang]);
        }

        // A member of the older UI (ModelVersion 1) logs in on the root login page and lands on the tabbed home.
        protected void LogInRoot(string arc)
        {
            Server ??= RemitServer.Server.Start(0);
            M(arc)["ModelVersion"] = 1;
            host = Start();
            See("(LangPage)");
            host.Tap(Flag[4]);
            See("(LoginPage)");
            host.Type("กรอกหมายเลข ARC", arc);
            host.Type("กรอกรหัสผ่าน", "pass1234");
            host.Tap("เข้าสู่ระบบ");
        }

        public virtual void Dispose()
        {
            Server?.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
