/*
 * Extends the point of sale with its EFT client and site view models and with display labels built
 * from them, each label empty when its object is null.
 */
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class PointOfSaleVM : PointOfSale
    {
        public EFTClientVM EFTClient { get; set; }
        public SiteVM Site { get; set; }

        [Display(Name = "EFT-Client")]
        public string EFTClientDisplayName { get => EFTClient == null ? "" : string.Format("{0} ({1}:{2})", EFTClient.Name, EFTClient.Address, EFTClient.Port); }

        [Display(Name = "Site")]
        public string SiteDisplayName { get => Site == null ? "" : Site.Name + " (" + Site.OPISiteId + ")"; }
    }
}
