using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    public class SiteRepository : OPIRepositoryBase<SiteRepository, IDbFactory>, ISiteRepository
    {
        public Task<IEnumerable<Site>> GetSitesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<Site> GetSiteAsync(int SiteId)
        {
            throw new NotImplementedException();
        }

        public Task<Site> AddUpdateSiteAsync(Site Site)
        {
            throw new NotImplementedException();
        }

        public Task DeleteSiteAsync(int siteId)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Site>> SearchSitesAsync(string key)
        {
            throw new NotImplementedException();
        }
    }
}
