using Dapper;
using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    /// <summary>
    /// Sites in the Site table. A duplicate name fails with an SQLiteException whose message holds
    /// "Name already exists" (a trigger in Schema.sql).
    /// </summary>
    public class SiteRepository : OPIRepositoryBase<SiteRepository, IDbFactory>, ISiteRepository
    {
        private const string SelectSite = "SELECT Id, Name, OPISiteId, InsertionDateTime FROM Site";

        private readonly IPointOfSaleRepository pointOfSaleRepository;

        public SiteRepository(IDbFactory dbFactory, ILogger<SiteRepository> log, IPointOfSaleRepository pointOfSaleRepository)
        {
            this.dbFactory = dbFactory;
            this.log = log;
            this.pointOfSaleRepository = pointOfSaleRepository;
        }

        public async Task<IEnumerable<Site>> GetSitesAsync()
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<Site>(SelectSite + " ORDER BY Id");
            }
        }

        /// <summary>
        /// Null when there is no site with that id.
        /// </summary>
        public async Task<Site> GetSiteAsync(int SiteId)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QuerySingleOrDefaultAsync<Site>(SelectSite + " WHERE Id = @SiteId", new { SiteId });
            }
        }

        /// <summary>
        /// Inserts a site without Id, updates the one with an Id, and returns it as stored (null
        /// when the Id names no site).
        /// </summary>
        public async Task<Site> AddUpdateSiteAsync(Site Site)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                long id;
                if (Site.Id == null)
                {
                    await db.ExecuteAsync("INSERT INTO Site (Name, OPISiteId, InsertionDateTime) VALUES (@Name, @OPISiteId, @InsertionDateTime)",
                        new { Site.Name, Site.OPISiteId, InsertionDateTime = DateTime.Now });
                    id = dbFactory.GetIdentity(db);
                }
                else
                {
                    await db.ExecuteAsync("UPDATE Site SET Name = @Name, OPISiteId = @OPISiteId WHERE Id = @Id", Site);
                    id = Site.Id.Value;
                }
                return await db.QuerySingleOrDefaultAsync<Site>(SelectSite + " WHERE Id = @id", new { id });
            }
        }

        /// <summary>
        /// Deletes the site and sets SiteId to 0 on its workstations.
        /// </summary>
        public async Task DeleteSiteAsync(int siteId)
        {
            await pointOfSaleRepository.ResetSiteIdOfPointOfSalesAsync(siteId);
            using (var db = dbFactory.CreateWriteDb())
            {
                await db.ExecuteAsync("DELETE FROM Site WHERE Id = @siteId", new { siteId });
            }
        }

        /// <summary>
        /// Sites whose Name or OPISiteId contains the key, ignoring case.
        /// </summary>
        public async Task<IEnumerable<Site>> SearchSitesAsync(string key)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<Site>(SelectSite + " WHERE Name LIKE '%' || @key || '%' OR OPISiteId LIKE '%' || @key || '%' ORDER BY Id", new { key });
            }
        }
    }
}
