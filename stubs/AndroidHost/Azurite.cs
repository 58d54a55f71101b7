// Stand-in for the app's Azure blob storage: runs azurite (the npm emulator) on 127.0.0.1 with its well-known dev account.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Azure.Storage.Blobs;

namespace AndroidHost
{
    public sealed class Azurite : IDisposable
    {
        const string Key = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        readonly Process process;
        readonly string dir;

        public string ConnectionString { get; }
        public BlobContainerClient Container => new BlobContainerClient(ConnectionString, "tempimage");

        Azurite(Process process, string dir, int port)
        {
            this.process = process;
            this.dir = dir;
            ConnectionString = $"DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey={Key};BlobEndpoint=http://127.0.0.1:{port}/devstoreaccount1;";
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
        }

        // AZURITE names the azurite-blob script; otherwise .ci/azurite (npm install --prefix .ci/azurite azurite) is looked for upward.
        public static string Find()
        {
            var env = Environment.GetEnvironmentVariable("AZURITE");
            if (!string.IsNullOrEmpty(env)) return env;
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                var f = Path.Combine(d.FullName, ".ci", "azurite", "node_modules", ".bin", "azurite-blob");
                if (File.Exists(f)) return f;
            }
            return null;
        }

        // Starts the blob service in memory on a free port, creates the app's container and points AppData at it; null when azurite isn't installed.
        public static Azurite Start()
        {
            var script = Find();
            if (script == null) return null;
            var dir = Directory.CreateTempSubdirectory("azurite-").FullName;
            var p = Process.Start(new ProcessStartInfo(script, "--blobHost 127.0.0.1 --blobPort 0 --inMemoryPersistence --skipApiVersionCheck --loose --silent --disableTelemetry")
            { RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = dir });
            string line;
            Match m = Match.Empty;
            while (!m.Success && (line = p.StandardOutput.ReadLine()) != null) m = Regex.Match(line, @"listens on http://127\.0\.0\.1:(\d+)");
            if (!m.Success) throw new InvalidOperationException("azurite did not start: " + script);
            Task.Run(() => p.StandardOutput.ReadToEnd());
            var a = new Azurite(p, dir, int.Parse(m.Groups[1].Value));
            a.Container.CreateIfNotExists();
            BelveVel.Models.AppData.AzureConnectionString = a.ConnectionString;
            return a;
        }

        public void Dispose()
        {
            try { if (!process.HasExited) process.Kill(true); } catch (InvalidOperationException) { }
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
