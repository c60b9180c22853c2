/*
 * Lists, fetches, saves, deletes and searches sites; a single method both adds and updates,
 * returning the stored site.
 */
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OPIBridge.Data.Interface
{
    public interface ISiteRepository
    {
        Task<IEnumerable<Site>> GetSitesAsync();

        Task<Site> GetSiteAsync(int SiteId);

        Task<Site> AddUpdateSiteAsync(Site Site);

        Task DeleteSiteAsync(int siteId);

        Task<IEnumerable<Site>> SearchSitesAsync(string key);
    }
}
