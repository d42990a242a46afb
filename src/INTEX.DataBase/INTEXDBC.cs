/*
 * Reads tables of the business database into a DataTable and returns the same rows as XML, whose
 * row elements carry the table's name for Mapper. The four shared tables are read whole. Each
 * article table is read through QueryArticle, which builds its SELECT from a column prefix and
 * keeps only the rows whose key matches the given VAART row. Query opens and closes the connection
 * around each read, so the connection must be closed between calls.
 */
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Xml.Linq;

namespace INTEX.DataBase
{
    /// <summary>
    /// The queries on the business database. Each fills tb, named after its table, and returns
    /// the same rows as XML. The shared tables are read whole; the article's tables only for the
    /// VAART row given.
    /// </summary>
    public class INTEXDBC
    {
        private OracleConnection OracleDB;

        public INTEXDBC(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
        {
            OracleDB = _OracleDB;
        }

        public XDocument QueryVAKOLL(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("VAKOLL", "SELECT VAKMANDANT, VAKKOLL, VAKBEZ FROM VAKOLL", null, out tb);
        }

        public XDocument QueryVAART(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("VAART", "SELECT VAAMANDANT, VAAKOLL, VAAART, VAAARTST, VAABEZ FROM VAART", null, out tb);
        }

        public XDocument QueryKDSTAMM(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("KDSTAMM", "SELECT KDMANDANT, KDKUNDNR, KDNAME FROM KDSTAMM", null, out tb);
        }

        public XDocument QueryLIEFDAT(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("LIEFDAT", "SELECT LIMANDANT, LILIEFNR, LINAME FROM LIEFDAT", null, out tb);
        }

        public XDocument QueryVAFARBEN(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("VAFARBEN", "VAF", row, out tb);
        }

        public XDocument QueryWASTAMM(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("WASTAMM", "WA", row, out tb);
        }

        public XDocument QueryWAFARBEN(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("WAFARBEN", "WAF", row, out tb);
        }

        public XDocument QueryGSDAT(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("GSDAT", "GD", row, out tb);
        }

        public XDocument QueryGSCOLOR(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("GSCOLOR", "GSC", row, out tb);
        }

        public XDocument QueryVKKOPF(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("VKKOPF", "VKK", row, out tb);
        }

        public XDocument QueryVKPOS(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("VKPOS", "VKP", row, out tb);
        }

        public XDocument QueryWBDAT(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("WBDAT", "WB", row, out tb);
        }

        public XDocument QueryABPOS(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return QueryArticle("ABPOS", "ABP", row, out tb);
        }

        /// <summary>
        /// Reads the rows of the VAART row's article from an article's table, whose columns
        /// carry the prefix given.
        /// </summary>
        private XDocument QueryArticle(string table, string prefix, DataRow row, out DataTable tb)
        {
            // With ("WASTAMM", "WA") this gives SELECT WAMANDANT, WAKOLL, WAART, WABEZ FROM
            // WASTAMM WHERE WAMANDANT = :VAAMANDANT AND WAKOLL = :VAAKOLL AND WAART = :VAAART. The
            // row must not be null and must have the VAART key columns, such as a row of
            // QueryVAART's tb; otherwise the three parameters stay unbound or row[...] throws.
            return Query(table, "SELECT " + prefix + "MANDANT, " + prefix + "KOLL, " + prefix + "ART, " + prefix + "BEZ FROM " + table
                + " WHERE " + prefix + "MANDANT = :VAAMANDANT AND " + prefix + "KOLL = :VAAKOLL AND " + prefix + "ART = :VAAART", row, out tb);
        }

        /// <summary>
        /// Runs sql, with the article's key from the VAART row as parameters where a row is given.
        /// </summary>
        private XDocument Query(string table, string sql, DataRow row, out DataTable tb)
        {
            // The table's name becomes the name of every row element that WriteXml writes, and
            // Mapper inserts each element into the table of that name.
            tb = new DataTable(table);
            using (OracleCommand cmd = new OracleCommand(sql, OracleDB))
            {
                if (row != null)
                {
                    // The names keep the colon so that they match the placeholders in the SQL
                    // text; the values come from the VAART row's key columns.
                    cmd.Parameters.AddWithValue(":VAAMANDANT", row["VAAMANDANT"]);
                    cmd.Parameters.AddWithValue(":VAAKOLL", row["VAAKOLL"]);
                    cmd.Parameters.AddWithValue(":VAAART", row["VAAART"]);
                }
                // Open throws if the connection is already open; the finally closes it again even
                // when the read fails, so the next query can open it.
                OracleDB.Open();
                try
                {
                    tb.Load(cmd.ExecuteReader());
                }
                finally
                {
                    OracleDB.Close();
                }
            }
            StringWriter xml = new StringWriter();
            // Without a DataSet the rows are written under a DocumentElement root, one element per
            // row holding one child per column, which is the shape MapFinal reads from the root's
            // children.
            tb.WriteXml(xml);
            return XDocument.Parse(xml.ToString());
        }
    }
}
