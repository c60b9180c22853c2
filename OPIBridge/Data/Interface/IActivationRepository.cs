/*
 * Reads and writes the service status checked before each OPI request and a nullable last contact
 * date, and sends transactions under a stopping token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OPIBridge.Data.Interface
{
    public interface IActivationRepository
    {
        Task<DateTime?> GetLastContactDate();
        Task SetLastContactDate(DateTime dateTime);

        Task<ServiceStatus> GetServiceStatus();
        Task SetServiceStatus(ServiceStatus active);
        Task SendTransactions(CancellationToken stoppingToken);
    }
}
