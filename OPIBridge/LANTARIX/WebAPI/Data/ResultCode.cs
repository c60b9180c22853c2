namespace LANTARIX.WebAPI.Data
{
    /// <summary>
    /// Result code returned by a stored procedure.
    /// </summary>
    public enum ResultCode
    {
        OK = 0,
        InvalidRequest = 1,
        NotFound = 2,
        Error = 3
    }
}
