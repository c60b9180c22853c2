/*
 * Runs EFTClientConnection against an EFTClientServer started in-process on port 0, so each test
 * gets its own free port. The tests check how the stub's fixed-width answers come back as response
 * fields, how a refused cloud logon surfaces, and what get-last-transaction returns.
 */
using EFTClientStub;
using OPIBridge.Backend;
using OPIBridge.Model;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace OPIBridge.Tests
{
    /// <summary>
    /// EFTClientConnection against the EFT-Client stand-in run in-process.
    /// </summary>
    public class EFTClientConnectionTests
    {
        /// <summary>
        /// The stub accepts a cloud logon only when its three 16-character credential fields are
        /// non-blank after trimming. A blank pairingCode is therefore enough to get a refusal.
        /// </summary>
        private static EFTClient Client(EFTClientServer server, bool cloudMode, string pairingCode = "PAIR1") => new EFTClient
        {
            Name = "Stub", Address = "127.0.0.1", Port = server.Port, CloudMode = cloudMode,
            CloudUsername = "user", CloudPassword = "secret", CloudPairingCode = pairingCode
        };

        [Fact]
        public async Task CloudTransactionIsApprovedWithReceiptAndEchoedFields()
        {
            using var server = new EFTClientServer(0);
            server.Start();

            var response = await new EFTClientConnection().SendTransactionAsync(Client(server, true),
                new EFTClientRequest { TxnType = 'P', CashAmount = 500, PurchaseAmount = 1234, TxnRef = "REF-0001" }, CancellationToken.None);

            Assert.True(response.Success);
            Assert.Equal("00", response.ResponseCode);
            Assert.Equal("APPROVED", response.ResponseText);
            Assert.Equal("REF-0001", response.TxnRef);
            Assert.Equal(500, response.CashAmount);
            Assert.Equal(1234, response.PurchaseAmount);
            // These come from the stub's fixed fields for an approved result: card name "04",
            // flags "01C00000" and terminal "STUB0001". The receipt line echoes the reference
            // padded after "TXN REF".
            Assert.Equal(4, response.CardName);
            Assert.Equal('C', response.TxnFlags[2]);
            Assert.Equal("STUB0001", response.Catid);
            Assert.Contains("TXN REF  REF-0001\r\n", response.Receipt);
        }

        [Fact]
        public async Task RefusedCloudLogonThrowsMappedOPIException()
        {
            using var server = new EFTClientServer(0);
            server.Start();

            // A pairing code of two spaces trims to empty, so the stub refuses the logon with
            // response code "PF".
            var e = await Assert.ThrowsAsync<OPIException>(() => new EFTClientConnection().SendTransactionAsync(Client(server, true, "  "),
                new EFTClientRequest { TxnType = 'P', PurchaseAmount = 100, TxnRef = "REF-0002" }, CancellationToken.None));

            Assert.Equal("17", e.Code); // PF maps to DEVICE NOT REGISTERED
        }

        [Fact]
        public async Task GetLastTransactionReturnsTheLastOne()
        {
            using var server = new EFTClientServer(0);
            server.Start();
            var connection = new EFTClientConnection();
            // Without cloud mode no logon is sent. The second request has cash and purchase both
            // 0, so the stub declines it with XF and stores it as its last result, replacing the
            // approved first one.
            await connection.SendTransactionAsync(Client(server, false),
                new EFTClientRequest { TxnType = 'P', PurchaseAmount = 700, TxnRef = "REF-0003" }, CancellationToken.None);
            await connection.SendTransactionAsync(Client(server, false),
                new EFTClientRequest { TxnType = 'P', PurchaseAmount = 0, TxnRef = "REF-0004" }, CancellationToken.None);

            var last = await connection.GetLastTransactionAsync(Client(server, false), CancellationToken.None);

            Assert.False(last.Success);
            Assert.Equal("XF", last.ResponseCode);
            Assert.Equal("INVALID AMOUNT", last.ResponseText);
            Assert.Equal("REF-0004", last.TxnRef);
        }
    }
}
