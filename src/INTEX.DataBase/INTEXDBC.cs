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
            return Query("VAFARBEN", "SELECT VAFMANDANT, VAFKOLL, VAFART, VAFBEZ FROM VAFARBEN"
                + " WHERE VAFMANDANT = :VAAMANDANT AND VAFKOLL = :VAAKOLL AND VAFART = :VAAART", row, out tb);
        }

        public XDocument QueryWASTAMM(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("WASTAMM", "SELECT WAMANDANT, WAKOLL, WAART, WABEZ FROM WASTAMM"
                + " WHERE WAMANDANT = :VAAMANDANT AND WAKOLL = :VAAKOLL AND WAART = :VAAART", row, out tb);
        }

        public XDocument QueryWAFARBEN(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("WAFARBEN", "SELECT WAFMANDANT, WAFKOLL, WAFART, WAFBEZ FROM WAFARBEN"
                + " WHERE WAFMANDANT = :VAAMANDANT AND WAFKOLL = :VAAKOLL AND WAFART = :VAAART", row, out tb);
        }

        public XDocument QueryGSDAT(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("GSDAT", "SELECT GDMANDANT, GDKOLL, GDART, GDBEZ FROM GSDAT"
                + " WHERE GDMANDANT = :VAAMANDANT AND GDKOLL = :VAAKOLL AND GDART = :VAAART", row, out tb);
        }

        public XDocument QueryGSCOLOR(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("GSCOLOR", "SELECT GSCMANDANT, GSCKOLL, GSCART, GSCBEZ FROM GSCOLOR"
                + " WHERE GSCMANDANT = :VAAMANDANT AND GSCKOLL = :VAAKOLL AND GSCART = :VAAART", row, out tb);
        }

        public XDocument QueryVKKOPF(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("VKKOPF", "SELECT VKKMANDANT, VKKKOLL, VKKART, VKKBEZ FROM VKKOPF"
                + " WHERE VKKMANDANT = :VAAMANDANT AND VKKKOLL = :VAAKOLL AND VKKART = :VAAART", row, out tb);
        }

        public XDocument QueryVKPOS(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("VKPOS", "SELECT VKPMANDANT, VKPKOLL, VKPART, VKPBEZ FROM VKPOS"
                + " WHERE VKPMANDANT = :VAAMANDANT AND VKPKOLL = :VAAKOLL AND VKPART = :VAAART", row, out tb);
        }

        public XDocument QueryWBDAT(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("WBDAT", "SELECT WBMANDANT, WBKOLL, WBART, WBBEZ FROM WBDAT"
                + " WHERE WBMANDANT = :VAAMANDANT AND WBKOLL = :VAAKOLL AND WBART = :VAAART", row, out tb);
        }

        public XDocument QueryABPOS(string dbpath, DataRow row, out DataTable tb, string COMMITPARA, bool UseCacheData)
        {
            return Query("ABPOS", "SELECT ABPMANDANT, ABPKOLL, ABPART, ABPBEZ FROM ABPOS"
                + " WHERE ABPMANDANT = :VAAMANDANT AND ABPKOLL = :VAAKOLL AND ABPART = :VAAART", row, out tb);
        }

        /// <summary>
        /// Runs sql, with the article's key from the VAART row as parameters where a row is given.
        /// </summary>
        private XDocument Query(string table, string sql, DataRow row, out DataTable tb)
        {
            tb = new DataTable(table);
            using (OracleCommand cmd = new OracleCommand(sql, OracleDB))
            {
                if (row != null)
                {
                    cmd.Parameters.AddWithValue(":VAAMANDANT", row["VAAMANDANT"]);
                    cmd.Parameters.AddWithValue(":VAAKOLL", row["VAAKOLL"]);
                    cmd.Parameters.AddWithValue(":VAAART", row["VAAART"]);
                }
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
            tb.WriteXml(xml);
            return XDocument.Parse(xml.ToString());
        }
    }
}
