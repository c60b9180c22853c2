namespace OPIBridge.Backend
{
    /// <summary>
    /// A transaction to run on an EFT-Client; amounts are in cents.
    /// </summary>
    public class EFTClientRequest
    {
        public char TxnType { get; set; }
        public long CashAmount { get; set; }
        public long PurchaseAmount { get; set; }
        public string TxnRef { get; set; }
    }
}
