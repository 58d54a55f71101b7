using System;
using System.IO;
using AndroidHost;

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

        public virtual void Dispose()
        {
            Server?.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
