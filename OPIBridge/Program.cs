/*
 * Starts the bridge as a Windows service, or as a console app when a debugger is attached or
 * --console is passed. It loads appsettings.json from the app folder and the bridge's own
 * settings.json from the common application data folder, writing defaults to the latter if it is
 * missing. It then sets up Serilog with a shared level switch and a daily log file, and builds a
 * web host around Startup, binding HTTPS listeners with the configured certificate when a URL uses
 * https. Before serving, it resets locked EFT clients and pending transactions through the data
 * recovery service, then blocks in Run until the host stops.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using OPIBridge.Data.Interface;
using OPIBridge.Util;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;

namespace OPIBridge
{
    public class Program
    {
        public static void Main(string[] args)
        {
            bool runAsService = true;
            // We need to determine if this is running as a windows service or not
            // if its being launched in vscode debugger or using --console in command-line then run as normal console app
            if (Debugger.IsAttached || args.Contains("--console"))
            {
                runAsService = false;
            }

            // Load configuration
            var baseDir = Directory.GetCurrentDirectory();
            // A service does not start in the install folder, so the running executable's folder
            // is used instead; console runs keep the current directory.
            if (runAsService)
            {
                // Currently running as a service in System32, find the application's direcory.
                string executablePath = Process.GetCurrentProcess().MainModule.FileName;
                baseDir = Path.GetDirectoryName(executablePath);
            }

            Console.WriteLine("Running OPIBridge");

            // Load the static config file
            IConfigurationRoot config = new ConfigurationBuilder()
                    .SetBasePath(baseDir)
                    .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                    .Build();

            // Load the bridge settings file
            var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Soltevan", "OPI-Bridge", "settings.json");
            // On first run, this writes a minimal settings file that listens on port 5042 on all
            // addresses in the Production environment, so the load below always has a file to
            // read.
            if (!File.Exists(settingsFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
                File.WriteAllText(settingsFile, "{\"urls\": \"http://[::]:5042\", \"environment\": \"Production\"}");
            }
            Settings settings = null;
            // A file that fails to parse or fails validation falls back to the Settings defaults
            // (http on port 5042, production) instead of stopping startup.
            try
            {
                settings = SettingsLoader.Load<Settings>(settingsFile, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Something went wrong loading the settings file: " + ex.Message + Environment.NewLine + "Loading default settings...");
                settings = new Settings();
            }

            // HTTPS needs both a certificate file name and a password; if either is missing, the
            // program waits for Enter and returns without starting. The test is a plain substring
            // match, so any URL text containing "https" triggers it.
            if (settings.Urls.Contains("https") && (string.IsNullOrEmpty(settings?.CertificateFileName) || string.IsNullOrEmpty(settings?.CertificatePassword)))
            {
                Console.WriteLine("Certificate files not found. Unable to use https." + Environment.NewLine + "Aborting...");
                Console.ReadLine();
                return;
            }

            Logging.LoggingLevelSwitch = new LoggingLevelSwitch(LogEventLevel.Warning);

            // Apply config to Logger
            LogEventLevel? minimumloglevel = config.GetSection("Serilog")?.GetValue<LogEventLevel?>("MinimumLevel");
            // The switch starts at Warning but is set at once from Serilog:MinimumLevel in
            // appsettings.json, or to Information when that key is absent. Because the logger is
            // bound to this switch, changing its MinimumLevel later changes logging without
            // rebuilding the logger.
            Logging.LoggingLevelSwitch.MinimumLevel = (minimumloglevel == null) ? LogEventLevel.Information : (LogEventLevel)minimumloglevel;
            // The Serilog section is applied first, and the file sink and level switch are added
            // on top. The file sink starts a new file each day, with the date in yyyyMMdd form
            // inserted before .log.
            Log.Logger = new LoggerConfiguration()
                // Wire up the dotnet logging to our loggingconfig to enable instrument definitions
                .ReadFrom.Configuration(config)
                // Log files go to the folder About shows, beside settings.json.
                .WriteTo.File(Path.Combine(Path.GetDirectoryName(settingsFile), "Logs", "OPIBridge-.log"), rollingInterval: RollingInterval.Day)
                .MinimumLevel.ControlledBy(Logging.LoggingLevelSwitch)
                .CreateLogger();

            try
            {
                // Create and run the app
                var hostBuilder = Host.CreateDefaultBuilder();

                // if the service is running as a service, configure it as such
                if (runAsService)
                {
                    // Lets the host report start and stop to the Windows service control manager;
                    // this is applied only when running as a service.
                    hostBuilder.UseWindowsService();
                }

                var app = hostBuilder
                    .UseContentRoot(baseDir)
                    .UseEnvironment(settings.Environment)
                    .ConfigureWebHostDefaults(webBuilder =>
                    {
                        webBuilder
                                .UseStartup<Startup>()
                                .UseUrls(settings.Urls)
                                .UseConfiguration(config)
                                .UseSerilog()
                                .UseKestrel(options =>
                                {
                                    try
                                    {
                                        if (settings.Urls.Contains("https"))
                                        {
                                            bool atLeastOneIpAddress = false;

                                            var urls = settings.Urls.Split(';');
                                            foreach (var url in urls)
                                            {
                                                if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                                                {
                                                    if (IPAddress.TryParse(uri.Host, out IPAddress ipAddress))
                                                    {
                                                        options.Listen(ipAddress, uri.Port, listenOptions =>
                                                        {
                                                            listenOptions.UseHttps(settings.CertificateFileName, settings.CertificatePassword);
                                                        });

                                                        atLeastOneIpAddress = true;
                                                    }
                                                }
                                            }

                                            // When no URL in the list has a literal IP host, HTTPS
                                            // is bound on loopback port 5042 with the same
                                            // certificate.
                                            if(!atLeastOneIpAddress)
                                            {
                                                options.Listen(IPAddress.Loopback, 5042, listenOptions =>
                                                {
                                                    listenOptions.UseHttps(settings.CertificateFileName, settings.CertificatePassword);
                                                });
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception while setting up listeners is printed and
                                        // the rest of this setup is skipped, but building the host
                                        // continues.
                                        Console.WriteLine("Something went wrong with https settings:" + Environment.NewLine + ex.Message);
                                        return;
                                    }
                                });
                    })
                    .Build();

                // Recovery runs before Run, so it finishes before any request is served. Each step
                // blocks until its task completes, and recovery is skipped if no IDataRecovery
                // service is registered.
                var dbRecovery = app.Services.GetService(typeof(IDataRecovery));
                if (dbRecovery != null)
                {
                    var dataRecovery = (dbRecovery as IDataRecovery);
                    Console.WriteLine("Reset locked EFT-Clients...");
                    dataRecovery.ResetLockedEFTClients().Wait();
                    Console.WriteLine("Done!");
                    Console.WriteLine("Fix pending transactions...");
                    dataRecovery.ResetPendingTransactions().Wait();
                    Console.WriteLine("Done!");
                }

                app.Run();
            }
            catch (Exception ex)
            {
                // A failure while building or running the host is printed, and the console waits
                // for Enter; the finally block flushes buffered log events either way.
                Console.WriteLine(ex.Message + "." + Environment.NewLine + "Aborting...");
                Console.ReadLine();
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }
    }
}
