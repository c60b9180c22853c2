using ActivationServerStub;
using OPIBridge.Data;
using OPIBridge.Data.Interface;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace OPIBridge.Tests
{
    public class ActivationTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task RefusedActivation_MakesServiceInactiveAndRefusesRequests()
        {
            int port = FreePort();
            using var server = new ActivationServer(port);
            using var host = new TestHostFactory(port);
            var activation = host.Get<IActivationRepository>();
            Assert.Equal(ServiceStatus.NotSet, await activation.GetServiceStatus());

            await activation.SendTransactions(CancellationToken.None);

            Assert.Equal(ServiceStatus.Inactive, await activation.GetServiceStatus());
            // Posted directly, not through OPITests.PostAsync: that method calls
            // EnsureSuccessStatusCode and would throw on the 400 this test expects.
            var answer = await host.Client.PostAsync("/", new StringContent(OPITests.Request("000001"), Encoding.UTF8, "application/xml"));
            Assert.Equal(HttpStatusCode.BadRequest, answer.StatusCode);
            Assert.StartsWith("Service inactive", await answer.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task UnreachableActivationServer_GivesWarningAndRequestsAreServed()
        {
            using var host = new TestHostFactory(FreePort());
            var activation = host.Get<IActivationRepository>();

            await activation.SendTransactions(CancellationToken.None);

            Assert.Equal(ServiceStatus.Warning, await activation.GetServiceStatus());
            // No site or workstation was added to this host, so code 17 rather than a 400 shows
            // the request went through normal handling despite the warning.
            Assert.Equal("17", (await OPITests.PostAsync(host.Client, OPITests.Request("000001"))).RespCode);
        }
    }
}
