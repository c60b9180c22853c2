/*
 * Holds optional alternate-receipt text, each field capped by DataAnnotations; none is Required,
 * so null or empty always passes.
 */
using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    public class AltReceiptInfo
    {
        [StringLength(26)]
        public string CardholderName { get; set; }

        [StringLength(16)]
        public string APP { get; set; }

        [StringLength(32)]
        public string AID { get; set; }

        [StringLength(10)]
        public string TVR { get; set; }

        [StringLength(10)]
        public string TSI { get; set; }

        [StringLength(16)]
        public string TC { get; set; }

        /// <summary>
        /// RegularExpressionAttribute must match the whole string, so with the 4-character cap
        /// "0250" passes and "2.5" fails; Markup below follows the same rule.
        /// </summary>
        [RegularExpression(@"^[0-9]*")]
        [StringLength(4)]
        public string Commission { get; set; }

        [StringLength(4)]
        [RegularExpression(@"^[0-9]*")]
        public string Markup { get; set; }

        [StringLength(21)]
        public string MarkupText { get; set; }

        [StringLength(300)]
        public string Disclaimer { get; set; }

        [StringLength(80)]
        public string OtherInfo { get; set; }
    }
}
