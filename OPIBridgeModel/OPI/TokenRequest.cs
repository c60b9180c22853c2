using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
namespace OPIBridge.Model.OPI
{
    public class TokenRequest : Token
    {
        /// <summary>
        /// Same 20 to 25 character rule as TransDateTime on TransactionRequest.
        /// </summary>
        [RegularExpression(@"^[0-9:+\-T]*")]
        [MinLength(20)]
        [StringLength(25)]
        [Required]
        public string TransDateTime { get; set; }

        [Required]
        [StringLength(61)]
        public string SiteId { get; set; }

        /// <summary>
        /// Required and limited to one character.
        /// </summary>
        [RegularExpression(@"^[1-3]")]
        [Required]
        [StringLength(1)]
        public string IndustryCode { get; set; }

        [StringLength(40)]
        [Required]
        public string ProxyInfo { get; set; }

        [StringLength(40)]
        [Required]
        public string POSInfo { get; set; }

        /// <summary>
        /// "To retrieve tokens for multiple cards within the same transaction,
        /// simply insert additional CARD_INFO records, each with its own
        /// unique RECORD value to specify a different card"
        /// </summary>
        [Required]
        public CardInfo[] CardInfo { get; set; }
    }
}
