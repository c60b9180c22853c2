/*
 * Converts a model Transaction into its TransactionVM view model.
 */
using OPIBridge.Model;

namespace OPIBridge.Util
{
    public interface IMapHelper
    {
        TransactionVM TransactionToViewModel(Transaction transaction);
    }
}
