/*
 * Runs a hosted background loop that waits a configured number of seconds and then asks the
 * activation repository to send transactions, repeating until the host signals stop. The wait
 * comes before each send, so nothing is sent at startup. With the default interval, the first send
 * happens a day after launch.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using OPIBridge.Backend.Interface;
using OPIBridge.Data;
using OPIBridge.Data.Interface;
using OPIBridge.Util;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OPIBridge
{
    public class ActivityWatcher : BackgroundService
    {
        IDbFactory dbFactory;
        private ILogger<ActivityWatcher> log;
        private IActivationRepository activationRepository;
        private int IntervalInSeconds;

        public ActivityWatcher(IDbFactory dbFactory, ILogger<ActivityWatcher> log, IActivationRepository activationRepository, Microsoft.Extensions.Options.IOptions<AppSettings> settings)
        {
            this.dbFactory = dbFactory;
            this.log = log;
            this.activationRepository = activationRepository;
            // Falls back to 86400 seconds (24 × 60 × 60) only when no options object is injected;
            // a bound but unset Interval also gives 86400 through the AppSettings default.
            this.IntervalInSeconds = settings != null ? settings.Value.Interval : 24 * 60 * 60;
        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                log.LogInformation("Watcher sleeping...");
                await Task.Delay(TimeSpan.FromSeconds(IntervalInSeconds), stoppingToken);
                log.LogInformation("Watcher awake");
                await activationRepository.SendTransactions(stoppingToken);
            }
        }
    }
}
