/*
 * Transaction adds to the inherited response fields a state, the point-of-sale and EFT-client ids,
 * and card details. TransactionData extends it further with the client's address and port and the
 * names of its point of sale and site, so one object carries both together.
 */
using OPIBridge.Model.OPI;
using System;

namespace OPIBridge.Model
{
    public class Transaction : TransactionResponse
    {
        public int? Id { get; set; }
        public TxnState State { get; set; }
        public int PointOfSaleId { get; set; }
        public int EFTClientId { get; set; }
        public DateTime InsertionDateTime { get; set; }

        public char EFTTransType { get; set; }
        public string BankDescription { get; set; }
        public int IndustryCode { get; set; }
    }

    public class TransactionData : Transaction
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public string CloudUsername { get; set; }
        public string POSName { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }
    }
}
