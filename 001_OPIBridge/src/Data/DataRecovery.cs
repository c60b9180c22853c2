using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    public class DataRecovery : IDataRecovery
    {
        public Task ResetLockedEFTClients()
        {
            throw new NotImplementedException();
        }

        public Task ResetPendingTransactions()
        {
            throw new NotImplementedException();
        }
    }
}
