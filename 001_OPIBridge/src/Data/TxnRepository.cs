using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    public class TxnRepository : OPIRepositoryBase<TxnRepository, IDbFactory>, ITxnRepository
    {
        public Task<Transaction> GetTransactionByPointOfSaleIdAndSequenceNoAsync(string sequenceNo, int pointOfSaleId)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Transaction>> GetTransactionsAsync(int pageSize = 10, int eFTClientId = 0, int pointOfSaleId = 0, int sortByState = -1, string sortByType = "", bool sortByOpiNo = false, bool sortByAmount = false, bool sortByOtherAmount = false, string sequenceNo = null)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Transaction>> GetTransactionsByStateAsync(TxnState state, int count = 10)
        {
            throw new NotImplementedException();
        }

        public Task<Transaction> AddUpdateTransactionAsync(Transaction transaction, string sequenceNo = null)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<TransactionData>> GetTransactionsByDate(DateTime from, DateTime to)
        {
            throw new NotImplementedException();
        }
    }
}
