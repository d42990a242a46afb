// Stand-in for System.Data.SqlServerCe: SQL Server Compact runs on Windows only. The .sdf file
// is stored through System.Data.SQLite.
using System.Data.Common;
using System.IO;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        private readonly SQLiteConnection connection;

        public SqlCeConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            DataSource = ((string)builder["Data Source"]).Replace("|DataDirectory|",
                AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? "");
            connection = new SQLiteConnection("Data Source=" + DataSource + ";");
        }

        /// <summary>The database file's path.</summary>
        public string DataSource { get; private set; }

        public ConnectionState State { get { return connection.State; } }

        public void Open() { connection.Open(); }

        public void Close() { connection.Close(); }

        public DbCommand CreateCommand() { return connection.CreateCommand(); }

        public DbTransaction BeginTransaction() { return connection.BeginTransaction(); }

        public void Dispose() { connection.Dispose(); }
    }

    public class SqlCeEngine
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString) { this.connectionString = connectionString; }

        /// <summary>Creates the empty database file; an existing file is an error.</summary>
        public void CreateDatabase()
        {
            string file = new SqlCeConnection(connectionString).DataSource;
            if (File.Exists(file)) throw new IOException("The database file already exists: " + file);
            // The new file is a SQLite database rather than SQL Server Compact's format, so only
            // this stub can open it.
            SQLiteConnection.CreateFile(file);
        }
    }
}
