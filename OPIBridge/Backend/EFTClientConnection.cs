using OPIBridge.Backend.Interface;
using OPIBridge.Model;
using OPIBridge.Model.OPI;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace OPIBridge.Backend
{
    /// <summary>
    /// Speaks the EFT-Client socket protocol over one TCP connection per call.
    /// </summary>
    public class EFTClientConnection : IEFTClientConnection
    {
        public Task<EFTClientResponse> SendTransactionAsync(EFTClient eftClient, EFTClientRequest request, CancellationToken cancellationToken)
        {
            var message = "M0" + "00" + request.TxnType + "0" + "0" + Amount(request.CashAmount) + Amount(request.PurchaseAmount)
                + "000000" + Text(request.TxnRef, 16) + "0" + "0" + " " + Text("", 20) + Text("", 4) + Text("", 40) + " " + "00"
                + Text("", 12) + Text("", 3) + " " + Text("", 6) + Text("", 6) + Text("", 8) + "000";
            return RunAsync(eftClient, message, 'M', cancellationToken);
        }

        public Task<EFTClientResponse> GetLastTransactionAsync(EFTClient eftClient, CancellationToken cancellationToken)
        {
            return RunAsync(eftClient, "N0" + "00" + "00", 'N', cancellationToken);
        }

        /// <summary>
        /// Connects, logs on when the EFT-Client is in cloud mode, sends message and parses the
        /// answer of answerType. The N answer has the last transaction success flag before its
        /// response code, so its fields sit one place further on than in the M answer.
        /// </summary>
        private static async Task<EFTClientResponse> RunAsync(EFTClient eftClient, string message, char answerType, CancellationToken cancellationToken)
        {
            using var client = new TcpClient();
            await client.ConnectAsync(eftClient.Address, eftClient.Port, cancellationToken);
            var stream = client.GetStream();
            var receipt = new StringBuilder();
            if (eftClient.CloudMode)
            {
                var logon = await ExchangeAsync(stream, "A " + Text(eftClient.CloudUsername, 16) + Text(eftClient.CloudPassword, 16)
                    + Text(eftClient.CloudPairingCode, 16), 'A', receipt, cancellationToken);
                if (logon[2] != '1')
                {
                    var (code, text) = ResponseCode.Get(false, Field(logon, 3, 2), Field(logon, 5, 20));
                    throw new OPIException(code, text);
                }
            }
            var answer = await ExchangeAsync(stream, message, answerType, receipt, cancellationToken);
            var at = answerType == 'N' ? 1 : 0;
            return new EFTClientResponse
            {
                Success = answer[2 + at] == '1',
                ResponseCode = Field(answer, 3 + at, 2),
                ResponseText = Field(answer, 5 + at, 20),
                CashAmount = long.Parse(Field(answer, 35 + at, 9)),
                PurchaseAmount = long.Parse(Field(answer, 44 + at, 9)),
                AuthCode = Field(answer, 62 + at, 6),
                TxnRef = Field(answer, 68 + at, 16),
                Caid = Field(answer, 90 + at, 15),
                Catid = Field(answer, 105 + at, 8),
                Expiry = Field(answer, 113 + at, 4),
                CardType = Field(answer, 133 + at, 20),
                Pan = Field(answer, 153 + at, 20),
                Rrn = Field(answer, 213 + at, 12),
                CardName = int.Parse(Field(answer, 225 + at, 2)),
                TxnFlags = answer.Substring(227 + at, 8),
                Receipt = receipt.ToString()
            };
        }

        /// <summary>
        /// Sends message framed, then reads framed messages until one of answerType comes:
        /// display messages are skipped, each receipt is acknowledged and the text of an R receipt
        /// kept. A connection closed before that throws EndOfStreamException (an IOException).
        /// </summary>
        private static async Task<string> ExchangeAsync(Stream stream, string message, char answerType, StringBuilder receipt, CancellationToken cancellationToken)
        {
            await stream.WriteAsync(Frame(message), cancellationToken);
            var header = new byte[5];
            while (true)
            {
                await stream.ReadExactlyAsync(header, cancellationToken);
                var payload = new byte[int.Parse(Encoding.ASCII.GetString(header, 1, 4)) - header.Length];
                await stream.ReadExactlyAsync(payload, cancellationToken);
                var text = Encoding.ASCII.GetString(payload);
                if (text[0] == answerType)
                    return text;
                if (text[0] == '3')
                {
                    if (text[1] == 'R')
                        receipt.Append(text, 2, text.Length - 2);
                    await stream.WriteAsync(Frame("3 "), cancellationToken);
                }
            }
        }

        private static byte[] Frame(string payload) => Encoding.ASCII.GetBytes("#" + (payload.Length + 5).ToString("D4") + payload);

        private static string Field(string payload, int offset, int width) => payload.Substring(offset, width).Trim();

        private static string Text(string value, int width) => (value ?? "").PadRight(width).Substring(0, width);

        private static string Amount(long cents) => cents.ToString("D9");
    }
}
