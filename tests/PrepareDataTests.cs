/*
 * These tests seed a SQLite business database with two articles listed in VAART and per-article
 * rows for a third that is not listed. They then check the phone databases that CALDEZAData builds
 * under PhoneDB. The expected result is one master file with the shared tables, plus one file per
 * listed article that holds only that article's rows. Every test starts from a new Workspace
 * folder, so the constructor runs again each time and no file carries over between tests.
 */
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using INTEX.DataBase;
using INTEX.DataBase.CE;
using WPFExcelReport;
using Xunit;

namespace Tests
{
    public class PrepareDataTests : Workspace
    {
        private const string PhoneDB = @"C:\IntexReport\MINTEX\PhoneDB\MINTEXDB\";
        private const string Template = @"C:\IntexReport\MINTEX\PhoneDB\mIntexDB.sqlite";

        // Each per-article table with its column prefix, and the article statuses that get it.
        private static readonly Dictionary<string, string> Prefixes = new Dictionary<string, string>
        {
            { "VAFARBEN", "VAF" }, { "WASTAMM", "WA" }, { "WAFARBEN", "WAF" }, { "GSDAT", "GD" }, { "GSCOLOR", "GSC" },
            { "VKKOPF", "VKK" }, { "VKPOS", "VKP" }, { "WBDAT", "WB" }, { "ABPOS", "ABP" }
        };
        private static readonly Dictionary<string, string> Statuses = new Dictionary<string, string>
        {
            { "WASTAMM", "F" }, { "WAFARBEN", "F" }, { "GSDAT", "G" }, { "GSCOLOR", "G" }
        };

        private readonly CALDEZAData data;

        public PrepareDataTests()
        {
            // The business database: two articles in VAART (collection padded as Oracle pads it)
            // and rows of a third that is not there.
            Run("business.db", Schema(),
                "INSERT INTO VAKOLL VALUES ('00', 'K1 ', 'Summer')",
                "INSERT INTO VAART VALUES ('00', 'K1 ', 'A100', 'F', 'Shirt'), ('00', 'K1 ', 'G200', 'G', 'Yarn')",
                "INSERT INTO KDSTAMM VALUES ('00', '1001', 'Customer')",
                "INSERT INTO LIEFDAT VALUES ('00', '2001', 'Supplier')");
            // Nine tables times three articles gives 27 rows, and each row has one value per
            // article. Doubled rows after a second build would therefore show up as a two-element
            // result.
            foreach (var table in Prefixes)
            {
                foreach (string art in new[] { "A100", "G200", "X300" })
                {
                    Run("business.db", "INSERT INTO " + table.Key + " VALUES ('00', 'K1 ', '" + art + "', '" + table.Key + " " + art + "')");
                }
            }
            // The base Workspace constructor has already switched the working directory, so
            // business.db resolves inside the test's temporary folder.
            data = new CALDEZAData(new OracleConnection("Data Source=business.db;User ID=intex;Password=intex"), new IntexReptServBLClient());
        }

        [Fact]
        public void GetDataBuildsThePhoneDatabasesOnce()
        {
            data.GetData("SDF", false);
            // The second call must not append again; the exact single-row assertions below would
            // fail if it did.
            data.GetData("SDF", false);

            AssertPhoneDatabases(".sdf", Prefixes.Keys);
            // VAKOLL rows belong only in the master file, so G200's per-article file is expected
            // to have the table but no rows.
            Assert.Empty(Query(PhoneDB + "s00K1G200.sdf", "SELECT VAKKOLL FROM VAKOLL"));
        }

        [Fact]
        public void PrepareDataBuildsTheSQLiteFilesFromTheTemplate()
        {
            // Writing the schema to Template creates the template file, because SQLite creates a
            // missing file on open.
            Run(Template, Schema());

            data.PrepareData("SQLite", false);

            AssertPhoneDatabases(".sqlite", Prefixes.Keys);
        }

        [Fact]
        public void MergeTableRollsBackATableThatFails()
        {
            // Renaming VKPOS in the template leaves that table undefined. Only VKPOS is expected
            // to be missing, while the other eight tables still fill.
            Run(Template, Schema().Replace("CREATE TABLE VKPOS", "CREATE TABLE OTHER"));

            data.PrepareData("SQLite", false);

            AssertPhoneDatabases(".sqlite", Prefixes.Keys.Where(t => t != "VKPOS"));
            Assert.Empty(Query(PhoneDB + "s00K1A100.sqlite", "SELECT name FROM sqlite_master WHERE name = 'VKPOS'"));
        }

        private static void AssertPhoneDatabases(string extension, IEnumerable<string> tables)
        {
            string master = PhoneDB + "mintexdb" + extension;
            // The trailing space in 'K1 ' must survive, matching the padded key that was seeded.
            Assert.Equal(new[] { "K1 " }, Query(master, "SELECT VAKKOLL FROM VAKOLL"));
            Assert.Equal(new[] { "A100", "G200" }, Query(master, "SELECT VAAART FROM VAART ORDER BY VAAART"));
            Assert.Equal(new[] { "Customer" }, Query(master, "SELECT KDNAME FROM KDSTAMM"));
            Assert.Equal(new[] { "Supplier" }, Query(master, "SELECT LINAME FROM LIEFDAT"));
            foreach (var article in new[] { new[] { "A100", "F" }, new[] { "G200", "G" } })
            {
                foreach (string table in tables)
                {
                    string status;
                    // A table that is absent from Statuses is kept for every article. For example,
                    // WASTAMM needs status F, so A100 (status F) expects ['A100'] while G200
                    // (status G) expects none.
                    bool kept = !Statuses.TryGetValue(table, out status) || status == article[1];
                    Assert.Equal(kept ? new[] { article[0] } : new string[0],
                        Query(PhoneDB + "s00K1" + article[0] + extension, "SELECT " + Prefixes[table] + "ART FROM " + table));
                }
            }
            // File.Exists is used rather than Query, because opening a missing file with SQLite
            // would create it.
            Assert.False(File.Exists(PhoneDB + "s00K1X300" + extension));
        }

        private static string Schema()
        {
            // The schema script is read from the resources of the assembly that defines MINTEXDB.
            // A missing resource yields a null stream, and StreamReader throws on that.
            using (StreamReader reader = new StreamReader(typeof(MINTEXDB).Assembly.GetManifestResourceStream("MINTEXDB.sql")))
            {
                return reader.ReadToEnd();
            }
        }

        private static void Run(string file, params string[] sql)
        {
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + file + ";"))
            {
                db.Open();
                foreach (string statement in sql)
                {
                    new SQLiteCommand(statement, db).ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Query returns the first column of each row as a string, in reader order.
        /// </summary>
        private static string[] Query(string file, string sql)
        {
            var values = new List<string>();
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + file + ";"))
            {
                db.Open();
                using (SQLiteDataReader reader = new SQLiteCommand(sql, db).ExecuteReader())
                {
                    while (reader.Read()) values.Add(reader.GetString(0));
                }
            }
            return values.ToArray();
        }
    }
}
