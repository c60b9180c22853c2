/*
 * Replays one posted request as a load test. It first collects the site and workstation pairs of
 * every EFT client's points of sale. For each distinct pair it starts a concurrent task that sends
 * count generated purchase requests through the OPI repository's stress-test path. Each generated
 * request copies the other amount, tax amount, currency, date, card number and expiry from the
 * posted request, and gets a fresh sequence number, a random amount, and the pair's site and
 * workstation. On success the collected responses are returned as a list. A parse failure, or an
 * error outside the per-request handling, returns a single parsed response message instead.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using OPIBridge.Model.OPI;
using OPIBridge.OPI.Util;
using OPIBridge.Util;
using LANTARIX.WebAPI.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OPIBridge.Controllers
{
    /// <summary>
    /// Requests arrive as POST stresstest/txn/{count}, and the int route constraint keeps a
    /// non-integer count from matching this action.
    /// </summary>
    [Route("stresstest/txn")]
    public class StressTestController : ControllerBase
    {
        private IAuditLogRepository auditLogRepository;
        private readonly ILogger<StressTestController> log;
        private readonly IEFTClientRepository eftClientRepository;
        private readonly IOPIRepository opiRepository;
        private readonly IPointOfSaleRepository pointOfSaleRepository;
        private readonly IMapper mapper;
        private readonly MsgParser parser;

        public StressTestController(IAuditLogRepository auditLogRepository,
                                    ILogger<StressTestController> log,
                                    IEFTClientRepository eftClientRepository,
                                    IOPIRepository opiRepository,
                                    IPointOfSaleRepository pointOfSaleRepository,
                                    IMapper mapper)
        {
            this.auditLogRepository = auditLogRepository;
            this.log = log;
            this.eftClientRepository = eftClientRepository;
            this.opiRepository = opiRepository;
            this.pointOfSaleRepository = pointOfSaleRepository;
            this.mapper = mapper;
            parser = new MsgParser();
        }

        [ProducesResponseType(typeof(List<TransactionResponse>), 200)]
        [ProducesResponseType(typeof(List<TransactionResponse>), 404)]
        [HttpPost("{count:int}")]
        public async Task<IActionResult> StressTestAsync(int count)
        {
            TransactionRequest request;
            TransactionResponse response;

            try
            {
                string rawBodyString = await this.Request.GetRawBodyStringAsync();

                request = parser.StringToTransactionRequest(rawBodyString);

                if (request == null)
                    throw new Exception("Invalid request body");

                if (!TryValidateModel(request))
                    throw new Exception("Invalid request format");
            }
            catch (Exception ex)
            {
                log.ErrorEx(ta => ta.Set(ex.Message + ex.InnerException));

                response = new TransactionResponse
                {
                    RespCode = ResponseCode.RC30FormatError.Code,
                    RespText = "Unable to unpack request"
                };

                return Ok(parser.TransactionResponseToString(response));
            }

            try
            {
                // Pairs are gathered client by client in the order the repository returns the
                // clients, so a pair can appear more than once here before Distinct is applied.
                List<SiteWorkstationPair> wsnos = new List<SiteWorkstationPair>();
                var eftClients = await eftClientRepository.GetEFTClientsAsync();

                foreach (var eft in eftClients)
                {
                    var pos = await pointOfSaleRepository.GetOpiSiteIdAndWorkStationNumberbyEFTClientIdAsync((int)eft.Id);
                    foreach (var p in pos)
                    {
                        wsnos.Add(new SiteWorkstationPair
                        {
                            OPISiteId = p.OPISiteId,
                            WorkstationNumber = p.WorkstationNumber
                        });
                    }
                }

                var tasks = new List<Task<List<TransactionResponse>>>();

                // Distinct relies on SiteWorkstationPair's equality, and each pair that remains
                // gets its own task. The total number of requests sent is count times the number
                // of pairs: for example, 3 pairs and a count of 10 give 30.
                foreach (var ws in wsnos.Distinct())
                {
                    // The foreach variable is a fresh copy on each iteration, so each lambda
                    // captures its own pair.
                    tasks.Add(Task.Run(() => RunTaskAsync(request, count, ws)));
                }

                // If any task faults with an exception other than OPIException, WhenAll rethrows
                // it. The general catch below then replaces the whole result with one RC96
                // message, and the responses from tasks that succeeded are dropped.
                await Task.WhenAll(tasks);
                var result = new List<TransactionResponse>();

                // Results are joined in the order the tasks were created, which is pair order
                // rather than completion order. Reading Result does not block here because WhenAll
                // has already finished.
                foreach (var r in tasks)
                    result.AddRange(r.Result);

                // The success path returns the list for MVC to serialize, while the error paths
                // return the parser's text.
                return Ok(result);
            }
            catch (OPIException ex)
            {
                log.ErrorEx(ta => ta.Set(ex.Message));

                response = mapper?.Map<TransactionResponse>(request);
                response.RespCode = ex.Code;
                response.RespText = ex.Text;
            }
            catch (Exception ex)
            {
                log.ErrorEx(ta => ta.Set(ex.Message + ex.InnerException));

                response = mapper?.Map<TransactionResponse>(request);
                response.RespCode = ResponseCode.RC96SystemError.Code;
                response.RespText = ResponseCode.RC96SystemError.Text;
            }

            return Ok(parser.TransactionResponseToString(response));
        }

        /// <summary>
        /// Sends count requests for a single pair one after another, awaiting each before building
        /// the next, and returns their responses in send order. An OPIException becomes a response
        /// mapped from the generated request, carrying the exception's code and text, so one
        /// failing request does not stop the loop. Any other exception ends the task.
        /// </summary>
        private async Task<List<TransactionResponse>> RunTaskAsync(TransactionRequest request, int count, SiteWorkstationPair ws)
        {
            var result = new List<TransactionResponse>();
            var rand = new Random();
            var transTypes = new List<TransType>()
            {
                TransType.AuthorizationRelease,
                TransType.BalanceInquiry,
                TransType.GetPANBulk,
                TransType.GetToken,
                TransType.GetTokenBulk,
                TransType.ManualAuthorization,
                TransType.PreAuthorization,
                TransType.Purchase,
                TransType.Refund,
                TransType.Reversal,
                TransType.SaleAndCash,
                TransType.SalesAdjustment,
                TransType.SalesCompletion,
                TransType.Settlement,
                TransType.TopupAuthorization,
                TransType.TransactionInquiry,
                TransType.Void,
                TransType.VoidOfRefund
            };

            // The uint counter and the int count are compared as long values, so a zero or
            // negative count sends nothing and returns an empty list.
            for (uint x = 0; x < count; x++)
            {
                var r = new TransactionRequest
                {
                    OtherAmount = request.OtherAmount,
                    TaxAmount = request.TaxAmount,
                    TransCurrency = request.TransCurrency,
                    TransDateTime = request.TransDateTime,
                    PAN = request.PAN,
                    ExpiryDate = request.ExpiryDate
                };

                // The sequence number is the current month, day, hour and minute, followed by the
                // counter padded to at least two digits: x = 7 gives the suffix "07" and x = 120
                // gives "120". Tasks for different pairs running in the same minute therefore
                // generate matching sequence numbers, which differ only in site and workstation.
                r.SequenceNo = DateTime.Now.ToString("MMddHHmm") + x.ToString("00");
                // NextDouble returns a value in [0, 1), so the amount lies between 0 and 100 after
                // rounding to two places. For example, 0.123456 becomes 12.35 and is sent in its
                // default string form.
                double rDouble = Math.Round(rand.NextDouble() * 100, 2);
                r.TransAmount = rDouble.ToString();
                r.SiteId = ws.OPISiteId.ToString();
                r.WSNo = ws.WorkstationNumber;
                r.TransType = TransType.Purchase.Value;

                try
                {
                    // Within one task requests never overlap; concurrency comes only from the
                    // separate tasks for different pairs.
                    result.Add(await opiRepository.RunStressTestAsync(r, HttpContext.RequestAborted));
                }
                catch (OPIException ex)
                {
                    log.ErrorEx(ta => ta.Set(ex.Message));

                    var exResponse = mapper?.Map<TransactionResponse>(r);
                    exResponse.RespCode = ex.Code;
                    exResponse.RespText = ex.Text;

                    result.Add(exResponse);
                }
            }

            return result;
        }
    }
}
