using System;
using System.IO;
using Xunit;

// The tests change the working directory and the environment, which the whole process shares.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A new temporary working directory for one test, with the cloud drive inside it. The
    /// code's C:\… paths are plain file names there.
    /// </summary>
    public class Workspace : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public Workspace()
        {
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            Environment.SetEnvironmentVariable("SKYDRIVE_ROOT", Path.Combine(Folder, "drive"));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Environment.SetEnvironmentVariable("SKYDRIVE_ROOT", null);
            Directory.Delete(Folder, true);
        }
    }
}
