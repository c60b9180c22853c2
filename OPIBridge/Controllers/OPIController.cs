/*
 * Accepts an OPI transaction request as a raw POST body at the root route, parses and validates it
 * into a TransactionRequest, checks the service status, and hands it to the OPI repository for
 * processing. Every outcome except an inactive service is answered with HTTP 200 and a body
 * written by MsgParser, so failures travel as response codes inside the message: RC30 for an
 * unreadable or invalid body, the exception's own code for an OPIException, and RC96 for any other
 * processing error. Parsing happens before the status check, so a malformed request gets RC30 even
 * while the service is inactive.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using OPIBridge.Data;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using OPIBridge.Model.OPI;
using OPIBridge.OPI.Util;
using OPIBridge.Util;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LANTARIX.WebAPI.Logging;

namespace OPIBridge.Controllers
{
    [Route("")]
    public class OPIController : ControllerBase
    {
        private IAuditLogRepository auditLogRepository;
        private readonly ILogger<OPIController> log;
        private readonly IOPIRepository opiRepository;

        private MsgParser _parser;

        private IMapper _mapper;
        private IActivationRepository activationRepository;

        public OPIController(IAuditLogRepository auditLogRepository,
                             ILogger<OPIController> log,
                             IOPIRepository opiRepository,
                             IMapper mapper,
                             IActivationRepository activationRepository)
        {
            this.auditLogRepository = auditLogRepository;
            this.log = log;
            this.opiRepository = opiRepository;
            _mapper = mapper;
            this.activationRepository = activationRepository;
            // The parser is created per controller instance and works in both directions, from
            // request text to object and from response object to text.
            _parser = new MsgParser();
        }

        [ProducesResponseType(typeof(TransactionResponse), 200)]
        [ProducesResponseType(typeof(TransactionResponse), 404)]
        [HttpPost]
        public async Task<IActionResult> ProcessOPIRequestAsync()
        {
            TransactionRequest request;
            TransactionResponse response;

            try
            {
                log.InfoEx(ta => ta.Set("OPI request received."));

                string rawBodyString = await this.Request.GetRawBodyStringAsync();

                // Card number and expiry date are masked before the body is logged.
                log.DebugEx(ta => ta.Set(Regex.Replace(rawBodyString, "<(PAN|ExpiryDate)>[^<]*<", "<$1>****<")));

                log.InfoEx(ta => ta.Set("Deserializing..."));

                // A null result and any exception thrown while parsing or validating end in the
                // same catch block, so the caller gets one RC30 "Unable to unpack request" reply
                // with no request fields echoed.
                request = _parser.StringToTransactionRequest(rawBodyString);

                if (request == null)
                    throw new Exception("Invalid request body");

                // TryValidateModel applies the model's validation rules to the parsed object, and
                // a failing rule is treated the same as an unparsable body.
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

                return Ok(_parser.TransactionResponseToString(response));
            }

            // Only Inactive stops processing; NotSet, Active, Warning and Unknown all let the
            // request through. This is the only path that answers with a 400 and plain text
            // instead of a parsed response message.
            if (await activationRepository.GetServiceStatus() == ServiceStatus.Inactive)
            {
                log.InfoEx(ta => ta.Set("Service inactive. Aborting request."));

                return BadRequest("Service inactive. Please contact Soltevan support.");
            }

            try
            {
                log.InfoEx(ta => ta.Set("Processing request..."));

                // The request-aborted token is passed on so that processing can be cancelled when
                // the client disconnects.
                response = await opiRepository.ProcessRequestAsync(request, HttpContext.RequestAborted);
            }
            catch (OPIException ex)
            {
                log.ErrorEx(ta => ta.Set(ex.Message));

                // Both error paths map the original request onto a TransactionResponse and then
                // overwrite only the code and text, so every other echoed field comes from the
                // request.
                response = _mapper?.Map<TransactionResponse>(request);
                response.RespCode = ex.Code;
                response.RespText = ex.Text;
            }
            catch (Exception ex)
            {
                log.ErrorEx(ta => ta.Set(ex.Message + ex.InnerException));

                response = _mapper?.Map<TransactionResponse>(request);
                response.RespCode = ResponseCode.RC96SystemError.Code;
                response.RespText = ResponseCode.RC96SystemError.Text;
            }

            log.InfoEx(ta => ta.Set("Processing done."));

            return Ok(_parser.TransactionResponseToString(response));
        }
    }
}
