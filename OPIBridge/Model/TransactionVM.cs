/*
 * A flat, display-ready row for transaction lists. It keeps the underlying transaction and repeats
 * selected fields as labelled strings, together with the workstation and EFT client names and
 * address. The Transaction-to-TransactionVM mapping set up at startup fills the members whose
 * names match a transaction member, and members with no counterpart stay unset unless filled
 * elsewhere.
 */
using OPIBridge.Model;
using System;
using System.ComponentModel.DataAnnotations;

namespace OPIBridge.Model
{
    public class TransactionVM
    {
        public Transaction Transaction { get; set; }

        [Display(Name = "OPI Number")]
        public string SequenceNo { get; set; }

        [Display(Name = "Workstation")]
        public string PointOfSaleName { get; set; }

        [Display(Name = "EFT-Client")]
        public string EFTClientName { get; set; }

        [Display(Name = "EFT-Client Address")]
        public string EFTClientAddress { get; set; }
        
        [Display(Name = "Amount")]
        public string TxnAmount { get; set; }
        
        [Display(Name = "Other Amount")]
        public string OtherAmount { get; set; }

        [Display(Name = "State")]
        public string TxnState { get; set; }

        [Display(Name = "Type")]
        public string TransType { get; set; }

        [Display(Name = "Date")]
        public DateTime InsertionDateTime { get; set; }

        [Display(Name = "Response Code")]
        public string RespCode { get; set; }

        [Display(Name = "Response Text")]
        public string RespText { get; set; }
    }
}
