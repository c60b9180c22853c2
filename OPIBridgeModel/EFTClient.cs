/*
 * Holds the stored settings of one EFT client: a name, a network address and port, optional cloud
 * credentials and pairing code, and lock fields tying it to a point of sale. The data annotations
 * carry the validation limits.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class EFTClient
    {
        public long? Id { get; set; }
        [Required]
        [StringLength(255)]
        public string Name { get; set; }
        [StringLength(255)]
        [Required]
        public string Address { get; set; }
        /// <summary>
        /// Range limits the value to 0-65500. DataAnnotations applies the pattern to the whole
        /// string form of the value, so it allows only one to five digits and a negative port fails
        /// it as well.
        /// </summary>
        [Required]
        [Range(0, 65500, ErrorMessage = "Invalid port. Port range: 0-65500")]
        [RegularExpression(@"\b\d{1,5}", ErrorMessage = "Invalid port. Only numbers 0-65500 allowed")]
        public int Port { get; set; }
        [Required]
        [Display(Name = "Cloud Mode")]
        public bool CloudMode { get; set; }
        [StringLength(32)]
        [Display(Name = "Cloud Username")]
        public string CloudUsername { get; set; }
        [StringLength(32)]
        [Display(Name = "Cloud Password")]
        [DataType(DataType.Password)]
        public string CloudPassword { get; set; }
        [Display(Name = "Cloud Pairing Code")]
        [StringLength(32)]
        public string CloudPairingCode { get; set; }
        [Display(Name = "Open")]
        public bool Locked { get; set; }
        public int? LockedPointOfSaleId { get; set; }
        [Display(Name = "Locked Time")]
        public DateTime LockedDateTime { get; set; }
        public DateTime InsertionDateTime { get; set; }
    }
}
