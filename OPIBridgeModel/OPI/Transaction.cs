/*
 * Abstract base holding the fields shared by TransactionRequest and TransactionResponse, each
 * limited by DataAnnotations attributes that take effect only when validation runs over the
 * object. Being abstract, it is only ever built through those subclasses, which inherit these
 * constraints unchanged.
 */
using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    public abstract class Transaction
    {
        #region Series 20 Properties
        // Data for both Request and Response

        [RegularExpression(@"^[0-9]*")]
        [StringLength(12)]
        [Required]
        public string SequenceNo { get; set; }

        [Required]
        [StringLength(2)]
        public string TransType { get; set; }

        /// <summary>
        /// The pattern lets spaces pad the digits on either side, so "  1250" passes while "12.50"
        /// fails; an all-space value also passes.
        /// </summary>
        [StringLength(12)]
        [RegularExpression(@"^ *[0-9]* *")]
        public string TransAmount { get; set; }

        /// <summary>
        /// Null passes, but a supplied value must be two to six characters long.
        /// </summary>
        [StringLength(6, MinimumLength = 2)]
        public string AuthCode { get; set; }

        [StringLength(12)]
        [RegularExpression(@"^ *[0-9]* *")]
        public string OtherAmount { get; set; }

        [RegularExpression(@"^ *[0-9]* *")]
        [StringLength(12)]
        public string TipAmount { get; set; }

        [RegularExpression(@"^[A-Za-z0-9_ ]*")]
        [StringLength(30)]
        public string TransToken { get; set; }

        [StringLength(2)]
        public string IssuerId { get; set; }

        [StringLength(19)]
        public string PAN { get; set; }

        [StringLength(4)]
        [RegularExpression(@"^[0-9]*", ErrorMessage = "Format is YYMM")] // if supplied, expects "YYMM"
        public string ExpiryDate { get; set; }

        [RegularExpression(@"^[0-9]*")]
        [StringLength(1)]
        public string DCCIndicator { get; set; }

        [RegularExpression(@"^[0-9]*")]
        [StringLength(32)]
        public string QCUID { get; set; }
        #endregion
        #region This is for Datawire only - Transaction Request (not in API)
        /// <summary>
        /// Neither of these two carries attributes, so validation accepts any value.
        /// </summary>
        public string DataName { get; set; }
        public string SelectionName { get; set; }
        #endregion
    }
}
