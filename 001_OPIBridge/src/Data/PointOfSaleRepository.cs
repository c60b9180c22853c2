using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    public class PointOfSaleRepository : OPIRepositoryBase<PointOfSaleRepository, IDbFactory>, IPointOfSaleRepository
    {
        public Task<IEnumerable<PointOfSale>> GetPointOfSalesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<PointOfSale>> GetPointOfSalesByOPISiteIdAsync(string opiSiteId)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<PointOfSale>> GetPointOfSalesByOpiSiteIdAndWorkstationNumberAsync(string siteId, string workstationNumber)
        {
            throw new NotImplementedException();
        }

        public Task<PointOfSale> GetPointOfSaleByOpiSiteIdAndWorkstationNumberAsync(string siteId, string workstationNumber)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<PointOfSale>> GetPointOfSalesByEFTClientAsync(int eftClientId)
        {
            throw new NotImplementedException();
        }

        public Task<PointOfSale> GetPointOfSaleAsync(int pointOfSaleId)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<SiteWorkstationPair>> GetOpiSiteIdAndWorkStationNumberbyEFTClientIdAsync(int eftClientId)
        {
            throw new NotImplementedException();
        }

        public Task<PointOfSale> AddUpdatePointOfSaleAsync(PointOfSale pointOfSale)
        {
            throw new NotImplementedException();
        }

        public Task ResetSiteIdOfPointOfSalesAsync(int siteId)
        {
            throw new NotImplementedException();
        }

        public Task ResetEFTClientOfPointOfSalesAsync(int eftClientId)
        {
            throw new NotImplementedException();
        }

        public Task DeletePointOfSaleAsync(int pointOfSaleId)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<PointOfSale>> SearchPointOfSalesAsync(string key)
        {
            throw new NotImplementedException();
        }
    }
}
