/*
 * Copies the row elements of an XML document into the tables named after them, all inside one
 * transaction. MapFinal opens the shared connection, optionally empties each table the XML names,
 * inserts every row through Execute and commits. Any failure leaves the work uncommitted and still
 * closes the connection. Execute binds the text of each child element as a parameter named after
 * that element.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;
using System.Xml.Linq;

namespace INTEX.DataBase.CE
{
    /// <summary>
    /// Writes the rows of a query's XML into the phone database's tables.
    /// </summary>
    public class Mapper
    {
        private readonly SqlCeConnection connection;

        public Mapper(SqlCeConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Inserts each row element into the table of the same name, its child elements as
        /// columns. With updateflag the tables that the XML names are cleared first.
        /// </summary>
        public void MapFinal(XDocument xdoc, bool updateflag)
        {
            // The connection must be closed on entry, as MINTEXDB leaves it, since opening a
            // connection that is already open throws.
            connection.Open();
            try
            {
                using (DbTransaction txn = connection.BeginTransaction())
                {
                    var rows = xdoc.Root.Elements().ToList();
                    if (updateflag)
                    {
                        // Each table is emptied once, and only if the XML has at least one row for
                        // it; a table with no row elements keeps its old rows.
                        foreach (string table in rows.Select(r => r.Name.LocalName).Distinct())
                        {
                            Execute(txn, "DELETE FROM " + table, Enumerable.Empty<XElement>());
                        }
                    }
                    foreach (XElement row in rows)
                    {
                        var cols = row.Elements().ToList();
                        // For example, <VAART><VAAKOLL>K1</VAAKOLL><VAAART>A100</VAAART></VAART>
                        // gives INSERT INTO VAART (VAAKOLL,VAAART) VALUES (@VAAKOLL,@VAAART). A
                        // column with no element in a row is left out of that row's INSERT.
                        Execute(txn, "INSERT INTO " + row.Name.LocalName + " (" + string.Join(",", cols.Select(c => c.Name.LocalName))
                            + ") VALUES (" + string.Join(",", cols.Select(c => "@" + c.Name.LocalName)) + ")", cols);
                    }
                    txn.Commit();
                }
            }
            finally
            {
                connection.Close();
            }
        }

        private void Execute(DbTransaction txn, string sql, IEnumerable<XElement> values)
        {
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.Transaction = txn;
                cmd.CommandText = sql;
                foreach (XElement value in values)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@" + value.Name.LocalName;
                    // The value is always the element's text, so an empty element binds an empty
                    // string rather than null.
                    p.Value = value.Value;
                    cmd.Parameters.Add(p);
                }
                cmd.ExecuteNonQuery();
            }
        }
    }
}
