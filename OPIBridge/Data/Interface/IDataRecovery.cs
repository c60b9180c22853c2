/*
 * Resets locked EFT clients and pending transactions as two separate asynchronous steps.
 */
using System.Threading.Tasks;

namespace OPIBridge.Data.Interface
{
    public interface IDataRecovery
    {
        Task ResetLockedEFTClients();
        Task ResetPendingTransactions();
    }
}
