/*
 * Four alert severities with implicit values 0 to 3, so the default value is Success.
 */
namespace OPIBridge.Model
{
    public enum AlertMessageType
    {
        Success,
        Info,
        Warning,
        Danger
    }
}
