/*
 * Copies article data from INTEX queries into local mobile database files and uploads the packed
 * results through a Live client. PrepareData first runs four master queries into one master
 * database. It then loops over the article rows and gives each article its own file, filled with
 * color, type-specific, sales and order tables. One overload maps XML results into .sdf databases;
 * the other copies a SQLite template and inserts rows through MergeTable. ZipFolder packs PhoneDB
 * into ZZContent with an ".ITX" suffix, the upload methods queue such files in jobQ, and
 * ExecuteJob uploads them through LiveClient, which must be assigned before any upload runs.
 */
using INTEX.DataBase.CE;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Data;
using System.Data.OracleClient;
using System.Windows;
using System.Collections;

using System.IO;
using System.IO.Compression;

using Intex;

using System.Windows.Controls;
using System.Windows.Forms;


using ReflectionStudio.Core.Events;

using INTEX.DataBase;

using Microsoft.Live;
using Intex.Tools;

using System.Data.SqlTypes;
using System.Data.SQLite;

namespace WPFExcelReport
{
    /// <summary>
    /// Shares three pieces of state between its methods: the INTEXDBC query object, the dbcon path
    /// that is overwritten per article, and the jobQ/running pair used by the upload methods.
    /// </summary>
    public class CALDEZAData : INTEX.BaseFunction
    {
        /// <summary>
        /// Each entry pairs a full local file path (Key) with the short remote folder name (Value).
        /// Every Upload/Update method replaces the queue before filling it.
        /// </summary>
        public Queue<KeyValuePair<string, string>> jobQ = null;
        /// <summary>
        /// Counts uploads currently being awaited. ExecuteJob only starts a new upload while this
        /// is below 50, and the counter is shared by every ExecuteJob call that is running at the
        /// same time.
        /// </summary>
        private int running = 0;

        //--------------------------------------------------------------
        private Microsoft.Live.LiveConnectClient client;
        /* get and set */
        public Microsoft.Live.LiveConnectClient LiveClient
        {
            get
            {
                return this.client;
            }
            // Assigning a client immediately asks it for the folder ID of each name in folders, so
            // the list has to be filled before the client is set.
            set
            {
                client = value;
                foreach (string folder in folders)
                {
                    client.GetFolderID(folder);
                }
            }
        }

        private INTEX.DataBase.CE.MINTEXDB MINTEXDB;

        private ArrayList folders = new ArrayList();
        private string root = @"C:\IntexReport\MINTEX";
        private string dbtype = "SDF";
        public string CADCHAR = " ";
        public string ITXCHAR = " ";

        


        private DataRow dwIntexStd = null;
        public System.Data.DataSet SetExt;

        public Dictionary<string, object> CADTable = new Dictionary<string, object>();

        //CAD ITEM
        INTEX.DataBase.CE.Mapper DBMapper = null;
        /// <summary>
        /// Holds an .sdf connection string in PrepareData(bool) and a plain SQLite file path in
        /// PrepareData(string, bool). Both methods overwrite it once per article, so after a run it
        /// points at the last article's file.
        /// </summary>
        private string dbcon = @"Data Source=|DataDirectory|C:\IntexReport\MINTEX\PhoneDB\MINTEXDB\mintexdb.sdf";

        private INTEXDBC INTEXDBC;

        public CALDEZAData()
        {

        }

        /// <summary>
        /// Only this constructor creates INTEXDBC, and every PrepareData query goes through
        /// INTEXDBC.
        /// </summary>
        public CALDEZAData(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID = "        ") : base(_OracleDB, _proxy, userID)
        {
            /* get Database */
            SetExt = new DataSet();

            INTEXDBC = new INTEXDBC(_OracleDB, _proxy);
            dbcon = @"Data Source=|DataDirectory|C:\IntexReport\MINTEX\PhoneDB\MINTEXDB\mintexdb.sdf";
        }
        public CALDEZAData(Dictionary<string, object> DicGlobalPara) : base(DicGlobalPara)
        {

        }


        /// <summary>
        /// Stores the type and then always runs the .sdf preparation; the SQLite path is reached
        /// only through PrepareData(string, bool).
        /// </summary>
        public void GetData(string _dbtype = "SDF", bool SaveXML = false)
        {
            dbtype = _dbtype;
            PrepareData(SaveXML);
        }

