// Stands in for the EFT-Client, the payment-terminal program the bridge talks to over TCP.
using System;
using System.Threading;

namespace EFTClientStub
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/EFTClientStub -- [port], port 2011 when left off.
        /// Runs until Ctrl+C.
        /// </summary>
        public static void Main(string[] args)
        {
            using var server = new EFTClientServer(args.Length > 0 ? int.Parse(args[0]) : 2011);
            server.Start();
            Console.WriteLine($"EFT-Client stub listening on 127.0.0.1:{server.Port}");
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
        }
    }
}
