/*
 * Each test starts its own EFT-Client stub on a free port and its own TestHostFactory, since xUnit
 * builds a new instance per test; both are disposed after the test. The host logs at Debug and
 * above into an in-memory sink. Tests post OPI TransactionRequest XML to "/" and check the OPI
 * answer, the stored transaction, the EFT client's lock and the log text. Request and PostAsync
 * are also used by ActivationTests.
 */
using EFTClientStub;
using Newtonsoft.Json.Linq;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using OPIBridge.Model.OPI;
using OPIBridge.OPI.Util;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using Transaction = OPIBridge.Model.Transaction;

namespace OPIBridge.Tests
{
    /// <summary>
    /// OPI requests through the controller, run on the EFT-Client stand-in.
    /// </summary>
    public sealed class OPITests : IDisposable
    {
        private readonly EFTClientServer eftClientServer = new EFTClientServer(0);
        /// <summary>
        /// Emit can run on several threads at once, so writes to the shared StringWriter are
        /// serialised by locking on it.
        /// </summary>
        private sealed class LogSink : ILogEventSink
        {
            public readonly StringWriter Text = new StringWriter();
            public void Emit(LogEvent logEvent) { lock (Text) logEvent.RenderMessage(Text); }
        }

        private readonly LogSink log = new LogSink();
        private readonly TestHostFactory host;
        private EFTClient eftClient;
        private PointOfSale pointOfSale;

        public OPITests()
        {
            host = new TestHostFactory(logger: new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(log).CreateLogger());
            eftClientServer.Start();
        }

        public void Dispose()
        {
            host.Dispose();
            eftClientServer.Dispose();
        }

        /// <summary>
        /// SiteId HOTEL1 and the default WSNo "1" match what BindWorkstationAsync stores. The
        /// arguments are placed into the XML without escaping.
        /// </summary>
        public static string Request(string sequenceNo, string transType = "01", string amount = "000000001000", string wsNo = "1")
        {
            return $"<TransactionRequest><SequenceNo>{sequenceNo}</SequenceNo><TransType>{transType}</TransType><TransAmount>{amount}</TransAmount>"
                + $"<TransDateTime>2026-12-13T15:00:00+01:00</TransDateTime><SiteId>HOTEL1</SiteId><WSNo>{wsNo}</WSNo>"
                + "<IndustryCode>1</IndustryCode><ProxyInfo>PMS</ProxyInfo><POSInfo>POS1</POSInfo></TransactionRequest>";
        }

