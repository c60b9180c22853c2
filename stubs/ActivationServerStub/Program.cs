// Stand-in for the vendor's activation server: a plain HTTP server on this machine that reads
// each posted transaction report and always refuses it (403 Forbidden), as a licence server's
// stand-in does.
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace ActivationServerStub
{
    public sealed class ActivationServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public ActivationServer(int port)
        {
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            _ = Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    var report = JsonDocument.Parse(await reader.ReadToEndAsync()).RootElement;
                    Console.WriteLine($"Report from {report.GetProperty("HostId")}: {report.GetProperty("Transactions").GetArrayLength()} transactions. Refused.");
                }
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5050;
            using (new ActivationServer(port))
            {
                Console.WriteLine($"Activation server stand-in listening on http://localhost:{port}/ (refuses every report). Press Ctrl+C to stop.");
                Task.Delay(-1).Wait();
            }
        }
    }
}
