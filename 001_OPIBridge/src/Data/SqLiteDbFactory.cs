using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using System.Data;
using System;

namespace OPIBridge.Data
{
    public class SqLiteDbFactory : IDbFactory
    {
        public IDbConnection CreateReadDb()
        {
            throw new NotImplementedException();
        }

        public IDbConnection CreateWriteDb()
        {
            throw new NotImplementedException();
        }

        public int GetRowCount(IDbConnection db)
        {
            throw new NotImplementedException();
        }

        public long GetIdentity(IDbConnection db)
        {
            throw new NotImplementedException();
        }
    }
}
