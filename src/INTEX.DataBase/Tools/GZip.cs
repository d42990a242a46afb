using System.IO.Compression;

namespace Intex.Tools
{
    public static class GZip
    {
        /// <summary>Packs the files of sourceFolder into the zip archive targetFolder + fileName.</summary>
        public static void Compress(string sourceFolder, string targetFolder, string fileName)
        {
            ZipFile.CreateFromDirectory(sourceFolder, targetFolder + fileName);
        }
    }
}
