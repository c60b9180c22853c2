/*
 * Starts the service's real Startup on an in-memory test server, configured to use a database file
 * unique to this instance. The constructor builds and starts the host, then hands out an
 * HttpClient wired to the test server; Get resolves services from the same container the pages
 * use. Dispose closes the client and the host, then deletes the database file.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using OPIBridge.Util;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace OPIBridge.Tests
{
    /// <summary>
    /// Runs the service through its real Startup on a test server, with a database file of its own.
    /// </summary>
    public sealed class TestHostFactory : IDisposable
    {
        public IHost Host { get; }
        public HttpClient Client { get; }
        public IServiceProvider Services => Host.Services;
        /// <summary>
        /// A GUID in the name keeps hosts that run at the same time from sharing a database.
        /// </summary>
        private readonly string databaseFilename = "test-" + Guid.NewGuid().ToString("N") + ".db";

        public TestHostFactory(int activationServerPort = 9, ILogger logger = null)
        {
            // Sets the static switch only when no earlier host has, so every host in the process
            // shares one switch.
            Logging.LoggingLevelSwitch ??= new LoggingLevelSwitch();
            // These in-memory values are added after the default configuration sources, so they
            // override the appsettings values with the same keys.
            var settings = new Dictionary<string, string>
            {
                ["AppSettings:DatabaseFilename"] = databaseFilename,
                ["AppSettings:EFTServerAddress"] = "localhost",
                ["AppSettings:EFTServerPort"] = activationServerPort.ToString(),
            };
            // No file watchers: many hosts run at once and each watcher takes an inotify instance.
            Host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
                .ConfigureHostConfiguration(config => config.AddInMemoryCollection(new Dictionary<string, string> { ["hostBuilder:reloadConfigOnChange"] = "false" }))
                .ConfigureWebHostDefaults(web => web
                    .UseTestServer()
                    .UseStartup<Startup>()
                    .UseSerilog(logger)
                    .ConfigureAppConfiguration(config => config.AddInMemoryCollection(settings)))
                .Build();
            Host.Start();
            // The test client can only be taken from a host that has been started.
            Client = Host.GetTestClient();
        }

        public T Get<T>() => Services.GetRequiredService<T>();

        public void Dispose()
        {
            Client.Dispose();
            Host.Dispose();
            // The file path is computed by AppSettings, the same way the service computes it, and
            // the file is deleted after the host is disposed.
            File.Delete(new AppSettings { DatabaseFilename = databaseFilename }.DatabaseFilePath);
        }
    }
}
