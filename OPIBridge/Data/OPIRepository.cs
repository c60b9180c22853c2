/*
 * Turns an OPI transaction request into an EFT-Client transaction and back. ProcessRequestAsync
 * resolves the workstation from SiteId and WSNo and then its bound EFT-Client, and rejects
 * duplicates and unsupported types. It then locks the EFT-Client, stores the transaction as
 * PendingEFTClient, sends it, and stores the mapped outcome before unlocking. Fill converts the
 * EFT-Client's answer into OPI response fields, and GetLastTransaction reuses it for recovery.
 */
using AutoMapper;
using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Backend;
using OPIBridge.Backend.Interface;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using OPIBridge.Model.OPI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Transaction = OPIBridge.Model.OPI.Transaction;

namespace OPIBridge.Data
{
    /// <summary>
    /// Runs OPI requests on the EFT-Client bound to the requesting workstation and stores them.
    /// </summary>
    public class OPIRepository : OPIRepositoryBase<OPIRepository, IDbFactory>, IOPIRepository
    {
        /// <summary>
        /// The OPI transaction types that an EFT-Client runs, with its txn type codes.
        /// </summary>
        private static readonly Dictionary<string, char> EFTTxnTypes = new Dictionary<string, char>
        {
            { TransType.Purchase.Value, 'P' },
            { TransType.SaleAndCash.Value, 'P' },
            { TransType.Refund.Value, 'R' },
            { TransType.PreAuthorization.Value, 'A' },
            { TransType.SalesCompletion.Value, 'L' },
            { TransType.BalanceInquiry.Value, 'B' }
        };

        private readonly IPointOfSaleRepository pointOfSaleRepository;
        private readonly IEFTClientRepository eftClientRepository;
        private readonly ITxnRepository txnRepository;
        private readonly IEFTClientConnection eftClientConnection;
        private readonly IMapper mapper;

        public OPIRepository(IDbFactory dbFactory, ILogger<OPIRepository> log, IPointOfSaleRepository pointOfSaleRepository, IEFTClientRepository eftClientRepository, ITxnRepository txnRepository, IEFTClientConnection eftClientConnection, IMapper mapper)
        {
            this.dbFactory = dbFactory;
            this.log = log;
            this.pointOfSaleRepository = pointOfSaleRepository;
            this.eftClientRepository = eftClientRepository;
            this.txnRepository = txnRepository;
            this.eftClientConnection = eftClientConnection;
            this.mapper = mapper;
        }

        public async Task<TransactionResponse> ProcessRequestAsync(TransactionRequest request, CancellationToken cancellationToken)
        {
            // A missing workstation is RC17; when two match, the one with the lowest Id is used.
            var pointOfSale = await pointOfSaleRepository.GetPointOfSaleByOpiSiteIdAndWorkstationNumberAsync(request.SiteId, request.WSNo)
                ?? throw new OPIException(ResponseCode.RC17DeviceNotRegistered);
            // An EFTClientId that names no EFT-Client gives RC92.
            var eftClient = await eftClientRepository.GetEFTClientAsync(pointOfSale.EFTClientId)
                ?? throw new OPIException(ResponseCode.RC92UnableToRouteTransaction);
            // All checks run before the lock is taken, so a rejected request leaves nothing to
            // unlock and stores nothing.
            if (await txnRepository.GetTransactionByPointOfSaleIdAndSequenceNoAsync(request.SequenceNo, (int)pointOfSale.Id) != null)
                throw new OPIException(ResponseCode.RC94DuplicateTransaction);
            // Types outside EFTTxnTypes are RC40; Purchase and SaleAndCash both send 'P', and only
            // SaleAndCash carries OtherAmount as cash.
            if (!EFTTxnTypes.TryGetValue(request.TransType, out char txnType))
                throw new OPIException(ResponseCode.RC40FunctionNotSupported);
            var eftRequest = new EFTClientRequest
            {
                TxnType = txnType,
                PurchaseAmount = ToCents(request.TransAmount),
                CashAmount = request.TransType == TransType.SaleAndCash.Value ? ToCents(request.OtherAmount) : 0,
                TxnRef = request.SequenceNo
            };
            // The lock fails when any workstation holds it, the same one included, giving RC09.
            if (!await eftClientRepository.LockEFTClientAsync((int)eftClient.Id, pointOfSale.Id))
                throw new OPIException(ResponseCode.RC09RequestInProgress);

            try
            {
                var response = mapper.Map<TransactionResponse>(request);
                var transaction = mapper.Map<Model.Transaction>(response);
                transaction.State = TxnState.PendingEFTClient;
                transaction.PointOfSaleId = (int)pointOfSale.Id;
                transaction.EFTClientId = (int)eftClient.Id;
                transaction.EFTTransType = txnType;
                // An absent or non-numeric IndustryCode is stored as 0, since TryParse sets it to
                // 0 on failure.
                int.TryParse(request.IndustryCode, out int industryCode);
                transaction.IndustryCode = industryCode;
                // Stored before the send, so a stop during the call leaves a PendingEFTClient row
                // for DataRecovery to settle.
                transaction = await txnRepository.AddUpdateTransactionAsync(transaction);

                EFTClientResponse answer;
                try
                {
                    answer = await eftClientConnection.SendTransactionAsync(eftClient, eftRequest, cancellationToken);
                }
                catch (Exception)
                {
                    // Any failure of the send, cancellation included, marks the transaction Failed
                    // and is rethrown unchanged to the caller.
                    transaction.State = TxnState.Failed;
                    await txnRepository.AddUpdateTransactionAsync(transaction);
                    throw;
                }
                Fill(response, answer);
                mapper.Map(response, transaction);
                // A declined answer is not an exception: it is stored Failed and still returned
                // with its response code.
                transaction.State = answer.Success ? TxnState.Complete : TxnState.Failed;
                await txnRepository.AddUpdateTransactionAsync(transaction);
                return response;
            }
            finally
            {
                // Runs on every exit after locking, including a failure while storing.
                await eftClientRepository.UnlockEFTClientAsync((int)eftClient.Id);
            }
        }

