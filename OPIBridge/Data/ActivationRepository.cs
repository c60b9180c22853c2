/*
 * Keeps one Activation row, Id 1, holding the service status and the date of the last successful
 * report. SendTransactions reads that date, loads the transactions between it and now through the
 * transaction repository, posts them with the HostId to the activation server and turns the HTTP
 * result into a status. Both setters upsert row 1, so either can create it; the status is written
 * after each report that was not cancelled, but the contact date only moves on an Active result.
 */
using Dapper;
using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using OPIBridge.Data.Interface;
using OPIBridge.Util;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace OPIBridge.Data
{
    /// <summary>
    /// Keeps the service status and the last contact date in the Activation row, and reports the
    /// transactions to the activation server, whose answer sets the status.
    /// </summary>
    public class ActivationRepository : OPIRepositoryBase<ActivationRepository, IDbFactory>, IActivationRepository
    {
        /// <summary>
        /// Static, so every instance and every report reuse one client and its connections.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        private readonly ITxnRepository txnRepository;
        private readonly AppSettings settings;

        public ActivationRepository(IDbFactory dbFactory, ILogger<ActivationRepository> log, ITxnRepository txnRepository, IOptions<AppSettings> settings)
        {
            this.dbFactory = dbFactory;
            this.log = log;
            this.txnRepository = txnRepository;
            this.settings = settings.Value;
        }

        public async Task<DateTime?> GetLastContactDate()
        {
            using (var db = dbFactory.CreateReadDb())
                return await db.QueryFirstOrDefaultAsync<DateTime?>("SELECT LastContactDate FROM Activation WHERE Id = 1");
        }

        public async Task SetLastContactDate(DateTime dateTime)
        {
            // A first write creates row 1 with status NotSet; later writes change only the date
            // and keep the status.
            using (var db = dbFactory.CreateWriteDb())
                await db.ExecuteAsync("INSERT INTO Activation (Id, ServiceStatus, LastContactDate) VALUES (1, @status, @dateTime) ON CONFLICT (Id) DO UPDATE SET LastContactDate = @dateTime", new { status = (int)ServiceStatus.NotSet, dateTime });
        }

        public async Task<ServiceStatus> GetServiceStatus()
        {
            // No row, or a null column, reads as NotSet.
            using (var db = dbFactory.CreateReadDb())
                return (ServiceStatus)(await db.QueryFirstOrDefaultAsync<int?>("SELECT ServiceStatus FROM Activation WHERE Id = 1") ?? (int)ServiceStatus.NotSet);
        }

        public async Task SetServiceStatus(ServiceStatus active)
        {
            using (var db = dbFactory.CreateWriteDb())
                await db.ExecuteAsync("INSERT INTO Activation (Id, ServiceStatus) VALUES (1, @status) ON CONFLICT (Id) DO UPDATE SET ServiceStatus = @status", new { status = (int)active });
        }

        public async Task SendTransactions(CancellationToken stoppingToken)
        {
            var now = DateTime.Now;
            // With no contact date yet the window starts at DateTime.MinValue; now is taken once
            // and later becomes the next contact date, so the next window starts where this one
            // ended.
            var transactions = await txnRepository.GetTransactionsByDate(await GetLastContactDate() ?? DateTime.MinValue, now);
            var report = JsonConvert.SerializeObject(new { settings.HostId, Transactions = transactions });
            // Warning stays when the server is not reached or answers with any status other than
            // success or 403 Forbidden.
            var status = ServiceStatus.Warning;
            try
            {
                using (var response = await httpClient.PostAsync($"http://{settings.EFTServerAddress}:{settings.EFTServerPort}/", new StringContent(report, Encoding.UTF8, "application/json"), stoppingToken))
                {
                    if (response.IsSuccessStatusCode)
                        status = ServiceStatus.Active;
                    else if (response.StatusCode == HttpStatusCode.Forbidden)
                        status = ServiceStatus.Inactive;
                }
            }
            catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
            {
                // The filter lets an exception raised while stopping pass up uncaught, so no
                // status is written then; any other failure is only logged and keeps Warning.
                log.LogWarning("Activation server not reached: {Message}", ex.Message);
            }
            log.LogInformation("Service status: {Status}", status);
            await SetServiceStatus(status);
            // Only Active moves the date on, so after Warning or Inactive the same transactions
            // are reported again next time.
            if (status == ServiceStatus.Active)
                await SetLastContactDate(now);
        }
    }
}
