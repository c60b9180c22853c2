/*
 * Site view model that adds no members to the site.
 */
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class SiteVM : Site
    {
    }
}
