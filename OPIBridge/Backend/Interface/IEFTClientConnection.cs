using OPIBridge.Model;
using System.Threading;
using System.Threading.Tasks;

namespace OPIBridge.Backend.Interface
{
    /// <summary>
    /// Talks to an EFT-Client over its TCP/IP socket protocol.
    /// </summary>
    public interface IEFTClientConnection
    {
        /// <summary>
        /// Runs a transaction on the EFT-Client (after the cloud logon when it is in cloud mode).
        /// </summary>
        Task<EFTClientResponse> SendTransactionAsync(EFTClient eftClient, EFTClientRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Asks the EFT-Client for the last transaction it ran.
        /// </summary>
        Task<EFTClientResponse> GetLastTransactionAsync(EFTClient eftClient, CancellationToken cancellationToken);
    }
}
