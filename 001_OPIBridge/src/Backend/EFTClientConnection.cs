using OPIBridge.Backend.Interface;
using OPIBridge.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OPIBridge.Backend
{
    public class EFTClientConnection : IEFTClientConnection
    {
        public Task<EFTClientResponse> SendTransactionAsync(EFTClient eftClient, EFTClientRequest request, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<EFTClientResponse> GetLastTransactionAsync(EFTClient eftClient, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
