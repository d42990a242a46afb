// Stand-in for System.Data.OracleClient: neither the Oracle server nor its client can be had here.
// The connection string's Data Source names a SQLite file, which plays the business database,
// and every call is handed on to System.Data.SQLite.
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.OracleClient
{
    public class OracleConnection : IDisposable
    {
        internal readonly SQLiteConnection Connection;

        public OracleConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Connection = new SQLiteConnection("Data Source=" + builder["Data Source"] + ";");
        }

        public ConnectionState State { get { return Connection.State; } }

        public void Open() { Connection.Open(); }

        public void Close() { Connection.Close(); }

        public void Dispose() { Connection.Dispose(); }
    }

    public class OracleCommand : IDisposable
    {
        private readonly SQLiteCommand command = new SQLiteCommand();

        public OracleCommand() { }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            command.CommandText = commandText;
            command.Connection = connection.Connection;
        }

        /// <summary>Parameters by name, written as in the SQL text (":NAME").</summary>
        public SQLiteParameterCollection Parameters { get { return command.Parameters; } }

        public DbDataReader ExecuteReader() { return command.ExecuteReader(); }

        public void Dispose() { command.Dispose(); }
    }
}