        /// <summary>
        /// The four master tables are written first, and the VAART rows returned by that step then
        /// drive the loop of per-article databases. Each query returns an XDocument that MapFinal
        /// writes with updateflag true.
        /// </summary>
        public void PrepareData(bool SaveXML)
        {

            string dbpath = root + @"\PhoneDB";
            string COMMITPARA = "LE";
            bool updateflag = true;
            bool UseCacheData = true;
            // The master database holds the shared tables: collections, articles, customers and
            // suppliers. The file is created only when it is missing, so existing data is kept and
            // mapped onto. The loop below points dbcon at each article's file, so it is reset here.
            dbcon = @"Data Source=|DataDirectory|C:\IntexReport\MINTEX\PhoneDB\MINTEXDB\mintexdb.sdf";
            MINTEXDB = new INTEX.DataBase.CE.MINTEXDB(dbcon);
            if (!System.IO.File.Exists(MINTEXDB.Connection.DataSource))
            {
                MINTEXDB.CreateDatabase();
            }

            XDocument xdoc = null;
            DataTable VAKOLL = null;
            DataTable VAART = null;
            DataTable KDSTAMM = null;
            DataTable LIEFDAT = null;
            DataTable tb = null;
            EventDispatcher.Instance.RaiseStatus("Start MobileDB", StatusEventType.Start);

            EventDispatcher.Instance.RaiseStatus("QueryVAKOLL", StatusEventType.Update);
            // The same dbpath, commit parameter and cache flag are passed to every query. Master
            // queries get a null row, while per-article queries get the VAART row.
            xdoc = INTEXDBC.QueryVAKOLL(dbpath, null, out  VAKOLL, COMMITPARA, UseCacheData);
            MINTEXDB.DBMapper.MapFinal(xdoc, updateflag);

            EventDispatcher.Instance.RaiseStatus("QueryVAART", StatusEventType.Update);
            xdoc = INTEXDBC.QueryVAART(dbpath, null, out VAART, COMMITPARA, UseCacheData);
            MINTEXDB.DBMapper.MapFinal(xdoc, updateflag);

            EventDispatcher.Instance.RaiseStatus("QueryKDSTAMM", StatusEventType.Update);
            xdoc = INTEXDBC.QueryKDSTAMM(dbpath, null, out KDSTAMM, COMMITPARA, UseCacheData);
            MINTEXDB.DBMapper.MapFinal(xdoc, updateflag);

            EventDispatcher.Instance.RaiseStatus("QueryLIEFDAT", StatusEventType.Update);
            xdoc = INTEXDBC.QueryLIEFDAT(dbpath, null, out LIEFDAT, COMMITPARA, UseCacheData);
            MINTEXDB.DBMapper.MapFinal(xdoc, updateflag);

            // When the article query gives no table, the method stops after filling the master
            // database and creates no per-article files.
            if (VAART == null) return;
            var res = from DataRow rows in VAART.AsEnumerable()
                      select rows;
            foreach (var itemRow in res)
            {
                string VAAMANDANT = itemRow["VAAMANDANT"].ToString();
                string VAAARTST = itemRow["VAAARTST"].ToString();
                string VAAKOLL = itemRow["VAAKOLL"].ToString();
                string VAAART = itemRow["VAAART"].ToString();
                // The key is the three trimmed fields joined together. For example, "00 ", "K1  "
                // and "A100 " give "00K1A100", so the file name becomes "s00K1A100.sdf".
                string prid = VAAMANDANT.Trim() + VAAKOLL.Trim() + VAAART.Trim();

                dbcon = @"Data Source=|DataDirectory|C:\IntexReport\MINTEX\PhoneDB\MINTEXDB\s" + prid + ".sdf";
                using (INTEX.DataBase.CE.MINTEXDB db = new INTEX.DataBase.CE.MINTEXDB(dbcon))
                {
                    // An existing article file is reused, and the queries below map onto whatever
                    // it already holds.
                    if (!System.IO.File.Exists(db.Connection.DataSource))
                    {
                        db.CreateDatabase();
                    }
                    //table VAFARBEN
                    EventDispatcher.Instance.RaiseStatus("QueryVAFARBEN", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryVAFARBEN(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    db.DBMapper.MapFinal(xdoc, updateflag);
                    // The value must match exactly. "F" and "R" add the WASTAMM and WAFARBEN
                    // tables, "G" adds GSDAT and GSCOLOR, and any other value gets only the shared
                    // tables before and after this switch.
                    switch (VAAARTST)
                    {
                        //table WASTAMM
                        //AVL  WAFARBEN
                        case "F":
                        case "R":
                            EventDispatcher.Instance.RaiseStatus("QueryWASTAMM", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryWASTAMM(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            db.DBMapper.MapFinal(xdoc, updateflag);

                            EventDispatcher.Instance.RaiseStatus("QueryWAFARBEN", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryWAFARBEN(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            db.DBMapper.MapFinal(xdoc, updateflag);
                            break;
                        //table GSBEZUG，GSCOLOR
                        //GDM
                        case "G":
                            EventDispatcher.Instance.RaiseStatus("QueryGSDAT", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryGSDAT(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            db.DBMapper.MapFinal(xdoc, updateflag);

                            EventDispatcher.Instance.RaiseStatus("QueryGSCOLOR", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryGSCOLOR(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            db.DBMapper.MapFinal(xdoc, updateflag);
                            break;
                    }
                    //table VKKOPF
                    EventDispatcher.Instance.RaiseStatus("QueryVKKOPF", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryVKKOPF(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    db.DBMapper.MapFinal(xdoc, updateflag);

                    //table VKPOS
                    EventDispatcher.Instance.RaiseStatus("QueryVKPOS", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryVKPOS(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    db.DBMapper.MapFinal(xdoc, updateflag);

                    //table WBDAT
                    EventDispatcher.Instance.RaiseStatus("QueryWBDAT", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryWBDAT(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    db.DBMapper.MapFinal(xdoc, updateflag);

                    //table ABPOS
                    EventDispatcher.Instance.RaiseStatus("QueryABPOS", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryABPOS(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    db.DBMapper.MapFinal(xdoc, updateflag);

                    // Disposes the article database explicitly, then forces a full collection and
                    // waits for finalizers before the loop opens the next article's file.
                    if (db != null)
                    {
                        db.Dispose();
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                }
            }
        }





        /// <summary>
        /// Follows the same sequence as the .sdf overload but writes to SQLite files created by
        /// copying the mIntexDB.sqlite template. DataTables are inserted through MergeTable instead
        /// of mapping XML, and the returned xdoc is not used.
        /// </summary>
        public void PrepareData(string _dbtype, bool SaveXML)
        {
            dbtype = _dbtype;
            string dbpath = root + @"\PhoneDB";
            string COMMITPARA = "LE";
            bool UseCacheData = true;

            string version = ";Version=3;";
            string datasource = "Data Source=";
            string sqltemplatepath = @"C:\IntexReport\MINTEX\PhoneDB\mIntexDB.sqlite";

            // With "SQLite", the master file path is set here. With any other value, dbcon keeps
            // the value it already had.
            if (dbtype == "SQLite")
            {
                dbcon = @"C:\IntexReport\MINTEX\PhoneDB\MINTEXDB\mintexdb.sqlite";
            }
            // The template is copied only when the target is missing, so an existing file keeps
            // its rows and receives the new ones inserted on top.
            if (!System.IO.File.Exists(dbcon))
            {
                System.IO.File.Copy(sqltemplatepath, dbcon);
            }

            // The connection string is "Data Source=" plus the file path plus ";Version=3;".
            SQLiteConnection db = new SQLiteConnection(datasource + dbcon + version);
            db.Open();

            XDocument xdoc = null;
            DataTable VAKOLL = null;
            DataTable VAART = null;
            DataTable KDSTAMM = null;
            DataTable LIEFDAT = null;
            DataTable tb = null;
            EventDispatcher.Instance.RaiseStatus("Start MobileDB", StatusEventType.Start);

            EventDispatcher.Instance.RaiseStatus("QueryVAKOLL", StatusEventType.Update);
            xdoc = INTEXDBC.QueryVAKOLL(dbpath, null, out VAKOLL, COMMITPARA, UseCacheData);
            // MergeTable closes the connection when it finishes. Each later MergeTable call on db
            // reopens it through its state check.
            MergeTable(db, VAKOLL);

            EventDispatcher.Instance.RaiseStatus("QueryVAART", StatusEventType.Update);
            xdoc = INTEXDBC.QueryVAART(dbpath, null, out VAART, COMMITPARA, UseCacheData);
            MergeTable(db, VAART);

            EventDispatcher.Instance.RaiseStatus("QueryKDSTAMM", StatusEventType.Update);
            xdoc = INTEXDBC.QueryKDSTAMM(dbpath, null, out KDSTAMM, COMMITPARA, UseCacheData);
            MergeTable(db, KDSTAMM);

            EventDispatcher.Instance.RaiseStatus("QueryLIEFDAT", StatusEventType.Update);
            xdoc = INTEXDBC.QueryLIEFDAT(dbpath, null, out LIEFDAT, COMMITPARA, UseCacheData);
            MergeTable(db, LIEFDAT);

            // Indexes VAART directly, so this overload depends on the article query having
            // returned a table.
            foreach (DataRow itemRow in VAART.Rows)
            {
                string VAAMANDANT = itemRow["VAAMANDANT"].ToString();
                string VAAARTST = itemRow["VAAARTST"].ToString();
                string VAAKOLL = itemRow["VAAKOLL"].ToString();
                string VAAART = itemRow["VAAART"].ToString();
                string prid = VAAMANDANT.Trim() + VAAKOLL.Trim() + VAAART.Trim();

                // Builds the same prefix-plus-key name as the .sdf overload, for example
                // "s00K1A100.sqlite", and creates a fresh copy of the template for each new
                // article.
                dbcon = @"C:\IntexReport\MINTEX\PhoneDB\MINTEXDB\s" + prid + ".sqlite";
                if (!System.IO.File.Exists(dbcon))
                {
                    System.IO.File.Copy(sqltemplatepath, dbcon);
                }
                using (SQLiteConnection db2 = new SQLiteConnection(datasource + dbcon + version))
                {
                    //table VAFARBEN
                    EventDispatcher.Instance.RaiseStatus("QueryVAFARBEN", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryVAFARBEN(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    // tb is reused for every per-article query. Each MergeTable call consumes
                    // it before the next query replaces it.
                    MergeTable(db2, tb);

                    // Picks the same tables as the .sdf overload: WASTAMM/WAFARBEN for "F" or "R",
                    // GSDAT/GSCOLOR for "G", and nothing extra otherwise.
                    switch (VAAARTST)
                    {
                        //table WASTAMM
                        //AVL  WAFARBEN
                        case "F":
                        case "R":
                            EventDispatcher.Instance.RaiseStatus("QueryWASTAMM", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryWASTAMM(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            MergeTable(db2, tb);

                            EventDispatcher.Instance.RaiseStatus("QueryWAFARBEN", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryWAFARBEN(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            MergeTable(db2, tb);
                            break;
                        //table GSBEZUG，GSCOLOR
                        //GDM
                        case "G":
                            EventDispatcher.Instance.RaiseStatus("QueryGSDAT", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryGSDAT(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            MergeTable(db2, tb);

                            EventDispatcher.Instance.RaiseStatus("QueryGSCOLOR", StatusEventType.Update);
                            xdoc = INTEXDBC.QueryGSCOLOR(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                            MergeTable(db2, tb);
                            break;
                    }

                    //table VKKOPF
                    EventDispatcher.Instance.RaiseStatus("QueryVKKOPF", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryVKKOPF(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    MergeTable(db2, tb);

                    //table VKPOS
                    EventDispatcher.Instance.RaiseStatus("QueryVKPOS", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryVKPOS(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    MergeTable(db2, tb);

                    //table WBDAT
                    EventDispatcher.Instance.RaiseStatus("QueryWBDAT", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryWBDAT(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    MergeTable(db2, tb);

                    //table ABPOS
                    EventDispatcher.Instance.RaiseStatus("QueryABPOS", StatusEventType.Update);
                    xdoc = INTEXDBC.QueryABPOS(dbpath, itemRow, out tb, COMMITPARA, UseCacheData);
                    MergeTable(db2, tb);

                    // Disposes the article connection, then forces a collection and waits for
                    // finalizers before the next article file is handled.
                    if (db2 != null)
                    {
                        db2.Dispose();
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                }
            }
        }

        /// <summary>
        /// Appends every row of tb to the table with the same name in the connection's database,
        /// inside one serializable transaction. The table's columns must exist under the same names
        /// in that database.
        /// </summary>
        private void MergeTable(SQLiteConnection db, DataTable tb)
        {

            string tableschema = tb.TableName;

            // Needed because a previous MergeTable call closes the connection in its finally
            // block.
            if (db.State != ConnectionState.Open) { db.Open(); }
            SQLiteCommand cmd = new SQLiteCommand();
            // All rows go in as one unit. If any insert throws, the rollback removes every row of
            // this table, the exception is swallowed, and the caller goes on to the next table.
            SQLiteTransaction txn = db.BeginTransaction(IsolationLevel.Serializable);

            cmd.Connection = db;
            cmd.Transaction = txn;

            string valuedef = "";
            string valueparam = "";
            foreach (System.Data.DataColumn col in tb.Columns)
            {
                string colname = col.ColumnName;
                valuedef += colname + ",";
                valueparam += "@" + colname + ",";
                // One named parameter is created per column. Its constructor value is overwritten
                // with the row's value before each execute, so one command is reused for all rows.
                cmd.Parameters.Add(new SQLiteParameter("@" + colname, colname));
            }

            // Removes the trailing comma by adding a marker and replacing ",***". For example,
            // "A,B," becomes "A,B,***" and then "A,B"; "@A,@B," becomes "@A,@B" the same way.
            valuedef += "***";
            valuedef = valuedef.Replace(",***", "");
            valueparam += "***";
            valueparam = valueparam.Replace(",***", "");

            // For columns A and B of table T the command text is "INSERT INTO T ( A,B) VALUES
            // (@A,@B)". The table and column names are placed straight into the SQL text.
            string sql = "INSERT INTO " + tableschema + " ( " + valuedef + ") VALUES (" + valueparam + ")";

            try
            {
                cmd.CommandText = sql;
                foreach (System.Data.DataRow itemrow in tb.Rows)
                {
                    foreach (System.Data.DataColumn col in tb.Columns)
                    {
                        string colname = col.ColumnName;
                        // Each row's values are copied into the shared parameters, and then one
                        // insert runs per row.
                        cmd.Parameters["@" + colname].Value = itemrow[colname];
                    }
                    cmd.ExecuteNonQuery();
                }
                // The commit runs only after every row has been inserted.
                txn.Commit();

            }
            catch (Exception)
            {
                txn.Rollback();
            }
            finally
            {
                // The connection is closed after both success and failure.
                db.Close();
            }
        }

        /// <summary>
        /// Compresses the PhoneDB folder into ZZContent and then renames the archive with an ".ITX"
        /// suffix, which is the marker UploadZip looks for.
        /// </summary>
        public void ZipFolder(String rootx = @"C:\IntexReport\MINTEX")
        {
            // The current time as a Windows file time makes the name unique per call, for example
            // "mintexdb130000000000000000.zip".
            string filename = "mintexdb" + System.DateTime.Now.ToFileTime().ToString() + ".zip";
            Intex.Tools.GZip.Compress(rootx + @"\PhoneDB", rootx + @"\ZZContent\", filename);
            // The rename happens only after the archive is complete. If Compress throws, no ".ITX"
            // file appears and nothing is queued.
            System.IO.File.Move(rootx + @"\ZZContent\" + filename, rootx + @"\ZZContent\" + filename + ".ITX");
        }

        /// <summary>
        /// Queues every ".ITX" file in subfolders of rootx whose names end in "ZZContent" and then
        /// uploads them, keeping each local file after a successful upload. As async void it cannot
        /// be awaited by callers, and it swallows every exception.
        /// </summary>
        public async void UploadZip(String rootx = @"C:\IntexReport\MINTEX")
        {
            jobQ = new Queue<KeyValuePair<string, string>>();
            try
            {
                string[] directories = System.IO.Directory.GetDirectories(rootx);
                foreach (var directory in directories)
                {
                    // Only direct subfolders of rootx are checked, matched by the end of their
                    // path.
                    if (directory.EndsWith("ZZContent"))
                    {
                        string[] files = System.IO.Directory.GetFiles(directory);
                        // Turns a full path such as rootx + "\ZZContent" into "ZZContent", which
                        // is the remote folder name that ExecuteJob resolves with CheckFolderID.
                        string  shortfolder = directory.Replace(rootx + @"\", "");
                        // The folder ID is requested before any file is queued, so the ID can be
                        // found when ExecuteJob runs.
                        await LiveClient.GetFolderID(shortfolder);
                        foreach (var item in files)
                        {
                            if (item.EndsWith(".ITX"))
                            {
                                jobQ.Enqueue(new KeyValuePair<string, string>(item, shortfolder));
                            }
                        }
                    }
                }
                // Called without await. The method returns while uploads are still running, and
                // true keeps the local files.
                ExecuteJob(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like UploadZip, but for subfolders ending in "Pictures" and with no extension
        /// filter: every file found is queued.
        /// </summary>
        public async void UploadPictures(String rootx = @"C:\IntexReport\MINTEX")
        {
            jobQ = new Queue<KeyValuePair<string, string>>();
            try
            {
                string[] directories = System.IO.Directory.GetDirectories(rootx);
                foreach (var directory in directories)
                {
                    if (directory.EndsWith("Pictures"))
                    {
                        string[] files = System.IO.Directory.GetFiles(directory);
                        string shortfolder = directory.Replace(rootx + @"\", "");
                        await LiveClient.GetFolderID(shortfolder);
                        foreach (var item in files)
                        {
                            // Picture files usually have no ".ITX" suffix, so the rename in
                            // ExecuteJob leaves their names unchanged.
                            jobQ.Enqueue(new KeyValuePair<string, string>(item, shortfolder));
                        }
                    }
                }
                ExecuteJob(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes the remote folder and file lists for PhoneDB, then uploads the ".ITX" files
        /// found directly in PhoneDB. The false passed to ExecuteJob means each file is deleted
        /// locally after a successful upload.
        /// </summary>
        public async void UpdateSkydriveFileList(String rootx = @"C:\IntexReport\MINTEX")
        {
            /* upload template folder */
            await LiveClient.RefreshFolderList(rootx + @"\PhoneDB");
            // Both refreshes are awaited before the queue is built.
            await LiveClient.RefreshFileList(rootx + @"\PhoneDB");
            jobQ = new Queue<KeyValuePair<string, string>>();
            try
            {
                // Only files directly in PhoneDB are looked at, not its subfolders.
                string[] files = System.IO.Directory.GetFiles(rootx + @"\PhoneDB");
                string shortfolder = "PhoneDB";
                foreach (var item in files)
                {
                    if (item.EndsWith(".ITX"))
                    {
                        jobQ.Enqueue(new KeyValuePair<string, string>(item, shortfolder));
                    }
                }
                // IsKeep defaults to false, so successfully uploaded files are deleted.
                ExecuteJob();
            }
            catch (Exception)
            {
            }
        }

        /* while the job is not finish */
        public async void ExecuteJob(bool IsKeep = false)
        {
            // Reads jobs from the shared jobQ until it is empty. Each file is read into memory and
            // awaited as a single upload before the next job is taken, and one failing job does
            // not stop the rest.
            try
            {
                // If running has reached 50, this loop keeps polling without dequeuing until other
                // uploads finish.
                while (jobQ.Count > 0)
                {
                    /* has enough space to run */
                    if (running < 50)
                    {
                        if (jobQ.Count > 0)
                        {
                            KeyValuePair<string, string> job =  jobQ.Dequeue();
                            try
                            {
                                string filename = job.Key;
                                string shortfolder = job.Value;
                                // Returns the ID stored for the short folder name by the earlier
                                // GetFolderID call.
                                string folderID = LiveClient.CheckFolderID(shortfolder);
                                MemoryStream ms = new MemoryStream();
                                FileInfo fi = new FileInfo(filename);
                                // The remote name drops the marker, so
                                // "mintexdb130000000000000000.zip.ITX" is stored as
                                // "mintexdb130000000000000000.zip".
                                string skydrivefilename = fi.Name.Replace(".ITX", "");
                                using (FileStream file = File.OpenRead(filename))
                                {
                                    // Setting the length first gives the buffer the file's size,
                                    // and the file is read straight into it. The stream position
                                    // stays at zero, so the upload starts from the first byte.
                                    ms.SetLength(file.Length);
                                    file.Read(ms.GetBuffer(), 0, (int)file.Length);
                                }
                                // The counter covers only the awaited upload, failed ones included.
                                running++;
                                LiveOperationResult result;
                                try
                                {
                                    // An existing remote file with the same name is overwritten.
                                    result = await LiveClient.UploadAsync(folderID, skydrivefilename, ms, OverwriteOption.Overwrite);
                                }
                                finally
                                {
                                    running--;
                                }
                                /* if no error */
                                if (result.Error == null)
                                {
                                    // When result.Error is set, none of this runs. The local file
                                    // keeps its ".ITX" name and will be queued again by the next
                                    // run.
                                    if (!IsKeep)
                                    {
                                        // With IsKeep false the uploaded file is removed. With
                                        // IsKeep true it is renamed without ".ITX" so later scans
                                        // no longer pick it up.
                                        System.IO.File.Delete(filename);
                                        //remove the .ITX
                                        System.IO.File.Delete(filename + ".ITX");
                                    }
                                    else
                                    {
                                        //remove the .ITX
                                        System.IO.File.Move(filename, filename.Replace(".ITX",""));
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
