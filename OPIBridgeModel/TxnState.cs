using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model
{
    /// <summary>
    /// Defines the possible states of a transaction
    /// </summary>
    public enum TxnState
    {
        /// <summary>
        /// No explicit values, so members number from 0 in declaration order.
        /// </summary>
        PendingEFTClient,
        PendingOPI,
        Complete,
        Failed
    }
}
