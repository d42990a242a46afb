/*
 * Creates one database file holding the tables of an embedded schema script and supplies a Mapper
 * that writes rows into that file. The constructor only builds the Connection and a Mapper that
 * shares it. CreateDatabase makes the file, then opens the connection, runs the script and closes
 * the connection again. The connection is therefore closed when MapFinal runs next, which it must
 * be, since MapFinal opens it itself.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;

namespace INTEX.DataBase.CE
{
    /// <summary>
    /// A phone database: a SQL Server Compact file holding the tables of MINTEXDB.sql.
    /// </summary>
    public class MINTEXDB : IDisposable
    {
        private readonly string connectionString;

        public MINTEXDB(string connectionString)
        {
            this.connectionString = connectionString;
            Connection = new SqlCeConnection(connectionString);
            DBMapper = new Mapper(Connection);
        }

        public SqlCeConnection Connection { get; private set; }

        public Mapper DBMapper { get; private set; }

        /// <summary>Creates the database file and its tables.</summary>
        public void CreateDatabase()
        {
            new SqlCeEngine(connectionString).CreateDatabase();
            string schema;
            // The script must be embedded under exactly this resource name; a missing resource
            // gives a null stream, which StreamReader rejects with an exception.
            using (StreamReader reader = new StreamReader(typeof(MINTEXDB).Assembly.GetManifestResourceStream("MINTEXDB.sql")))
            {
                schema = reader.ReadToEnd();
            }
            Connection.Open();
            try
            {
                // One statement a command, as SQL Server Compact runs them.
                foreach (string statement in schema.Split(';').Where(s => s.Trim().Length > 0))
                {
                    using (var cmd = Connection.CreateCommand())
                    {
                        cmd.CommandText = statement;
                        // A failing statement stops the script, and the file keeps the tables made
                        // before it; the finally still closes the connection.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                Connection.Close();
            }
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