        public async Task<Transaction> GetLastTransaction(EFTClient eftClient)
        {
            var answer = await eftClientConnection.GetLastTransactionAsync(eftClient, CancellationToken.None);
            // The answer's TxnRef is the SequenceNo that ProcessRequestAsync sent, which is what
            // DataRecovery compares; this call cannot be cancelled.
            var response = new TransactionResponse { SequenceNo = answer.TxnRef };
            Fill(response, answer);
            return response;
        }

        /// <summary>
        /// Goes through the same checks, lock and storage as a real request.
        /// </summary>
        public Task<TransactionResponse> RunStressTestAsync(TransactionRequest request, CancellationToken cancellationToken)
        {
            return ProcessRequestAsync(request, cancellationToken);
        }

        /// <summary>
        /// Sets the response fields from the EFT-Client's answer.
        /// </summary>
        private static void Fill(TransactionResponse response, EFTClientResponse answer)
        {
            (response.RespCode, response.RespText) = ResponseCode.Get(answer.Success, answer.ResponseCode, answer.ResponseText);
            // EFTClientConnection cuts TxnFlags to eight characters, so positions 0 and 2 exist
            // for its answers.
            response.EntryMode = EntryMode.Get(answer.TxnFlags[2]);
            response.IssuerId = IssuerId.Get(answer.CardName, answer.CardType);
            // Only '1' counts as offline; any other character gives No.
            response.OfflineFlag = answer.TxnFlags[0] == '1' ? OfflineFlag.Yes.Value : OfflineFlag.No.Value;
            response.AuthCode = answer.AuthCode;
            response.RRN = answer.Rrn;
            response.PAN = answer.Pan;
            // The EFT-Client sends MMYY; OPI wants YYMM.
            response.ExpiryDate = answer.Expiry.Length == 4 ? answer.Expiry.Substring(2) + answer.Expiry.Substring(0, 2) : answer.Expiry;
            response.MerchantId = answer.Caid;
            response.TerminalId = answer.Catid;
            // A null receipt gives an empty PrintData; the receipt text is UTF-8 encoded, then
            // Base64.
            response.PrintData = Convert.ToBase64String(Encoding.UTF8.GetBytes(answer.Receipt ?? string.Empty));
        }

        /// <summary>
        /// An OPI amount in minor units as whole cents; none is 0.
        /// </summary>
        private static long ToCents(string amount)
        {
            // decimal.Parse with the invariant culture, then a cast that drops any fraction:
            // "1999" gives 1999 and "19.99" gives 19.
            return string.IsNullOrWhiteSpace(amount) ? 0 : (long)decimal.Parse(amount, CultureInfo.InvariantCulture);
        }
    }
}
