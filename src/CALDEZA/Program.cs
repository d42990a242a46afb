using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OracleClient;
using System.Windows;
using CALDEZA.Properties;
using INTEX.DataBase;

namespace CALDEZA
{
    /// <summary>
    /// Starts the CALDEZA document in a window: CALDEZA.exe company user password.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The OLE DB connection string less its Provider part is the Oracle client's.
            DbConnectionStringBuilder connection = new DbConnectionStringBuilder { ConnectionString = Settings.Default.ConnectionString };
            connection.Remove("Provider");

            Application application = new Application();
            WPFExcelReport.CALDEZA document = new WPFExcelReport.CALDEZA();
            document.SetUp(new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection(connection.ConnectionString) },
                { "proxy", new IntexReptServBLClient() },
                { "Company", args[0] },
                { "User", args[1] },
                { "Pwd", args[2] }
            });
            application.Run(new Window { Title = document.Title, Content = document });
        }
    }
}
