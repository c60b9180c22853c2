using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model.OPI;
using OPIBridge.Model;
using System.Threading.Tasks;
using System.Threading;
using System;
using Transaction = OPIBridge.Model.OPI.Transaction;

namespace OPIBridge.Data
{
    public class OPIRepository : OPIRepositoryBase<OPIRepository, IDbFactory>, IOPIRepository
    {
        public Task<TransactionResponse> ProcessRequestAsync(TransactionRequest request, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<Transaction> GetLastTransaction(EFTClient eftClient)
        {
            throw new NotImplementedException();
        }

        public Task<TransactionResponse> RunStressTestAsync(TransactionRequest request, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
