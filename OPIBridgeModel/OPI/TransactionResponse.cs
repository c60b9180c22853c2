using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    public class TransactionResponse : Transaction
    {
        /// <summary>
        /// Both Required and the 2-character limit apply; an empty string fails Required.
        /// </summary>
        [Required]
        [StringLength(2)]
        [RegularExpression(@"^[A-Z0-9]{2}")]
        public string RespCode { get; set; }

        [Required]
        [StringLength(32)]
        public string RespText { get; set; }

        [Required]
        [StringLength(12)]
        public string RRN { get; set; }

        /// <summary>
        /// Length 1 keeps this to a single character.
        /// </summary>
        [Required]
        [StringLength(1)]
        [RegularExpression(@"^(Y|N)")]
        public string OfflineFlag { get; set; }

        [StringLength(2)]
        [RegularExpression(@"^[0-9]{2}")]
        public string EntryMode { get; set; }

        /// <summary>
        /// No length limit is set on the balance.
        /// </summary>
        [RegularExpression(@"^[0-9]*")]
        public string Balance { get; set; }

        [StringLength(3)]
        public string BillingCurrency { get; set; }

        [StringLength(12)]
        [RegularExpression(@"^[0-9]*")]
        public string BillingAmount { get; set; }

        [StringLength(10)]
        public string DCCExchangeRate { get; set; }

        [StringLength(15)]
        public string MerchantId { get; set; }

        // Maps <TerminalId>
        [StringLength(8)]
        public string TerminalId { get; set; }

        /// <summary>
        /// Base64 Encoded Free Text Receipt Print Data
        /// </summary>
        public string PrintData { get; set; }

        /// <summary>
        /// Signature
        ///
        /// Maximum size of 100K can be reduced to fit desired print size
        /// (e.g. 51KB when printed as 320 X 100)
        /// </summary>
        public string ElectronicSignature { get; set; }

        public string MimeType { get; set; }

        [RegularExpression(@"^[0-9]*")]
        [StringLength(12)]
        public string CashbackAmount { get; set; }

        /// <summary>
        /// Nested object; its own attributes are not checked unless the validator is run on it
        /// separately.
        /// </summary>
        public AltReceiptInfo AltReceiptInfo { get; set; }

        // DataWire Project - P2PE
        [StringLength(200)]
        public string Track1Data { get; set; }

        [StringLength(200)]
        public string Track2Data { get; set; }

        [StringLength(200)]
        public string Track3Data { get; set; }

        // DataWire Big Data
        [StringLength(4)]
        [RegularExpression(@"^[0-9]*", ErrorMessage = "Format is YYMM")] // if supplied, expects "YYMM"
        public string StartDate { get; set; }

        // DataWire  Customer Selection (Data Stripping)
        [StringLength(2)]

        public string CustomerSelection { get; set; }

        /// <summary>
        /// Carries no attributes, so it is never validated.
        /// </summary>
        public string Value { get; set; }
    }
}
