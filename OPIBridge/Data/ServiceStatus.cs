/*
 * Inactive is 0, so an unset ServiceStatus field defaults to Inactive, while NotSet is -1.
 */
namespace OPIBridge.Data
{
    public enum ServiceStatus
    {
        NotSet = -1,
        Active = 1,
        Inactive = 0,
        Warning = 2,
        Unknown = 3
    }
}
