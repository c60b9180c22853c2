/*
 * Token reply adding a two-character response code, its text and any returned card records to the
 * inherited sequence number and type.
 */
using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    public class TokenResponse : Token
    {
        [StringLength(2)]
        [Required]
        [RegularExpression(@"^[A-Z0-9]{2}")]
        public string RespCode { get; set; }

        [Required]
        [StringLength(32)]
        public string RespText { get; set; }

        public CardInfo[] CardInfo { get; set; }
    }
}
