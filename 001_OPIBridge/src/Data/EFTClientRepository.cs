using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    public class EFTClientRepository : OPIRepositoryBase<EFTClientRepository, IDbFactory>, IEFTClientRepository
    {
        public Task<IEnumerable<EFTClient>> GetEFTClientsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<EFTClient> GetEFTClientAsync(int eftClientId)
        {
            throw new NotImplementedException();
        }

        public Task<bool> LockEFTClientAsync(int eftClientId, int? pointOfSaleId)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UnlockEFTClientAsync(int eftClientId)
        {
            throw new NotImplementedException();
        }

        public Task UnlockAllEFTClientsAsync()
        {
            throw new NotImplementedException();
        }

        public Task<EFTClient> AddUpdateEFTClientAsync(EFTClient eftClient)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DeleteEFTClientAsync(int eftClientId)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<EFTClient>> SearchEFTClientsAsync(string key)
        {
            throw new NotImplementedException();
        }
    }
}