        /// <summary>
        /// EnsureSuccessStatusCode means every case checked through here, declines and errors
        /// included, must arrive as a success status with an OPI response body.
        /// </summary>
        public static async Task<TransactionResponse> PostAsync(HttpClient client, string body)
        {
            var answer = await client.PostAsync("/", new StringContent(body, Encoding.UTF8, "application/xml"));
            answer.EnsureSuccessStatusCode();
            return new MsgParser().StringToTransactionResponse(await answer.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Stores the site under the OPISiteId that Request sends and points the EFT client at this
        /// test's stub port, so requests for workstation "1" reach the stub.
        /// </summary>
        private async Task BindWorkstationAsync()
        {
            var site = await host.Get<ISiteRepository>().AddUpdateSiteAsync(new Site { Name = "Hotel", OPISiteId = "HOTEL1" });
            eftClient = await host.Get<IEFTClientRepository>().AddUpdateEFTClientAsync(new EFTClient { Name = "Desk", Address = "127.0.0.1", Port = eftClientServer.Port });
            pointOfSale = await host.Get<IPointOfSaleRepository>().AddUpdatePointOfSaleAsync(new PointOfSale { Name = "Bar", WorkstationNumber = "1", SiteId = (int)site.Id, EFTClientId = (int)eftClient.Id });
        }

        /// <summary>
        /// Needs pointOfSale, so it can only run after BindWorkstationAsync.
        /// </summary>
        private Task<Transaction> StoredAsync(string sequenceNo)
        {
            return host.Get<ITxnRepository>().GetTransactionByPointOfSaleIdAndSequenceNoAsync(sequenceNo, (int)pointOfSale.Id);
        }

        [Fact]
        public async Task Purchase_IsApprovedStoredCompleteAndUnlocks()
        {
            await BindWorkstationAsync();

            var response = await PostAsync(host.Client, Request("000001").Replace("</POSInfo>", "</POSInfo><PAN>4111111111111111</PAN><ExpiryDate>2812</ExpiryDate>"));

            Assert.Equal(("00", "TRANSACTION APPROVED"), (response.RespCode, response.RespText));
            // The request body is logged at Debug with the card data masked.
            Assert.Contains("<PAN>****</PAN><ExpiryDate>****</ExpiryDate>", log.Text.ToString());
            Assert.DoesNotContain("4111111111111111", log.Text.ToString());
            Assert.Equal("000001", response.SequenceNo);
            Assert.Equal("N", response.OfflineFlag);
            Assert.False(string.IsNullOrEmpty(response.AuthCode));
            Assert.Contains("000001", Encoding.UTF8.GetString(Convert.FromBase64String(response.PrintData)));
            var stored = await StoredAsync("000001");
            Assert.Equal(TxnState.Complete, stored.State);
            Assert.Equal('P', stored.EFTTransType);
            Assert.Equal(response.RRN, stored.RRN);
            Assert.False((await host.Get<IEFTClientRepository>().GetEFTClientAsync((int)eftClient.Id)).Locked);
        }

        [Fact]
        public async Task ZeroAmount_IsDeclinedAndStoredFailed()
        {
            await BindWorkstationAsync();

            // The stub declines a zero total with XF; the OPI answer carries code 13 and keeps the
            // stub's text.
            var response = await PostAsync(host.Client, Request("000002", amount: "0"));

            Assert.Equal(("13", "INVALID AMOUNT"), (response.RespCode, response.RespText));
            Assert.Equal(TxnState.Failed, (await StoredAsync("000002")).State);
        }

        [Fact]
        public async Task RequestsThatCannotRun_AreAnsweredWithTheirCodes()
        {
            await BindWorkstationAsync();
            // Runs 000003 to completion first, so resending it below reuses a sequence number
            // already stored.
            await PostAsync(host.Client, Request("000003"));

            // Workstation 9 does not exist at this site.
            Assert.Equal("17", (await PostAsync(host.Client, Request("000004", wsNo: "9"))).RespCode);
            Assert.Equal("94", (await PostAsync(host.Client, Request("000003"))).RespCode);
            // TransType "04" is answered with 40 and, as the next line shows, nothing is stored
            // for it.
            Assert.Equal("40", (await PostAsync(host.Client, Request("000005", transType: "04"))).RespCode);
            Assert.Null(await StoredAsync("000005"));
            // Locks the client for workstation id 0 rather than this workstation, so the next
            // request finds it taken, gets 09, and is not stored.
            await host.Get<IEFTClientRepository>().LockEFTClientAsync((int)eftClient.Id, 0);
            Assert.Equal("09", (await PostAsync(host.Client, Request("000006"))).RespCode);
            Assert.Null(await StoredAsync("000006"));
            // Unlinking the workstation from its EFT client gives 92.
            pointOfSale.EFTClientId = 0;
            await host.Get<IPointOfSaleRepository>().AddUpdatePointOfSaleAsync(pointOfSale);
            Assert.Equal("92", (await PostAsync(host.Client, Request("000007"))).RespCode);
        }

        [Fact]
        public async Task BodyThatIsNoRequest_GetsFormatError()
        {
            // No workstation is bound; both a request missing its required fields and a body that
            // is not XML are answered with 30.
            var response = await PostAsync(host.Client, "<TransactionRequest><SequenceNo>1</SequenceNo></TransactionRequest>");

            Assert.Equal(("30", "Unable to unpack request"), (response.RespCode, response.RespText));
            Assert.Equal("30", (await PostAsync(host.Client, "not xml")).RespCode);
        }

        [Fact]
        public async Task StressTest_RunsCountPurchasesPerWorkstation()
        {
            await BindWorkstationAsync();

            var answer = await host.Client.PostAsync("/stresstest/txn/3", new StringContent(Request("000001"), Encoding.UTF8, "application/xml"));

            var responses = JArray.Parse(await answer.Content.ReadAsStringAsync());
            // The count 3 in the path gives one purchase per run, and the JSON array holds each
            // run's response with camel-cased property names.
            Assert.Equal(3, responses.Count);
            Assert.All(responses, r => Assert.Equal("00", (string)r["respCode"]));
        }

        [Fact]
        public async Task Recovery_TakesTheLastTransactionOrFails()
        {
            await BindWorkstationAsync();
            await PostAsync(host.Client, Request("000008"));
            var txnRepository = host.Get<ITxnRepository>();
            var ran = await StoredAsync("000008");
            // 000008 ran to completion, so the stub's last transaction is its approval. Rewinding
            // the stored row to PendingEFTClient with no RespCode makes it look interrupted.
            ran.State = TxnState.PendingEFTClient;
            ran.RespCode = null;
            await txnRepository.AddUpdateTransactionAsync(ran);
            // 000009 never reached the terminal and is left in PendingOPI.
            var lost = await txnRepository.AddUpdateTransactionAsync(new Transaction { SequenceNo = "000009", TransType = "01", TransAmount = "100", State = TxnState.PendingOPI, PointOfSaleId = (int)pointOfSale.Id, EFTClientId = (int)eftClient.Id, EFTTransType = 'P' });
            await host.Get<IEFTClientRepository>().LockEFTClientAsync((int)eftClient.Id, pointOfSale.Id);

            var recovery = host.Get<IDataRecovery>();
            await recovery.ResetLockedEFTClients();
            await recovery.ResetPendingTransactions();

            // The rewound 000008 comes back Complete with code 00 and its TransType kept. The
            // never-sent 000009 is marked Failed, and the lock taken above is released.
            var recovered = await StoredAsync("000008");
            Assert.Equal((TxnState.Complete, "00", "01"), (recovered.State, recovered.RespCode, recovered.TransType));
            Assert.Equal(TxnState.Failed, (await StoredAsync("000009")).State);
            Assert.False((await host.Get<IEFTClientRepository>().GetEFTClientAsync((int)eftClient.Id)).Locked);
        }

        [Fact]
        public async Task Swagger_DescribesBothEndpoints()
        {
            // Reads the generated Swagger document and checks it lists a POST operation for both
            // "/" and the stress-test route.
            var paths = JObject.Parse(await host.Client.GetStringAsync("/swagger/v1/swagger.json"))["paths"];

            Assert.NotNull(paths["/"]["post"]);
            Assert.NotNull(paths["/stresstest/txn/{count}"]["post"]);
        }
    }
}
