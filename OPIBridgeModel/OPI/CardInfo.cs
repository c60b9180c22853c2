using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    /// <summary>
    /// To retrieve tokens for multiple cards within the same transaction,
    /// simply insert additional CARD_INFO records, each with its own
    /// unique RECORD value to specify a different card.
    /// </summary>
    public class CardInfo
    {
        /// <summary>
        /// Required, up to 2 characters; each record in one request should carry a different value.
        /// </summary>
        [Required]
        [StringLength(2)]
        public string Record { get; set; }

        [StringLength(19)]
        public string PAN { get; set; }

        /// <summary>
        /// Only the 4-character limit is enforced, not the YYMM form.
        /// </summary>
        [StringLength(4)]
        [RegularExpression(@"^[0-9]*", ErrorMessage = "Format is YYMM")] // if supplied, expects "YYMM"
        public string ExpiryDate { get; set; }

        [StringLength(30)]
        [RegularExpression(@"^[A-Za-z0-9_ ]*")]
        public string TransToken { get; set; }

        [StringLength(2)]
        public string IssuerId { get; set; }
    }
}
