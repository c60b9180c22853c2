using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using OPIBridge.Data.Interface;
using OPIBridge.Util;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System;

namespace OPIBridge.Data
{
    /// <summary>
    /// Opens connections to the SQLite file named by AppSettings.DatabaseFilePath. The schema
    /// script (Data/Schema.sql, embedded) runs once when the factory is built; it only creates what
    /// is missing.
    /// </summary>
    public class SqLiteDbFactory : IDbFactory
    {
        private const string SchemaResource = "OPIBridge.Data.Schema.sql";

        private readonly string connectionString;
        private readonly ILogger<SqLiteDbFactory> log;

        public SqLiteDbFactory(IOptions<AppSettings> settings, ILogger<SqLiteDbFactory> log)
        {
            this.log = log;
            var path = settings.Value.DatabaseFilePath;
            // Default Timeout (seconds) and BusyTimeout (milliseconds) make a statement wait for a
            // locked database instead of failing, which the parallel stress test relies on.
            connectionString = new SQLiteConnectionStringBuilder
            {
                DataSource = path,
                DefaultTimeout = 30,
                ["BusyTimeout"] = 30000
            }.ConnectionString;

            log.LogInformation("Database file {DatabaseFilePath}", path);
            CreateSchema();
        }

        public IDbConnection CreateReadDb()
        {
            return Open();
        }

        public IDbConnection CreateWriteDb()
        {
            return Open();
        }

        /// <summary>
        /// Rows changed by the last INSERT, UPDATE or DELETE on this connection.
        /// </summary>
        public int GetRowCount(IDbConnection db)
        {
            return ((SQLiteConnection)db).Changes;
        }

        /// <summary>
        /// Row id of the last row inserted on this connection.
        /// </summary>
        public long GetIdentity(IDbConnection db)
        {
            return ((SQLiteConnection)db).LastInsertRowId;
        }

        private SQLiteConnection Open()
        {
            var db = new SQLiteConnection(connectionString);
            db.Open();
            return db;
        }

        private void CreateSchema()
        {
            string script;
            using (var stream = typeof(SqLiteDbFactory).Assembly.GetManifestResourceStream(SchemaResource))
            using (var reader = new StreamReader(stream))
            {
                script = reader.ReadToEnd();
            }

            using (var db = Open())
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = script;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
