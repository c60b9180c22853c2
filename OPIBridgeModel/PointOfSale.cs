/*
 * Describes one point of sale: a name and workstation number, plus the ids of the EFT client and
 * the site it belongs to. Annotations set required fields and length limits.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class PointOfSale
    {
        public int? Id { get; set; }
        [Required]
        [StringLength(255)]
        public string Name { get; set; }
        [Required]
        [StringLength(100)]
        [Display(Name = "Workstation Number")]
        public string WorkstationNumber { get; set; }
        [Display(Name = "EFT-Client")]
        public int EFTClientId { get; set; }
        [Display(Name = "Site")]
        [Required]
        public int SiteId { get; set; }
        public DateTime InsertionDateTime { get; set; }
    }
}
