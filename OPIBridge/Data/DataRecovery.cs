/*
 * Repairs state after a stop: ResetLockedEFTClients clears every EFT-Client lock, and
 * ResetPendingTransactions settles each transaction left in PendingEFTClient or PendingOPI. For
 * each one it asks the transaction's EFT-Client, through the OPI repository, for its last
 * transaction and adopts that result when the sequence numbers match, storing the transaction as
 * Complete or Failed.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using OPIBridge.Model.OPI;
using System;
using System.Linq;
using System.Threading.Tasks;
using Transaction = OPIBridge.Model.Transaction;

namespace OPIBridge.Data
{
    /// <summary>
    /// Clears what a stop left behind: locked EFT-Clients and transactions still pending.
    /// </summary>
    public class DataRecovery : IDataRecovery
    {
        private readonly ILogger<DataRecovery> log;
        private readonly IEFTClientRepository eftClientRepository;
        private readonly ITxnRepository txnRepository;
        private readonly IOPIRepository opiRepository;
        private readonly IMapper mapper;

        public DataRecovery(ILogger<DataRecovery> log, IEFTClientRepository eftClientRepository, ITxnRepository txnRepository, IOPIRepository opiRepository, IMapper mapper)
        {
            this.log = log;
            this.eftClientRepository = eftClientRepository;
            this.txnRepository = txnRepository;
            this.opiRepository = opiRepository;
            this.mapper = mapper;
        }

        public Task ResetLockedEFTClients()
        {
            return eftClientRepository.UnlockAllEFTClientsAsync();
        }

        /// <summary>
        /// Each pending transaction takes the result of its EFT-Client's last transaction when that
        /// is the same one (its TxnRef is the SequenceNo); otherwise it failed.
        /// </summary>
        public async Task ResetPendingTransactions()
        {
            // int.MaxValue as the limit fetches every transaction in both pending states.
            var pending = (await txnRepository.GetTransactionsByStateAsync(TxnState.PendingEFTClient, int.MaxValue))
                .Concat(await txnRepository.GetTransactionsByStateAsync(TxnState.PendingOPI, int.MaxValue));
            foreach (Transaction transaction in pending)
            {
                // Failed is set first, so a missing EFT-Client, a different last transaction or a
                // failed read all store it as Failed.
                transaction.State = TxnState.Failed;
                try
                {
                    var eftClient = await eftClientRepository.GetEFTClientAsync(transaction.EFTClientId);
                    // GetLastTransaction builds a TransactionResponse, so the cast holds; the
                    // EFT-Client is contacted once per pending transaction, even when several
                    // share it.
                    var last = eftClient == null ? null : (TransactionResponse)await opiRepository.GetLastTransaction(eftClient);
                    if (last?.SequenceNo == transaction.SequenceNo)
                    {
                        // The EFT-Client's answer carries no OPI type or amounts: the stored ones stay.
                        last.TransType = transaction.TransType;
                        last.TransAmount = transaction.TransAmount;
                        last.OtherAmount = transaction.OtherAmount;
                        mapper.Map(last, transaction);
                        // Only the approved code completes it; any other matching answer keeps
                        // Failed, with the answer's fields stored.
                        if (last.RespCode == ResponseCode.RC00Approved.Code)
                            transaction.State = TxnState.Complete;
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the loop goes on with the next transaction.
                    log.LogError("Last transaction of EFT-Client {EFTClientId} not read: {Message}", transaction.EFTClientId, ex.Message);
                }
                // Saved on every path, so no transaction read here stays pending.
                await txnRepository.AddUpdateTransactionAsync(transaction);
            }
        }
    }
}
