/*
 * Prepares report data in a WPF document window and moves it to a cloud drive through Live
 * Connect. SetUp takes the Oracle connection, service proxy, company and credentials from the
 * parameter dictionary and builds the CALDEZAData helper. It must run before the query,
 * folder-list and upload buttons, which all call into that helper. Login opens a modal browser
 * form; its callback exchanges the authorization code for a session and hands a LiveConnectClient
 * to the helper. The window also serves as the auth client's refresh-token handler, keeping the
 * token in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Live;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core;
using System.Data;
using System.Data.Linq;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using INTEX.DataBase;
using PelneTra;
using System.Windows.Forms;


namespace WPFExcelReport
{
    /// <summary>
    /// CALDEZA.xaml 的交互逻辑
    /// </summary>
    public partial class CALDEZA : DocumentBase, IRefreshTokenHandler
    {
        #region 引用变量
        private bool success = true;
        private bool IsRunning = false;
        private string failreason = "";
        /// <summary>
        /// Identifies the application to the Live auth service; it is passed to LiveAuthClient when
        /// the client is first created.
        /// </summary>
        const string ClientID = "<live-client-id>";
        private string company = "";
        /// <summary>
        /// Filled from scopes in Window_Loaded and passed to GetLoginUrl, so it holds the
        /// permissions requested at login.
        /// </summary>
        private string[] scope;
        private ArrayList scopes = new ArrayList();
        private string root = Path.Combine(PathHelper.ApplicationPath, "Report\\Interface\\");
        LiveAuthForm authForm;

        LiveAuthClient liveAuthClient;
        /// <summary>
        /// The getter creates the client lazily, with this window as refresh-token handler. The
        /// setter moves the PropertyChanged subscription from the old client to the new one and
        /// clears LiveClient, so a client from an earlier session is not kept.
        /// </summary>
        private LiveAuthClient AuthClient
        {
            get
            {
                if (this.liveAuthClient == null)
                {
                    this.AuthClient = new LiveAuthClient(ClientID, this);
                }
                return this.liveAuthClient;
            }
            set
            {
                if (this.liveAuthClient != null)
                {
                    this.liveAuthClient.PropertyChanged -= liveAuthClient_PropertyChanged;
                }
                this.liveAuthClient = value;
                if (this.liveAuthClient != null)
                {
                    this.liveAuthClient.PropertyChanged += liveAuthClient_PropertyChanged;
                }
                this.LiveClient = null;
            }
        }
        void liveAuthClient_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only session changes refresh the UI; other property notifications are ignored.
            if (e.PropertyName == "Session")
            {
                this.UpdateUIElements();
            }
        }

        public LiveConnectClient LiveClient;
        /// <summary>
        /// Runs on every session change and writes the company code from SetUp into txtMANDANT.
        /// </summary>
        private void UpdateUIElements()
        {
            LiveConnectSession session = this.AuthSession;
            bool authenticated = session != null;
            txtMANDANT.Text = company;
        }
        private LiveConnectSession AuthSession
        {
            get { return this.AuthClient.Session; }
        }

        /// <summary>
        /// Written and read only through the IRefreshTokenHandler methods below, so the token lives
        /// only as long as this window.
        /// </summary>
        RefreshTokenInfo refreshTokenInfo;
        CancellationTokenSource cts;

        private string dbtype = "SDF";
        private bool isrun = true;
        private string UserID = "";
        private string ART = "";

        public System.Data.OracleClient.OracleConnection OracleDB;
        public System.Data.SqlClient.SqlConnection SqlServerDB;
        public IntexReptServBLClient proxy;
        private Dictionary<string, object> dicParamater;
        private INTEXDBC INTEXDBC;

        public DataSet SetExt;

        public System.Data.OracleClient.OracleCommand orlReadCommand = new System.Data.OracleClient.OracleCommand();
        public SETINTEXDB SetData
        {
            get
            {

                return (SETINTEXDB)this.TryFindResource("SetData");
            }
        }

        private string Today
        {
            // Builds a yyyymmdd string: month 3 and day 5 become Right("003",2) = "03" and
            // Right("005",2) = "05", appended to the four-digit year.
            get { return System.DateTime.Now.Year.ToString() + m_Data.Right("00" + System.DateTime.Now.Month.ToString(), 2) + m_Data.Right("00" + System.DateTime.Now.Day.ToString(), 2); }
        }
        public SETINTEXDB Set4ITX
        {
            get { return (SETINTEXDB)this.TryFindResource("Set4ITX"); }
        }

        private DataSet SetMap = null;
        private CALDEZAData m_Data, m_DataX;
        private DataRow dwUI;
        #endregion
        public CALDEZA()
        {
            InitializeComponent();
            this.Name = "CALDEZA";
            this.Title = "准备数据";
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                scopes.Add("wl.basic");
                scopes.Add("wl.skydrive");
                // Copies the collected scopes into the array used by SkyDriveLogIn.
                scope = new string[scopes.Count];
                scopes.CopyTo(scope);
            }
            catch (LiveAuthException)
            {
            }
        }
        private void SkyDriveLogIn()
        {
            // Only one login form can exist; ShowDialog blocks until it closes, and the field is
            // cleared on close so a later click can open a new one.
            if (authForm == null)
            {
                String loginUrl = AuthClient.GetLoginUrl(scope);
                String desktopUri = "https://login.live.com/oauth20_desktop.srf";

                authForm = new LiveAuthForm(loginUrl, desktopUri, new AuthCompletedCallback(this.OnAuthCompleted));
                authForm.FormClosed += AuthForm_FormClosed;
                authForm.ShowDialog();
            }
        }
        private void AuthForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            CleanupAuthForm();
        }
        private void CleanupAuthForm()
        {
            if (authForm != null)
            {
                authForm.Dispose();
                authForm = null;
            }
        }
        /// <summary>
        /// Cleanup runs here and again from FormClosed; the null check in CleanupAuthForm makes the
        /// second call harmless.
        /// </summary>
        private async void OnAuthCompleted(AuthResult result)
        {
            CleanupAuthForm();
            if (result.AuthorizeCode != null)
            {
                try
                {
                    // Exchanges the one-time authorization code for a session; a failure lands in
                    // the LiveAuthException handler.
                    LiveConnectSession session = await this.AuthClient.ExchangeAuthCodeAsync(result.AuthorizeCode);
                    this.LiveClient = new LiveConnectClient(session);
                    // The profile and picture are requested with the new client, and the picture
                    // stream is disposed at once.
                    LiveOperationResult meResult = await this.LiveClient.GetAsync("me");
                    dynamic me = meResult.Result;
                    LiveDownloadOperationResult pictureResult = await this.LiveClient.DownloadAsync("me/picture");
                    pictureResult.Stream.Dispose();
                    // Hands the client to the data helper so upload and folder listing can use it;
                    // the button handlers also do this if it is still unset.
                    this.m_Data.LiveClient = this.LiveClient;
                }
                catch (LiveAuthException ex)
                {
                    Tracer.Error(ex.StackTrace,ex.Message);
                }
                catch (LiveConnectException ex)
                {
                    Tracer.Error(ex.StackTrace, ex.Message);
                }
            }
            else
            {
                // No authorization code means the form reported an error, so its code and
                // description are logged instead.
                Tracer.Error(result.ErrorCode, result.ErrorDescription);
            }
        }
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            try
            {
                using (new LongOperation(this, "读取符合条件的记录"))
                {
                    base.SetUp(dicParamater);
                    this.dicParamater = dicParamater;
                    // Each key must be present in dicParamater; a missing key throws, is caught
                    // below and logged, and leaves later fields unset.
                    this.OracleDB = (System.Data.OracleClient.OracleConnection)dicParamater["OracleDB"];
                    this.proxy = (IntexReptServBLClient)dicParamater["proxy"];
                    this.company = (string)dicParamater["Company"];
                    // m_Data is used by every button handler, so those handlers depend on SetUp
                    // having succeeded.
                    m_Data = new CALDEZAData(this.OracleDB, this.proxy,"        ");
                    INTEXDBC = new INTEXDBC(this.OracleDB, this.proxy);
                    txtUserID.Text = (string)dicParamater["User"];

                    txtPassword.Password = (string)dicParamater["Pwd"];

                    SetExt = new DataSet();
                }
            }
            catch (Exception e)
            {
                ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
            }
        }
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            using (new LongOperation(this, "正在生成报表，请耐心等待"))
            {
                dbtype = "SQLite";
                dbtype = "SDF";
                // Loads the data with the "SDF" database type and false as the second argument.
                m_Data.GetData(dbtype,false);
            }
        }

        private void btnZipFolder_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until login has produced a client.
            if (LiveClient == null) return;
            if (m_Data.LiveClient == null) m_Data.LiveClient = LiveClient;
            m_Data.UpdateSkydriveFileList("C:\\IntexReport\\MINTEX");
        }

        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // The upload needs a signed-in client, so nothing happens before login.
            if (LiveClient == null) return;
            if (m_Data.LiveClient == null) m_Data.LiveClient = LiveClient;
            m_Data.UploadZip("C:\\IntexReport\\MINTEX");
        }
        private void btnLogIn_Click(object sender, RoutedEventArgs e)
        {
            this.SkyDriveLogIn();
        }
        Task IRefreshTokenHandler.SaveRefreshTokenAsync(RefreshTokenInfo tokenInfo)
        {
            // Stores the token on a thread-pool task; RetrieveRefreshTokenAsync returns the same
            // field, so nothing persists past this instance.
            return Task.Factory.StartNew(() =>
            {
                this.refreshTokenInfo = tokenInfo;
            });
        }

        Task<RefreshTokenInfo> IRefreshTokenHandler.RetrieveRefreshTokenAsync()
        {
            // Returns null until SaveRefreshTokenAsync has stored a token.
            return Task.Factory.StartNew<RefreshTokenInfo>(() =>
            {
                return this.refreshTokenInfo;
            });
        }
    }


}
