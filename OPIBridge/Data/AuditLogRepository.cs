/*
 * Appends one AuditLog row per user action, holding the user details and the content serialized to
 * JSON with Newtonsoft.Json, and the local insertion time.
 */
using Dapper;
using LANTARIX.WebAPI.Data;
using LANTARIX.WebAPI;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    /// <summary>
    /// Writes user actions to the AuditLog table; the user and the content are stored as JSON.
    /// </summary>
    public class AuditLogRepository : OPIRepositoryBase<AuditLogRepository, IDbFactory>, IAuditLogRepository
    {
        public AuditLogRepository(IDbFactory dbFactory, ILogger<AuditLogRepository> log)
        {
            this.dbFactory = dbFactory;
            this.log = log;
        }

        public async Task LogUserActionAsync(IAuditLogUserDetails user, string action, object content)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                // Each call opens its own write connection and inserts one row; nothing is read
                // back. Content may be any object, and a null one is stored as the JSON text null.
                await db.ExecuteAsync("INSERT INTO AuditLog (User, Action, Content, InsertionDateTime) VALUES (@User, @action, @Content, @InsertionDateTime)",
                    new { User = JsonConvert.SerializeObject(user), action, Content = JsonConvert.SerializeObject(content), InsertionDateTime = DateTime.Now });
            }
        }
    }
}
