namespace LANTARIX.WebAPI.Data
{
    /// <summary>
    /// The result row of a stored procedure.
    /// </summary>
    public class StoredProcResult<T>
    {
        public ResultCode ResultCode { get; set; }
        public string ResultText { get; set; }
    }
}
