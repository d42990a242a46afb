using System;
using System.Data.SqlServerCe;
using System.IO;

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
            using (StreamReader reader = new StreamReader(typeof(MINTEXDB).Assembly.GetManifestResourceStream("MINTEXDB.sql")))
            {
                schema = reader.ReadToEnd();
            }
            Connection.Open();
            try
            {
                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = schema;
                    cmd.ExecuteNonQuery();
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
