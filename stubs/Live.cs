// Stand-in for Microsoft's Live SDK and its service, which can't be had here. Sign-in is a
// plain stand-in that completes at once. The cloud drive is a folder on this machine: the one
// that the environment variable SKYDRIVE_ROOT names, else SkyDrive under the temp folder. Each
// top folder of the drive is a folder there, its name escaped so that any character may stand
// in it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Live
{
    public interface IRefreshTokenHandler
    {
        Task SaveRefreshTokenAsync(RefreshTokenInfo tokenInfo);
        Task<RefreshTokenInfo> RetrieveRefreshTokenAsync();
    }

    public class RefreshTokenInfo
    {
        public RefreshTokenInfo(string refreshToken) { RefreshToken = refreshToken; }

        public string RefreshToken { get; private set; }
    }

    public class LiveAuthException : Exception
    {
        public LiveAuthException(string message) : base(message) { }
    }

    public class LiveConnectException : Exception
    {
        public LiveConnectException(string message) : base(message) { }
    }

    public class LiveConnectSession
    {
        internal LiveConnectSession() { }
    }

    public enum OverwriteOption { DoNotOverwrite, Overwrite }

    public class LiveOperationResult
    {
        internal LiveOperationResult(IDictionary<string, object> result, Exception error)
        {
            Result = result;
            Error = error;
        }

        public IDictionary<string, object> Result { get; private set; }

        public Exception Error { get; private set; }
    }

    public class LiveDownloadOperationResult
    {
        internal LiveDownloadOperationResult(Stream stream) { Stream = stream; }

        public Stream Stream { get; private set; }
    }

    public class LiveAuthClient : INotifyPropertyChanged
    {
        private const string DesktopUri = "https://login.live.com/oauth20_desktop.srf";
        private readonly HashSet<string> issuedCodes = new HashSet<string>();
        private readonly IRefreshTokenHandler refreshTokenHandler;

        public LiveAuthClient(string clientId, IRefreshTokenHandler refreshTokenHandler)
        {
            this.refreshTokenHandler = refreshTokenHandler;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LiveConnectSession Session { get; private set; }

        /// <summary>The desktop redirect address carrying a fresh authorization code.</summary>
        public string GetLoginUrl(IEnumerable<string> scopes)
        {
            string code = Guid.NewGuid().ToString("N");
            issuedCodes.Add(code);
            // Unlike the Live SDK, whose login address opens the sign-in page, this returns the
            // redirect address with a code already in it, so no sign-in page is shown.
            return DesktopUri + "?code=" + code;
        }

        public async Task<LiveConnectSession> ExchangeAuthCodeAsync(string authorizationCode)
        {
            // A code is accepted only if this object issued it and only once, with no call to the
            // service, unlike the SDK.
            if (authorizationCode == null || !issuedCodes.Remove(authorizationCode))
            {
                throw new LiveAuthException("invalid_grant: the authorization code was not issued here");
            }
            Session = new LiveConnectSession();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Session"));
            await refreshTokenHandler.SaveRefreshTokenAsync(new RefreshTokenInfo(Guid.NewGuid().ToString("N")));
            return Session;
        }
    }

    public class LiveConnectClient
    {
        private readonly string root;

        public LiveConnectClient(LiveConnectSession session)
        {
            // Unlike the SDK, which calls the cloud service over the network, this client ignores
            // the session and keeps the drive in a local folder.
            root = Environment.GetEnvironmentVariable("SKYDRIVE_ROOT");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "SkyDrive");
            root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar);
            Directory.CreateDirectory(root);
        }

        /// <summary>"me", "me/skydrive/files" (the drive's folders and files) or "folder-id/files".</summary>
        public Task<LiveOperationResult> GetAsync(string path)
        {
            return Run(() =>
            {
                if (path == "me") return Result(new Dictionary<string, object> { { "id", "me" }, { "name", Environment.UserName } });
                string folder = path == "me/skydrive/files" ? root : path.EndsWith("/files") ? FolderPath(path.Substring(0, path.Length - 6)) : null;
                if (folder == null || !Directory.Exists(folder)) throw new LiveConnectException("resource_not_found: " + path);
                var data = Directory.GetDirectories(folder).Select(d => Entry(d, "folder"))
                    .Concat(Directory.GetFiles(folder).Select(f => Entry(f, "file"))).Cast<object>().ToList();
                return Result(new Dictionary<string, object> { { "data", data } });
            });
        }

        /// <summary>Creates the top folder that body["name"] names under "me/skydrive".</summary>
        public Task<LiveOperationResult> PostAsync(string path, IDictionary<string, object> body)
        {
            return Run(() =>
            {
                if (path != "me/skydrive") throw new LiveConnectException("resource_not_found: " + path);
                string folder = Path.Combine(root, Uri.EscapeDataString((string)body["name"]));
                Directory.CreateDirectory(folder);
                return Result(Entry(folder, "folder"));
            });
        }

        /// <summary>"me/picture" gives an empty picture.</summary>
        public Task<LiveDownloadOperationResult> DownloadAsync(string path)
        {
            return Run(() =>
            {
                if (path != "me/picture") throw new LiveConnectException("resource_not_found: " + path);
                // The SDK returns the user's picture; here the stream is always empty.
                return new LiveDownloadOperationResult(new MemoryStream());
            });
        }

        public Task<LiveOperationResult> UploadAsync(string path, string fileName, Stream inputStream, OverwriteOption option)
        {
            return Run(() =>
            {
                string folder = FolderPath(path);
                if (folder == null || !Directory.Exists(folder))
                {
                    return new LiveOperationResult(null, new LiveConnectException("resource_not_found: " + path));
                }
                string file = Path.Combine(folder, Uri.EscapeDataString(fileName));
                if (File.Exists(file) && option == OverwriteOption.DoNotOverwrite)
                {
                    return new LiveOperationResult(null, new LiveConnectException("resource_already_exists: " + fileName));
                }
                using (FileStream target = File.Create(file))
                {
                    inputStream.CopyTo(target);
                }
                return Result(Entry(file, "file"));
            });
        }

        private string FolderPath(string id)
        {
            return id != null && id.StartsWith("folder.") ? Path.Combine(root, id.Substring(7)) : null;
        }

        private IDictionary<string, object> Entry(string localPath, string type)
        {
            string id = localPath.Substring(root.Length + 1);
            return new Dictionary<string, object>
            {
                { "id", type + "." + id },
                { "name", Uri.UnescapeDataString(Path.GetFileName(localPath)) },
                { "type", type }
            };
        }

        private static LiveOperationResult Result(IDictionary<string, object> result)
        {
            return new LiveOperationResult(result, null);
        }

        private static Task<T> Run<T>(Func<T> work)
        {
            try
            {
                return Task.FromResult(work());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }
    }
}
