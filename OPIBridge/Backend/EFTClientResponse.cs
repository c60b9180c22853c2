namespace OPIBridge.Backend
{
    /// <summary>
    /// The EFT-Client's answer to a transaction or to a get last transaction, with the text of
    /// the receipts it sent. For a get last transaction, Success is the last transaction's.
    /// </summary>
    public class EFTClientResponse
    {
        public bool Success { get; set; }
        public string ResponseCode { get; set; }
        public string ResponseText { get; set; }
        public long CashAmount { get; set; }
        public long PurchaseAmount { get; set; }
        public string AuthCode { get; set; }
        public string TxnRef { get; set; }
        public string Caid { get; set; }
        public string Catid { get; set; }
        /// <summary>
        /// MMYY, as the EFT-Client sends it.
        /// </summary>
        public string Expiry { get; set; }
        public string CardType { get; set; }
        public string Pan { get; set; }
        public string Rrn { get; set; }
        public int CardName { get; set; }
        /// <summary>
        /// Position 0: offline ('1' approved offline); position 2: card entry.
        /// </summary>
        public string TxnFlags { get; set; }
        public string Receipt { get; set; }
    }
}
