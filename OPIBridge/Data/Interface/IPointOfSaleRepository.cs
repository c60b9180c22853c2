/*
 * Queries, saves, searches and deletes points of sale. They can be looked up by id, by OPI site,
 * by site plus workstation number (as a list or as a single result), or by EFT client. The site or
 * EFT client setting of all points of sale tied to one site or client can be reset in a single
 * call. The lookup by EFT client that returns only site and workstation pairs is the one the
 * stress test uses to pick its targets.
 */
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OPIBridge.Data.Interface
{
    public interface IPointOfSaleRepository
    {
        Task<IEnumerable<PointOfSale>> GetPointOfSalesAsync();

        Task<IEnumerable<PointOfSale>> GetPointOfSalesByOPISiteIdAsync(string opiSiteId);

        Task<IEnumerable<PointOfSale>> GetPointOfSalesByOpiSiteIdAndWorkstationNumberAsync(string siteId, string workstationNumber);

        Task<PointOfSale> GetPointOfSaleByOpiSiteIdAndWorkstationNumberAsync(string siteId, string workstationNumber);

        Task<IEnumerable<PointOfSale>> GetPointOfSalesByEFTClientAsync(int eftClientId);

        Task<PointOfSale> GetPointOfSaleAsync(int pointOfSaleId);

        Task<IEnumerable<SiteWorkstationPair>> GetOpiSiteIdAndWorkStationNumberbyEFTClientIdAsync(int eftClientId);

        Task<PointOfSale> AddUpdatePointOfSaleAsync(PointOfSale pointOfSale);

        Task ResetSiteIdOfPointOfSalesAsync(int siteId);

        Task ResetEFTClientOfPointOfSalesAsync(int eftClientId);

        Task DeletePointOfSaleAsync(int pointOfSaleId);

        Task<IEnumerable<PointOfSale>> SearchPointOfSalesAsync(string key);
    }
}
