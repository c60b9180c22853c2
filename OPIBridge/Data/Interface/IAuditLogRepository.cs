/*
 * Records a user's action together with an arbitrary content object for the audit log.
 */
using OPIBridge.Model;
using LANTARIX.WebAPI;
using System.Threading.Tasks;

namespace OPIBridge.Data.Interface
{
    public interface IAuditLogRepository
    {
        Task LogUserActionAsync(IAuditLogUserDetails user, string action, object content);
    }
}
