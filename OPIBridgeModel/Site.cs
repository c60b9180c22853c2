/*
 * Describes one site: a display name and its OPI site id, which is limited to 61 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class Site
    {
        public int? Id { get; set; }
        [Required]
        [StringLength(255)]
        public string Name { get; set; }
        [Required]
        [StringLength(61)]
        [Display(Name = "Site Id (MID in OPI)")]
        public string OPISiteId { get; set; }
        public DateTime InsertionDateTime { get; set; }
    }
}
