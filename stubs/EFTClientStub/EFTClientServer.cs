// Stands in for the EFT-Client, the payment-terminal program the bridge talks to over TCP.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EFTClientStub
{
    /// <summary>
    /// EFT-Client socket protocol server on 127.0.0.1: cloud logon (A), transaction (M) with one
    /// receipt, get last transaction (N). Each connection is served on its own task.
    /// </summary>
    public sealed class EFTClientServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();
        private int counter;
        /// <summary>
        /// The last transaction's Result; null before the first one.
        /// </summary>
        private volatile string last;

        /// <summary>
        /// port 0 takes any free port; Port tells which after Start.
        /// </summary>
        public EFTClientServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            _ = AcceptAsync();
        }

        public void Stop()
        {
            stopping.Cancel();
            listener.Stop();
        }

        public void Dispose() => Stop();

        private async Task AcceptAsync()
        {
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync(stopping.Token);
                    _ = Task.Run(() => ServeAsync(client));
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is SocketException || e is ObjectDisposedException)
            {
                // stopped
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        var message = await ReadAsync(stream);
                        if (message[0] == 'A')
                        {
                            var accepted = Field(message, 2, 16).Length > 0 && Field(message, 18, 16).Length > 0 && Field(message, 34, 16).Length > 0;
                            await WriteAsync(stream, "A0" + (accepted ? "100" + Text("LOGON OK", 20) : "0PF" + Text("LOGON REFUSED", 20)));
                        }
                        else if (message[0] == 'M')
                            await TransactionAsync(stream, message);
                        else if (message[0] == 'N')
                            await WriteAsync(stream, (last == null ? "N00" + Result(false, "NT", "NO TRANSACTION", ' ', 0, 0, "") : "N01" + last) + "000");
                    }
                }
                catch (Exception e) when (e is IOException || e is OperationCanceledException || e is ObjectDisposedException)
                {
                    // connection closed or server stopped
                }
            }
        }

        private async Task TransactionAsync(Stream stream, string message)
        {
            var txnType = message[4];
            var cash = long.Parse(message.Substring(7, 9));
            var purchase = long.Parse(message.Substring(16, 9));
            var txnRef = Field(message, 31, 16);
            await WriteAsync(stream, "3R" + "TXN TYPE " + txnType + "\r\n" + "CASH     " + Money(cash) + "\r\n"
                + "PURCHASE " + Money(purchase) + "\r\n" + "TXN REF  " + txnRef + "\r\n");
            await ReadAsync(stream); // the receipt acknowledgement "3 "
            var result = cash + purchase == 0
                ? Result(false, "XF", "INVALID AMOUNT", txnType, cash, purchase, txnRef)
                : Result(true, "00", "APPROVED", txnType, cash, purchase, txnRef);
            last = result;
            await WriteAsync(stream, "M0" + result + Amount(0));
        }

        /// <summary>
        /// Success flag, response code, response text, then merchant through available balance;
        /// card, approval and bank fields only when approved.
        /// </summary>
        private string Result(bool success, string code, string text, char txnType, long cash, long purchase, string txnRef)
        {
            var number = success ? Interlocked.Increment(ref counter) : 0;
            var now = DateTime.Now;
            return (success ? "1" : "0") + code + Text(text, 20) + "00" + txnType + Text(success ? "CREDIT" : "", 7)
                + Amount(cash) + Amount(purchase) + Amount(0) + number.ToString("D6") + Text(txnRef, 16) + number.ToString("D6")
                + Text("STUBMERCHANT001", 15) + Text("STUB0001", 8) + (success ? now.AddYears(2).ToString("MMyy") + now.ToString("ddMM")
                + now.ToString("ddMMyyHHmmss") + Text("MASTERCARD", 20) + Text("512345XXXXXX1234", 20) : Text("", 60)) + Text("", 40)
                + number.ToString("D12") + (success ? "04" + "01C00000" : "00" + "00000000") + "0" + Amount(0);
        }

        private static async Task<string> ReadAsync(Stream stream)
        {
            var header = new byte[5];
            await stream.ReadExactlyAsync(header);
            var payload = new byte[int.Parse(Encoding.ASCII.GetString(header, 1, 4)) - header.Length];
            await stream.ReadExactlyAsync(payload);
            return Encoding.ASCII.GetString(payload);
        }

        private static async Task WriteAsync(Stream stream, string payload)
        {
            await stream.WriteAsync(Encoding.ASCII.GetBytes("#" + (payload.Length + 5).ToString("D4") + payload));
        }

        private static string Field(string message, int offset, int width) => message.Substring(offset, width).Trim();

        private static string Text(string value, int width) => value.PadRight(width).Substring(0, width);

        private static string Amount(long cents) => cents.ToString("D9");

        private static string Money(long cents) => (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
    }
}
