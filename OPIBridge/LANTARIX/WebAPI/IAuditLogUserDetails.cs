namespace LANTARIX.WebAPI
{
    /// <summary>
    /// The user whose action goes to the audit log.
    /// </summary>
    public interface IAuditLogUserDetails
    {
    }
}
