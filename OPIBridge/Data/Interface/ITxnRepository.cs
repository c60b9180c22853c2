/*
 * Stores and queries transactions of the OPIBridge.Model type: by point of sale and sequence
 * number, by state up to a count, by date range, or as a filtered and sorted page. Callers that
 * omit arguments to the page query get ten rows.
 */
using OPIBridge.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OPIBridge.Data.Interface
{
    public interface ITxnRepository
    {
        Task<Transaction> GetTransactionByPointOfSaleIdAndSequenceNoAsync(string sequenceNo, int pointOfSaleId);

        Task<IEnumerable<Transaction>> GetTransactionsAsync(int pageSize = 10, int eFTClientId = 0, int pointOfSaleId = 0, int sortByState = -1, string sortByType = "", bool sortByOpiNo = false, bool sortByAmount = false, bool sortByOtherAmount = false, string sequenceNo = null);

        Task<IEnumerable<Transaction>> GetTransactionsByStateAsync(TxnState state, int count = 10);

        Task<Transaction> AddUpdateTransactionAsync(Transaction transaction, string sequenceNo = null);

        Task<IEnumerable<TransactionData>> GetTransactionsByDate(DateTime from, DateTime to);
    }
}
