/*
 * Reads, searches, saves and deletes EFT clients, and locks or unlocks them either one client at a
 * time or all at once. Locking takes an optional point of sale id, and lock, unlock and delete
 * each report the outcome as a bool.
 */
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OPIBridge.Data.Interface
{
    public interface IEFTClientRepository
    {
        Task<IEnumerable<EFTClient>> GetEFTClientsAsync();

        Task<EFTClient> GetEFTClientAsync(int eftClientId);

        Task<bool> LockEFTClientAsync(int eftClientId, int? pointOfSaleId);

        Task<bool> UnlockEFTClientAsync(int eftClientId);

        Task UnlockAllEFTClientsAsync();

        Task<EFTClient> AddUpdateEFTClientAsync(EFTClient eftClient);

        Task<bool> DeleteEFTClientAsync(int eftClientId);

        Task<IEnumerable<EFTClient>> SearchEFTClientsAsync(string key);
    }
}
