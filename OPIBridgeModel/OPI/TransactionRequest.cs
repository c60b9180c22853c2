/*
 * Request-side transaction record that extends the shared Transaction fields with date, site,
 * lodging, check, Amex DSR, line-item and customer-prompt data, each bounded by DataAnnotations
 * attributes. Required members here are TransDateTime, SiteId, IndustryCode, ProxyInfo and
 * POSInfo, plus SequenceNo and TransType inherited from the base. The System import supplies
 * ObsoleteAttribute, so any use of SAF raises a compiler warning. Validator.ValidateObject does
 * not descend into the nested LineItem objects, so they are checked only if validated separately.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    public class TransactionRequest : Transaction
    {
        /// <summary>
        /// ISO Currency Code
        /// </summary>
        [StringLength(3)]
        [RegularExpression(@"^*[0-9]*")]
        public string TransCurrency { get; set; }

        [StringLength(8)]
        [RegularExpression(@"^*[0-9]*")]
        public string TaxAmount { get; set; }

        /// <summary>
        /// Accepts 20 to 25 characters drawn only from digits, ':', '+', '-' and 'T'; a value
        /// containing 'Z', a space or '.' fails the pattern.
        /// </summary>
        [RegularExpression(@"^[0-9:+\-T]*")]
        [MinLength(20)]
        [StringLength(25)]
        [Required]
        public string TransDateTime { get; set; }

        [StringLength(12)]
        public string OriginalRRN { get; set; }

        [StringLength(1)]
        public string CardPresent { get; set; }

        /// <summary>
        /// One character, 0 or 1; null or empty passes, since neither attribute rejects a missing
        /// value.
        /// </summary>
        [RegularExpression(@"^[01]")]
        [StringLength(1)]
        public string PartialAuthFlag { get; set; }

        /// <summary>
        /// Deprecated - Do not use
        /// </summary>
        [Obsolete("Deprecated - Do not use")]
        [StringLength(1)]
        [RegularExpression(@"^[01]")]
        public string SAF { get; set; }

        [Required]
        [StringLength(61)]
        public string SiteId { get; set; }

        [StringLength(61)]
        public string WSNo { get; set; }

        [StringLength(26)]
        public string Operator { get; set; }

        /// <summary>
        /// Carries no length or pattern limit, unlike the neighbouring fields.
        /// </summary>
        public string GuestNo { get; set; }

        [StringLength(20)]
        public string ChargeInfo { get; set; }

        #region L3 Datawire
        /// <summary>
        /// Required and matched against the whole string, so it must be exactly one of 1, 2 or 3;
        /// LodgingCode below uses the same set but may be absent.
        /// </summary>
        [RegularExpression(@"^[1-3]")]
        [Required]
        [StringLength(1)]
        public string IndustryCode { get; set; }
        [RegularExpression(@"^[1-3]")]
        [StringLength(1)]
        public string LodgingCode { get; set; }
        /// <summary>
        /// Digits with at most one decimal point.
        /// </summary>
        [RegularExpression(@"^[0-9]*\.{0,1}[0-9]*$")]
        [StringLength(13)]
        public string RoomRate { get; set; }
        [StringLength(80)]
        public string GuestName { get; set; }
        /// <summary>
        /// The pattern checks only that every character is a digit, so "123" passes despite the
        /// stated YYYYMMDD format; only the cap of 8 bounds the length.
        /// </summary>
        [RegularExpression(@"^[0-9]*", ErrorMessage = "Format is YYYYMMDD")] // YYYYMMDD
        [StringLength(8)]
        public string CheckInDate { get; set; }
        [RegularExpression(@"^[0-9]*", ErrorMessage = "Format is YYYYMMDD")] // YYYYMMDD
        [StringLength(8)]
        public string CheckOutDate { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only strings, so ProxyInfo and POSInfo must
        /// both hold visible text.
        /// </summary>
        [Required]
        [StringLength(40)]
        public string ProxyInfo { get; set; }

        [Required]
        [StringLength(40)]
        public string POSInfo { get; set; }

        [StringLength(2)]
        public string OriginalType { get; set; }
        /// <summary>
        /// Same character set and 20 to 25 length as TransDateTime, but optional: null passes.
        /// </summary>
        [StringLength(25)]
        [MinLength(20)]
        [RegularExpression(@"^[0-9:+\-T]*")]
        public string OriginalTime { get; set; }
        #endregion
        #region check data - POS 15 specifics
        /// <summary>
        /// These check fields carry no attributes; only DateOfBirth below is limited, to 10
        /// characters.
        /// </summary>
        public string CheckType { get; set; }
        public string CheckName { get; set; }
        public string CheckNumber { get; set; }
        public string CheckAccount { get; set; }
        public string CheckRouting { get; set; }
        public string CheckIDType { get; set; }
        public string CheckIDDetails { get; set; }
        public string CheckRawData { get; set; }
        public string DriversLicenseState { get; set; }
        [StringLength(10)]
        public string DateOfBirth { get; set; }
        #endregion
        #region Amex DSR 
        /// <summary>
        /// Unlike TransAmount, these amounts allow no padding spaces: "1250" passes, " 1250" fails.
        /// </summary>
        [RegularExpression(@"^[0-9]*")]
        [StringLength(12)]
        public string TotalDue { get; set; }
        [RegularExpression(@"^[0-9]*")]
        [StringLength(12)]
        public string DsctAmount { get; set; }
        [StringLength(12)]
        [RegularExpression(@"^[0-9]*")]
        public string SvcAmount { get; set; }
        [RegularExpression(@"^[0-9]*")]
        [StringLength(12)]
        public string PrepaidAmount { get; set; }
        #endregion
        #region Incremental, Reversal
        /// <summary>
        /// Uses the space-padded digit pattern of the base TransAmount, so an amount formatted the
        /// same way validates here too.
        /// </summary>
        [StringLength(12)]
        [RegularExpression(@"^ *[0-9]* *")]
        public string OriginalTransAmount { get; set; }
        #endregion
        #region EMV Line Item Data
        /// <summary>
        /// EMV Line Items
        /// </summary>
        public LineItem[] LineItem { get; set; }
        #endregion
        #region Customer Interaction
        /// <summary>
        /// Prompt fields are unvalidated strings except MaxLength, which must be digits only if
        /// present.
        /// </summary>
        public string PromptText { get; set; }
        public string AcceptLabel { get; set; }
        public string DeclineLabel { get; set; }
        public string Title { get; set; }
        public string GuidanceText { get; set; }
        [RegularExpression(@"^[0-9]*")]
        public string MaxLength { get; set; }
        public string Regex { get; set; }
        public string Timeout { get; set; }
        public string ButtonLabel { get; set; }
        public string ButtonLabel1 { get; set; }
        public string ButtonLabel2 { get; set; }
        public string ButtonLabel3 { get; set; }
        public string ButtonLabel4 { get; set; }
        public string ButtonLabel5 { get; set; }
        public string ButtonLabel6 { get; set; }
        public string ButtonLabel7 { get; set; }
        public string ButtonLabel8 { get; set; }
        public string ButtonLabel9 { get; set; }
        public string ButtonLabel10 { get; set; }
        public string SubmitLabel { get; set; }
        public string SkipLabel { get; set; }
        public string QRCodeData { get; set; }
        #endregion
        /// <summary>
        /// DATAWIRE ATB for FreedomPay - Can only be 1
        /// </summary>
        [StringLength(1)]
        [RegularExpression(@"^[0-9]")]
        public string NewIncrementalAuth { get; set; }
    }
}
