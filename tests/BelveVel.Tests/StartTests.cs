/*
 * Checks the first screen the app shows when the back end is unreachable and when it is reachable.
 */
using System.Net;
using System.Net.Sockets;
using AndroidHost;

namespace BelveVel.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void WithoutBackEndLoadingPageShowsTheConnectionError()
        {
            // Binding to port 0 gets a free port. Stopping the listener leaves nothing on it, so
            // the app's requests are refused.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var closed = $"http://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}/";
            l.Stop();
            var host = Host.Start(closed, DataDir);
            Assert.True(host.WaitFor(() => host.OpenAlert?.Title == "Error"), host.Screen());
            Assert.Contains("(LoadingPage)", host.Screen());
            Assert.Contains("refused", host.OpenAlert.Message);
        }

        [Fact]
        public void FirstStartShowsTheLanguagePage()
        {
            var host = Start();
            Assert.True(host.WaitFor("(LangPage)"), host.Screen());
        }
    }
}
