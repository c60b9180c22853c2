using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    /// <summary>
    /// Used by Chip EMV transactions
    /// </summary>
    public class LineItem
    {
        /// <summary>
        /// SKU# / Alpha-numeric code / ADD market advertising number
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(10)]
        public string SKU { get; set; }

        /// <summary>
        /// 2 decimals implied
        /// </summary>
        [Required()]
        [RegularExpression(@"^[0-9]*"), StringLength(5)]
        public string Quantity { get; set; }

        /// <summary>
        /// 2 decimals implied
        /// </summary>
        [Required()]
        [StringLength(12)]
        [RegularExpression(@"^[0-9]*")]
        public string SubTotal { get; set; }

        /// <summary>
        /// AllowEmptyStrings = false means an empty name fails, as does null.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(24)]
        public string ItemName { get; set; }

        /// <summary>
        /// Optional; null passes, and a value may hold up to 5 characters.
        /// </summary>
        [RegularExpression(@"^[0-9]*"), StringLength(5)]
        public string TaxCode { get; set; }

        [RegularExpression(@"^[0-9]*")]
        [StringLength(5)]
        public string Category { get; set; }

        /// <summary>
        /// Optional, with a 10-character limit.
        /// </summary>
        [StringLength(10)]
        public string AltNo { get; set; }
    }
}
