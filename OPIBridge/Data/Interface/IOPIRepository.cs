/*
 * Processes OPI requests, runs stress-test requests on a separate path, and fetches an EFT
 * client's last transaction. The alias selects the OPI Transaction type because both model
 * namespaces are imported.
 */
using OPIBridge.Model;
using OPIBridge.Model.OPI;
using System.Threading;
using System.Threading.Tasks;
using Transaction = OPIBridge.Model.OPI.Transaction;

namespace OPIBridge.Data.Interface
{
    public interface IOPIRepository
    {
        Task<TransactionResponse> ProcessRequestAsync(TransactionRequest request, CancellationToken cancellationToken);

        Task<Transaction> GetLastTransaction(EFTClient eftClient);

        Task<TransactionResponse> RunStressTestAsync(TransactionRequest request, CancellationToken cancellationToken);
    }
}
