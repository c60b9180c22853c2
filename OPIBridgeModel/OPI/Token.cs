using System.ComponentModel.DataAnnotations;
namespace OPIBridge.Model.OPI
{
    /// <summary>
    /// Fields shared by token requests and responses, mirroring the first two fields of
    /// Transaction.
    /// </summary>
    public class Token
    {
        /// <summary>
        /// Transaction Code - Update CheckCode for a new transaction
        /// </summary>
        [Required]
        [StringLength(12)]
        [RegularExpression(@"^[0-9]*")]
        public string SequenceNo { get; set; }

        [Required]
        [StringLength(2)]
        public string TransType { get; set; }
    }
}
