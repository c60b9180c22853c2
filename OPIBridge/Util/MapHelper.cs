/*
 * Builds the transaction view model shown on the Transactions page. Also holds the code-to-text
 * tables for transaction types and states, which that page turns into dropdown options.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AutoMapper;
using OPIBridge.Model;

namespace OPIBridge.Util
{
    public class MapHelper: IMapHelper
    {
        private readonly IMapper mapper;
        public MapHelper(IMapper mapper)
        {
            this.mapper = mapper;
        }

        public TransactionVM TransactionToViewModel(Transaction transaction)
        {
            // A null transaction maps to null, which TransactionsModel removes from its list.
            if (transaction == null)
            { 
                return null;
            }
            var txn = mapper.Map<Transaction, TransactionVM>(transaction);
            txn.Transaction = transaction;
            // Amounts are stored in minor units and divided by 100, then formatted with two
            // decimals in the current culture, e.g. 123456 becomes "1,234.56" under en-US.
            txn.TxnAmount = string.Format("{0:N2}", (System.Convert.ToDecimal(transaction.TransAmount) / 100));
            txn.OtherAmount = string.Format("{0:N2}", (System.Convert.ToDecimal(transaction.OtherAmount) / 100));
            txn.TransType = GetTransactionTypeDescription(transaction.TransType);
            // Puts a space before each run of capitals and trims the leading one, e.g. a state
            // name PendingEFTClient becomes "Pending EFTClient".
            txn.TxnState = Regex.Replace(transaction.State.ToString(), "[A-Z]{1,}", " $0").Trim();
            return txn;
        }

        public static Dictionary<string, string> OPITxnValues = new Dictionary<string, string> { { "00", "None" }, { "01", "Purchase" }, { "02", "Sale and Cash" }, { "03", "Refund" }, { "04", "Reversal" }, { "05", "Pre-Authorization" }, { "06", "Top-up Authorization" }, { "07", "Sales Completion" }, { "08", "Void" }, { "10", "End-of-Day/Settlement" }, { "12", "Sales Adjustment" }, { "16", "Authorization Release" }, { "20", "Transaction Inquiry" }, { "23", "Get Token" }, { "25", "Get Token Bulk" }, { "26", "Get Primary Account Number Bulk" }, { "27", "Balance Inquiry" }, { "37", "Manual Authorization/Voice Authorization" }, { "39", "Void of Refund" } };
        public static string GetTransactionTypeDescription(string type)
        {
            // Codes match exactly, so "3" and "03" differ; any code not in the table reads
            // "Unknown".
            if (OPITxnValues.TryGetValue(type, out string str))
            {
            return str;
            }
            else return "Unknown";
        }

        public static Dictionary<int, string> OPIStateValues = new Dictionary<int, string> { { 0, "Pending EFT-Client" }, { 1, "Pending OPI" }, { 2, "Complete" }, { 3, "Failed" } };
    }
}
