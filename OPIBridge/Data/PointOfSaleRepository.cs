using Dapper;
using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    /// <summary>
    /// Workstations in the PointOfSale table. SiteId and EFTClientId are 0 when the workstation has
    /// none. A WorkstationNumber used twice at one site fails with an SQLiteException whose
    /// message holds "PointOfSale.WorkstationNumber" on insert and "Name already exists" on update.
    /// </summary>
    public class PointOfSaleRepository : OPIRepositoryBase<PointOfSaleRepository, IDbFactory>, IPointOfSaleRepository
    {
        private const string SelectPointOfSale = "SELECT p.Id, p.Name, p.WorkstationNumber, p.EFTClientId, p.SiteId, p.InsertionDateTime FROM PointOfSale p";

        public PointOfSaleRepository(IDbFactory dbFactory, ILogger<PointOfSaleRepository> log)
        {
            this.dbFactory = dbFactory;
            this.log = log;
        }

        public async Task<IEnumerable<PointOfSale>> GetPointOfSalesAsync()
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<PointOfSale>(SelectPointOfSale + " ORDER BY p.Id");
            }
        }

        /// <summary>
        /// Workstations of the sites with that OPISiteId.
        /// </summary>
        public async Task<IEnumerable<PointOfSale>> GetPointOfSalesByOPISiteIdAsync(string opiSiteId)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<PointOfSale>(SelectPointOfSale + " JOIN Site s ON s.Id = p.SiteId WHERE s.OPISiteId = @opiSiteId ORDER BY p.Id", new { opiSiteId });
            }
        }

        /// <summary>
        /// Workstations with that WorkstationNumber at the sites with that OPISiteId (siteId is the
        /// OPI request's SiteId).
        /// </summary>
        public async Task<IEnumerable<PointOfSale>> GetPointOfSalesByOpiSiteIdAndWorkstationNumberAsync(string siteId, string workstationNumber)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<PointOfSale>(SelectPointOfSale + " JOIN Site s ON s.Id = p.SiteId WHERE s.OPISiteId = @siteId AND p.WorkstationNumber = @workstationNumber ORDER BY p.Id",
                    new { siteId, workstationNumber });
            }
        }

        /// <summary>
        /// The first of GetPointOfSalesByOpiSiteIdAndWorkstationNumberAsync, or null.
        /// </summary>
        public async Task<PointOfSale> GetPointOfSaleByOpiSiteIdAndWorkstationNumberAsync(string siteId, string workstationNumber)
        {
            return (await GetPointOfSalesByOpiSiteIdAndWorkstationNumberAsync(siteId, workstationNumber)).FirstOrDefault();
        }

        public async Task<IEnumerable<PointOfSale>> GetPointOfSalesByEFTClientAsync(int eftClientId)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<PointOfSale>(SelectPointOfSale + " WHERE p.EFTClientId = @eftClientId ORDER BY p.Id", new { eftClientId });
            }
        }

        /// <summary>
        /// Null when there is no workstation with that id.
        /// </summary>
        public async Task<PointOfSale> GetPointOfSaleAsync(int pointOfSaleId)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QuerySingleOrDefaultAsync<PointOfSale>(SelectPointOfSale + " WHERE p.Id = @pointOfSaleId", new { pointOfSaleId });
            }
        }

        /// <summary>
        /// The site's OPISiteId and the WorkstationNumber of each workstation bound to the
        /// EFT-Client (workstations without a site are left out).
        /// </summary>
        public async Task<IEnumerable<SiteWorkstationPair>> GetOpiSiteIdAndWorkStationNumberbyEFTClientIdAsync(int eftClientId)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<SiteWorkstationPair>("SELECT s.OPISiteId, p.WorkstationNumber FROM PointOfSale p JOIN Site s ON s.Id = p.SiteId WHERE p.EFTClientId = @eftClientId ORDER BY p.Id",
                    new { eftClientId });
            }
        }

        /// <summary>
        /// Inserts a workstation without Id, updates the one with an Id and returns it as stored
        /// (null when the Id names none).
        /// </summary>
        public async Task<PointOfSale> AddUpdatePointOfSaleAsync(PointOfSale pointOfSale)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                long id;
                if (pointOfSale.Id == null)
                {
                    await db.ExecuteAsync("INSERT INTO PointOfSale (Name, WorkstationNumber, EFTClientId, SiteId, InsertionDateTime) VALUES (@Name, @WorkstationNumber, @EFTClientId, @SiteId, @InsertionDateTime)",
                        new { pointOfSale.Name, pointOfSale.WorkstationNumber, pointOfSale.EFTClientId, pointOfSale.SiteId, InsertionDateTime = DateTime.Now });
                    id = dbFactory.GetIdentity(db);
                }
                else
                {
                    await db.ExecuteAsync("UPDATE PointOfSale SET Name = @Name, WorkstationNumber = @WorkstationNumber, EFTClientId = @EFTClientId, SiteId = @SiteId WHERE Id = @Id", pointOfSale);
                    id = pointOfSale.Id.Value;
                }
                return await db.QuerySingleOrDefaultAsync<PointOfSale>(SelectPointOfSale + " WHERE p.Id = @id", new { id });
            }
        }

        public async Task ResetSiteIdOfPointOfSalesAsync(int siteId)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                await db.ExecuteAsync("UPDATE PointOfSale SET SiteId = 0 WHERE SiteId = @siteId", new { siteId });
            }
        }

        public async Task ResetEFTClientOfPointOfSalesAsync(int eftClientId)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                await db.ExecuteAsync("UPDATE PointOfSale SET EFTClientId = 0 WHERE EFTClientId = @eftClientId", new { eftClientId });
            }
        }

        public async Task DeletePointOfSaleAsync(int pointOfSaleId)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                await db.ExecuteAsync("DELETE FROM PointOfSale WHERE Id = @pointOfSaleId", new { pointOfSaleId });
            }
        }

        /// <summary>
        /// Workstations whose Name or WorkstationNumber contains the key, ignoring case.
        /// </summary>
        public async Task<IEnumerable<PointOfSale>> SearchPointOfSalesAsync(string key)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<PointOfSale>(SelectPointOfSale + " WHERE p.Name LIKE '%' || @key || '%' OR p.WorkstationNumber LIKE '%' || @key || '%' ORDER BY p.Id", new { key });
            }
        }
    }
}
