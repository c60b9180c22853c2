/*
 * Creates separate read and write connections, and reads the row count and identity from a
 * connection the caller supplies.
 */
using System.Data;

namespace OPIBridge.Data.Interface
{
    public interface IDbFactory
    {
        IDbConnection CreateReadDb();

        IDbConnection CreateWriteDb();

        int GetRowCount(IDbConnection db);

        long GetIdentity(IDbConnection db);
    }
}
