using Dapper;
using LANTARIX.WebAPI.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
namespace LANTARIX.WebAPI.Data
{
    /// <summary>
    /// Base class for data access classes
    /// </summary>
    /// <typeparam name="TSubclass">The derived type supplies TSubclass in order for the correct logger to be selected from DI</typeparam>
    /// <typeparam name="TDbFactory">Factory for the database connection type eg <see cref="SqlConnection"/></typeparam>
    public class OPIRepositoryBase<TSubclass, TDbFactory>
    {
        protected TDbFactory dbFactory { get; set; }
        protected Microsoft.Extensions.Logging.ILogger<TSubclass> log { get; set; }

        /// <summary>
        /// Executes a stored procedure returning a TResult as the response
        /// It checks the return code and throws and error as appropriate.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="db"></param>
        /// <param name="storedProc"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        /// <exception cref="DbSpException{T}"></exception>
        /// <exception cref="InvalidRequestException"></exception>
        /// <exception cref="ResourceNotFoundException"></exception>
        public async Task<StoredProcResult<T>> ExecProcAsync<T>(SqlConnection db, string storedProc, object param)
        {
            log.DebugEx(tr => tr.Set(5000, "Calling {StoredProcedure}", storedProc));
            // TickCount is in milliseconds and wraps, so the elapsed figure below is only for the
            // debug log, not for timing logic.
            var tc = Environment.TickCount;
            // Call the stored procedure
            IEnumerable<StoredProcResult<T>> resultSet = await db.QueryAsync<StoredProcResult<T>>(storedProc, param, commandType: CommandType.StoredProcedure);
            // Only the first row of the result set is used; any further rows are ignored. No row at
            // all counts as an Error result, so it is logged and thrown below like any other.
            var result = resultSet.FirstOrDefault() ?? new StoredProcResult<T> { ResultCode = ResultCode.Error, ResultText = storedProc + " returned no result" };
            log.DebugEx(tr => tr.Set(5001, "{StoredProcedure} response in {DbTurnaroundTime} msecs. ResultCode:{StoredProcedureResultCode} ResultText:{StoredProcedureResultText}", storedProc, (Environment.TickCount - tc), result.ResultCode, result.ResultText));

            // throw an exception for any error that has occurred
            if (result.ResultCode != LANTARIX.WebAPI.Data.ResultCode.OK)
            {
                // This is logged before the switch, so every failure code leaves an error entry
                // whichever exception type follows.
                log.ErrorEx(tr => tr.Set(5101, "Error result from stored procedure {StoredProcedure}. ResultCode:{ResultCode} ResultText:{ResultText}", storedProc, result.ResultCode, result.ResultText));
                // The result code can be either an error from the stored procedure itself, or a PDB specific error
                switch (result.ResultCode)
                {
                    // InvalidRequest and NotFound get their own exception types so callers can
                    // tell them apart; every other non-OK code becomes DbSpException carrying the
                    // whole result.
                    case ResultCode.InvalidRequest: throw new InvalidRequestException(result.ResultText);
                    case ResultCode.NotFound: throw new ResourceNotFoundException(result.ResultText);
                    default: throw new DbSpException<T>(result);
                }
            }
            // Reaching here means ResultCode was OK.
            return result;
        }
    }
}
