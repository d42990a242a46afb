/*
 * Runs CALDEZAData's zip and upload steps against real folders under Root and the client's drive.
 * Each upload test first signs in the way the program does and hands the client to the data
 * object. It then runs one step and compares the sorted file names in the drive folder whose name
 * ends as given. The class is its own refresh-token handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Intex.Tools;
using Microsoft.Live;
using PelneTra;
using WPFExcelReport;
using Xunit;

namespace Tests
{
    public class CloudTests : Workspace, IRefreshTokenHandler
    {
        private const string Root = @"C:\IntexReport\MINTEX";
        // The folder that the code names Root + @"\PhoneDB"; on Windows it lies in Root.
        private const string PhoneDB = Root + @"\PhoneDB";
        private readonly CALDEZAData data = new CALDEZAData();
        private LiveConnectClient client;

        [Fact]
        public void ZipFolderPacksPhoneDB()
        {
            Directory.CreateDirectory(PhoneDB);
            File.WriteAllText(Path.Combine(PhoneDB, "a.sdf"), "a");
            File.WriteAllText(Path.Combine(PhoneDB, "b.sqlite"), "b");

            data.ZipFolder();

            // Exactly one archive named mintexdb*.zip.ITX must be in ZZContent; an archive left
            // from an earlier run makes Assert.Single fail.
            string zip = Assert.Single(Directory.GetFiles(".", Root + @"\ZZContent\mintexdb*.zip.ITX"));
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // The entries are the bare file names, so the files of PhoneDB sit at the
                // archive's top level; sorting makes the order of the comparison fixed.
                Assert.Equal(new[] { "a.sdf", "b.sqlite" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
            }
        }

        [Fact]
        public async Task UploadZipSendsTheITXFilesAndKeepsThem()
        {
            await SignIn();
            string folder = Path.Combine(Root, "ZZContent");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "mintexdb1.zip.ITX"), "zip");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not ready");

            data.UploadZip();

            // Only the .ITX file is sent, and it arrives without that ending: mintexdb1.zip.ITX
            // becomes mintexdb1.zip, while notes.txt is not sent.
            Assert.Equal(new[] { "mintexdb1.zip" }, await DriveFiles("ZZContent"));
            // The local copy stays in the folder but loses its .ITX ending, and notes.txt is
            // untouched.
            Assert.Equal(new[] { "mintexdb1.zip", "notes.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public async Task UpdateSkydriveFileListSendsPhoneDBAndDeletesIt()
        {
            await SignIn();
            Directory.CreateDirectory(PhoneDB);
            File.WriteAllText(Path.Combine(PhoneDB, "s00K1A100.sdf.ITX"), "db");

            data.UpdateSkydriveFileList();

            // s00K1A100.sdf.ITX is sent as s00K1A100.sdf, and the local PhoneDB folder is emptied
            // afterwards.
            Assert.Equal(new[] { "s00K1A100.sdf" }, await DriveFiles("PhoneDB"));
            Assert.Empty(Directory.GetFiles(PhoneDB));
        }

        [Fact]
        public async Task UploadPicturesSendsEveryPicture()
        {
            await SignIn();
            string folder = Path.Combine(Root, "ArticlePictures");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "A100.jpg"), "jpg");
            File.WriteAllText(Path.Combine(folder, "G200.png"), "png");

            data.UploadPictures();

            // Every file in ArticlePictures is sent, whatever its ending, to the drive folder
            // whose name ends with Pictures.
            Assert.Equal(new[] { "A100.jpg", "G200.png" }, await DriveFiles("Pictures"));
        }

        /// <summary>Signs in as CALDEZA.OnAuthCompleted does.</summary>
        private async Task SignIn()
        {
            // The code must come from this same auth object's GetLoginUrl and can be exchanged
            // only once, so each sign-in asks for a fresh login address.
            LiveAuthClient auth = new LiveAuthClient("<live-client-id>", this);
            AuthResult result = new AuthResult(new Uri(auth.GetLoginUrl(new[] { "wl.basic", "wl.skydrive" })));
            LiveConnectSession session = await auth.ExchangeAuthCodeAsync(result.AuthorizeCode);
            client = new LiveConnectClient(session);
            await client.GetAsync("me");
            await client.DownloadAsync("me/picture");
            data.LiveClient = client;
        }

        /// <summary>The names of the files in the drive's folder whose name ends with folderEnd.</summary>
        private async Task<string[]> DriveFiles(string folderEnd)
        {
            LiveOperationResult folders = await client.GetAsync("me/skydrive/files");
            // Exactly one drive folder may have a name ending with folderEnd; finding none or two
            // fails the test.
            IDictionary<string, object> folder = Assert.Single(Items(folders), f => ((string)f["name"]).EndsWith(folderEnd));
            return Items(await client.GetAsync(folder["id"] + "/files")).Select(f => (string)f["name"]).OrderBy(n => n).ToArray();
        }

        private static IEnumerable<IDictionary<string, object>> Items(LiveOperationResult list)
        {
            return ((IEnumerable)list.Result["data"]).Cast<IDictionary<string, object>>();
        }

        /// <summary>
        /// Refresh tokens are dropped, and retrieval returns null, so no token is ever kept between
        /// sign-ins.
        /// </summary>
        Task IRefreshTokenHandler.SaveRefreshTokenAsync(RefreshTokenInfo tokenInfo)
        {
            return Task.FromResult(0);
        }

        Task<RefreshTokenInfo> IRefreshTokenHandler.RetrieveRefreshTokenAsync()
        {
            return Task.FromResult<RefreshTokenInfo>(null);
        }
    }
}
