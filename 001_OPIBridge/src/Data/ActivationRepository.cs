using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace OPIBridge.Data
{
    public class ActivationRepository : OPIRepositoryBase<ActivationRepository, IDbFactory>, IActivationRepository
    {
        public Task<DateTime?> GetLastContactDate()
        {
            throw new NotImplementedException();
        }

        public Task SetLastContactDate(DateTime dateTime)
        {
            throw new NotImplementedException();
        }

        public Task<ServiceStatus> GetServiceStatus()
        {
            throw new NotImplementedException();
        }

        public Task SetServiceStatus(ServiceStatus active)
        {
            throw new NotImplementedException();
        }

        public Task SendTransactions(CancellationToken stoppingToken)
        {
            throw new NotImplementedException();
        }
    }
}
