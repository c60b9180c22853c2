using System;

namespace LANTARIX.WebAPI.Data
{
    /// <summary>
    /// A stored procedure answered with an error result.
    /// </summary>
    public class DbSpException<T> : Exception
    {
        public DbSpException(StoredProcResult<T> result) : base(result.ResultText)
        {
        }
    }
}
