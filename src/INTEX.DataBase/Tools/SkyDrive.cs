using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Live;

namespace Intex.Tools
{
    /// <summary>
    /// The cloud drive's folders and files on a LiveConnectClient: each client keeps the ids it
    /// has read, by name.
    /// </summary>
    public static class SkyDrive
    {
        private static readonly ConditionalWeakTable<LiveConnectClient, Dictionary<string, string>> folderIDs =
            new ConditionalWeakTable<LiveConnectClient, Dictionary<string, string>>();
        private static readonly ConditionalWeakTable<LiveConnectClient, Dictionary<string, string>> fileIDs =
            new ConditionalWeakTable<LiveConnectClient, Dictionary<string, string>>();

        /// <summary>The id of the drive's top folder of that name; the folder is created when missing.</summary>
        public static async Task<string> GetFolderID(this LiveConnectClient client, string name)
        {
            Dictionary<string, string> ids = folderIDs.GetOrCreateValue(client);
            LiveOperationResult list = await client.GetAsync("me/skydrive/files");
            foreach (IDictionary<string, object> item in Items(list, "folder"))
            {
                ids[(string)item["name"]] = (string)item["id"];
            }
            if (!ids.ContainsKey(name))
            {
                LiveOperationResult created = await client.PostAsync("me/skydrive", new Dictionary<string, object> { { "name", name } });
                ids[name] = (string)created.Result["id"];
            }
            return ids[name];
        }

        /// <summary>The kept id of the folder of that name, null when none is kept.</summary>
        public static string CheckFolderID(this LiveConnectClient client, string name)
        {
            string id;
            folderIDs.GetOrCreateValue(client).TryGetValue(name, out id);
            return id;
        }

        /// <summary>Reads the drive's folders again; the folder named by the path's last part is created when missing.</summary>
        public static Task RefreshFolderList(this LiveConnectClient client, string path)
        {
            return client.GetFolderID(LastPart(path));
        }

        /// <summary>Reads the files of the folder named by the path's last part and keeps their ids by name.</summary>
        public static async Task RefreshFileList(this LiveConnectClient client, string path)
        {
            string folderID = await client.GetFolderID(LastPart(path));
            Dictionary<string, string> ids = fileIDs.GetOrCreateValue(client);
            foreach (IDictionary<string, object> item in Items(await client.GetAsync(folderID + "/files"), "file"))
            {
                ids[(string)item["name"]] = (string)item["id"];
            }
        }

        private static string LastPart(string path)
        {
            return path.Substring(path.LastIndexOf('\\') + 1);
        }

        private static IEnumerable<IDictionary<string, object>> Items(LiveOperationResult list, string type)
        {
            return ((IEnumerable)list.Result["data"]).Cast<IDictionary<string, object>>().Where(item => (string)item["type"] == type);
        }
    }
}
