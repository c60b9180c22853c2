using Dapper;
using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    /// <summary>
    /// Transactions in the Txn table. Amounts are kept as the OPI strings they came in (minor
    /// units; an empty amount is stored as NULL, like a missing one), State as the TxnState number
    /// and EFTTransType as a one-character string.
    /// </summary>
    public class TxnRepository : OPIRepositoryBase<TxnRepository, IDbFactory>, ITxnRepository
    {
        private const string Columns = "t.Id, t.State, t.PointOfSaleId, t.EFTClientId, t.InsertionDateTime, t.SequenceNo, t.TransType, t.EFTTransType, t.TransAmount, t.OtherAmount, " +
            "t.RespCode, t.RespText, t.RRN, t.AuthCode, t.PAN, t.ExpiryDate, t.IssuerId, t.EntryMode, t.OfflineFlag, t.MerchantId, t.TerminalId, t.IndustryCode, t.PrintData";

        private const string SelectTxn = "SELECT " + Columns + " FROM Txn t";

        private const string SetColumns = "State = @State, PointOfSaleId = @PointOfSaleId, EFTClientId = @EFTClientId, SequenceNo = @SequenceNo, TransType = @TransType, " +
            "EFTTransType = @EFTTransType, TransAmount = NULLIF(@TransAmount, ''), OtherAmount = NULLIF(@OtherAmount, ''), RespCode = @RespCode, RespText = @RespText, RRN = @RRN, AuthCode = @AuthCode, " +
            "PAN = @PAN, ExpiryDate = @ExpiryDate, IssuerId = @IssuerId, EntryMode = @EntryMode, OfflineFlag = @OfflineFlag, MerchantId = @MerchantId, TerminalId = @TerminalId, " +
            "IndustryCode = @IndustryCode, PrintData = @PrintData";

        public TxnRepository(IDbFactory dbFactory, ILogger<TxnRepository> log)
        {
            this.dbFactory = dbFactory;
            this.log = log;
        }

        /// <summary>
        /// The newest transaction of the workstation with that sequence number, or null.
        /// </summary>
        public async Task<Transaction> GetTransactionByPointOfSaleIdAndSequenceNoAsync(string sequenceNo, int pointOfSaleId)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryFirstOrDefaultAsync<Transaction>(SelectTxn + " WHERE t.PointOfSaleId = @pointOfSaleId AND t.SequenceNo = @sequenceNo ORDER BY t.Id DESC LIMIT 1",
                    new { sequenceNo, pointOfSaleId });
            }
        }

        /// <summary>
        /// At most pageSize transactions. Filters apply when eFTClientId and pointOfSaleId are
        /// above 0, sortByState is 0 or more, sortByType and sequenceNo are not empty. The sort
        /// flags order by SequenceNo, TransAmount and OtherAmount as numbers, ascending; without
        /// them the newest come first.
        /// </summary>
        public async Task<IEnumerable<Transaction>> GetTransactionsAsync(int pageSize = 10, int eFTClientId = 0, int pointOfSaleId = 0, int sortByState = -1, string sortByType = "", bool sortByOpiNo = false, bool sortByAmount = false, bool sortByOtherAmount = false, string sequenceNo = null)
        {
            var where = new List<string>();
            if (eFTClientId > 0)
                where.Add("t.EFTClientId = @eFTClientId");
            if (pointOfSaleId > 0)
                where.Add("t.PointOfSaleId = @pointOfSaleId");
            if (sortByState >= 0)
                where.Add("t.State = @sortByState");
            if (!string.IsNullOrEmpty(sortByType))
                where.Add("t.TransType = @sortByType");
            if (!string.IsNullOrEmpty(sequenceNo))
                where.Add("t.SequenceNo = @sequenceNo");

            var orderBy = new List<string>();
            if (sortByOpiNo)
                orderBy.Add("CAST(t.SequenceNo AS INTEGER)");
            if (sortByAmount)
                orderBy.Add("CAST(t.TransAmount AS REAL)");
            if (sortByOtherAmount)
                orderBy.Add("CAST(t.OtherAmount AS REAL)");
            orderBy.Add("t.Id DESC");

            var sql = SelectTxn +
                (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "") +
                " ORDER BY " + string.Join(", ", orderBy) +
                " LIMIT @pageSize";

            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<Transaction>(sql, new { pageSize, eFTClientId, pointOfSaleId, sortByState, sortByType, sequenceNo });
            }
        }

        /// <summary>
        /// The oldest count transactions in that state.
        /// </summary>
        public async Task<IEnumerable<Transaction>> GetTransactionsByStateAsync(TxnState state, int count = 10)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<Transaction>(SelectTxn + " WHERE t.State = @state ORDER BY t.Id LIMIT @count", new { state, count });
            }
        }

        /// <summary>
        /// With a sequenceNo: updates the newest transaction of transaction.PointOfSaleId with that
        /// sequence number (null when there is none). Otherwise inserts when Id is null (setting
        /// InsertionDateTime) and updates by Id when not. Returns the row as stored.
        /// </summary>
        public async Task<Transaction> AddUpdateTransactionAsync(Transaction transaction, string sequenceNo = null)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                long? id;
                if (!string.IsNullOrEmpty(sequenceNo))
                {
                    id = await db.ExecuteScalarAsync<long?>("SELECT Id FROM Txn WHERE PointOfSaleId = @PointOfSaleId AND SequenceNo = @sequenceNo ORDER BY Id DESC LIMIT 1",
                        new { transaction.PointOfSaleId, sequenceNo });
                    if (id == null)
                        return null;
                    await UpdateTransactionAsync(db, transaction, id.Value);
                }
                else if (transaction.Id == null)
                {
                    var param = new DynamicParameters(transaction);
                    param.Add("Now", DateTime.Now);
                    await db.ExecuteAsync("INSERT INTO Txn (State, PointOfSaleId, EFTClientId, InsertionDateTime, SequenceNo, TransType, EFTTransType, TransAmount, OtherAmount, " +
                        "RespCode, RespText, RRN, AuthCode, PAN, ExpiryDate, IssuerId, EntryMode, OfflineFlag, MerchantId, TerminalId, IndustryCode, PrintData) " +
                        "VALUES (@State, @PointOfSaleId, @EFTClientId, @Now, @SequenceNo, @TransType, @EFTTransType, NULLIF(@TransAmount, ''), NULLIF(@OtherAmount, ''), " +
                        "@RespCode, @RespText, @RRN, @AuthCode, @PAN, @ExpiryDate, @IssuerId, @EntryMode, @OfflineFlag, @MerchantId, @TerminalId, @IndustryCode, @PrintData)", param);
                    id = dbFactory.GetIdentity(db);
                }
                else
                {
                    id = transaction.Id;
                    await UpdateTransactionAsync(db, transaction, id.Value);
                }
                return await db.QuerySingleOrDefaultAsync<Transaction>(SelectTxn + " WHERE t.Id = @id", new { id });
            }
        }

        /// <summary>
        /// Transactions inserted from 'from' (included) to 'to' (excluded), with their
        /// EFT-Client's Address, Port and CloudUsername, their workstation's name and their site's
        /// id and name.
        /// </summary>
        public async Task<IEnumerable<TransactionData>> GetTransactionsByDate(DateTime from, DateTime to)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<TransactionData>("SELECT " + Columns + ", e.Address, e.Port, e.CloudUsername, p.Name AS POSName, s.Id AS SiteId, s.Name AS SiteName " +
                    "FROM Txn t LEFT JOIN EFTClient e ON e.Id = t.EFTClientId LEFT JOIN PointOfSale p ON p.Id = t.PointOfSaleId LEFT JOIN Site s ON s.Id = p.SiteId " +
                    "WHERE t.InsertionDateTime >= @from AND t.InsertionDateTime < @to ORDER BY t.Id", new { from, to });
            }
        }

        /// <summary>
        /// Writes every column but Id and InsertionDateTime to the row with that id.
        /// </summary>
        private static Task UpdateTransactionAsync(IDbConnection db, Transaction transaction, long id)
        {
            var param = new DynamicParameters(transaction);
            param.Add("TargetId", id);
            return db.ExecuteAsync("UPDATE Txn SET " + SetColumns + " WHERE Id = @TargetId", param);
        }
    }
}
