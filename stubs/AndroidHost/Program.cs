// Stand-in for the phone: starts the back end (or uses BELVEVEL_SERVER), runs the app and reads touches from stdin.
using System;
using System.Linq;
using System.Threading;

namespace AndroidHost
{
    public static class Program
    {
        static string Setting(string[] args, string flag, string env)
        {
            int i = Array.IndexOf(args, flag);
            var v = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(v) ? null : v;
        }

        public static int Main(string[] args)
        {
            var server = Setting(args, "--server", "BELVEVEL_SERVER");
            RemitServer.Server local = null;
            if (server == null)
            {
                local = RemitServer.Server.Start(int.TryParse(Setting(args, "--port", "BELVEVEL_PORT"), out var port) ? port : 0);
                server = local.BaseUrl;
            }
            Console.WriteLine("back end: " + server);
            using var blobs = Azurite.Start();
            // --intent: start as a tapped link (a URL) or notification (extras k=v&k=v) would.
            Android.Content.Intent launch = null;
            if (Setting(args, "--intent", "BELVEVEL_INTENT") is string it)
            {
                bool link = it.Contains("://");
                launch = new Android.Content.Intent(link ? Android.Content.Intent.ActionView : "android.intent.action.MAIN");
                if (link) launch.Data = Android.Net.Uri.Parse(it);
                else foreach (var kv in it.Split('&').Select(p => p.Split('=', 2)))
                        if (int.TryParse(kv[1], out var n)) launch.PutExtra(kv[0], n); else launch.PutExtra(kv[0], kv[1]);
            }
            var host = Host.Start(server, Setting(args, "--data", "BELVEVEL_DATA"), launch);
            var gate = new object();
            string last = null;
            void Show()
            {
                lock (gate)
                {
                    var s = host.Screen();
                    if (s != last) Console.Write((last = s) + "> ");
                }
            }
            using (new Timer(_ => { try { Show(); } catch (Exception) { } }, null, 300, 300))
            {
                Show();
                string line;
                while (!host.Closed && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    var cmd = line.Split(' ')[0];
                    var rest = line.Substring(cmd.Length).Trim();
                    try
                    {
                        switch (cmd)
                        {
                            case "tap": host.Tap(rest); break;
                            case "type":
                                var target = rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0 ? rest.Substring(1, rest.IndexOf('"', 1) - 1) : rest.Split(' ')[0];
                                host.Type(target, rest.Substring(Math.Min(rest.Length, target.Length + (rest.StartsWith("\"") ? 2 : 0))).Trim());
                                break;
                            case "back": host.Back(); break;
                            case "answer": host.Answer(rest); break;
                            case "screen": lock (gate) last = null; break;
                            case "quit": host.Closed = true; break;
                            case "": break;
                            default: Console.WriteLine("commands: tap <text or x:Name> | type <x:Name or placeholder> <text> | back | answer <button> | screen | quit"); break;
                        }
                    }
                    catch (Exception e) { Console.WriteLine("! " + (e is HostException ? e.Message : e.ToString())); }
                    Show();
                }
            }
            local?.Dispose();
            return 0;
        }
    }
}
