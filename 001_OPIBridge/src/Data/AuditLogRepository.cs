using LANTARIX.WebAPI.Data;
using LANTARIX.WebAPI;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    public class AuditLogRepository : OPIRepositoryBase<AuditLogRepository, IDbFactory>, IAuditLogRepository
    {
        public Task LogUserActionAsync(IAuditLogUserDetails user, string action, object content)
        {
            throw new NotImplementedException();
        }
    }
}
