using System;
using System.IO;
using Xunit;

namespace Tests
{
    // The working directory is one for the whole process: tests that change it run one at a time.
    [CollectionDefinition("WorkingDirectory", DisableParallelization = true)]
    public class WorkingDirectoryCollection
    {
    }

    /// <summary>
    /// Creates a fresh temp directory and makes it current. Dispose restores the old directory
    /// first, so that the directory being deleted is no longer current.
    /// </summary>
    public class WorkingDirectory : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so this captures the directory in use
        /// before the switch.
        /// </summary>
        private string _previous = Directory.GetCurrentDirectory();

        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());

        public WorkingDirectory()
        {
            Directory.CreateDirectory(Path);
            Directory.SetCurrentDirectory(Path);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previous);
            Directory.Delete(Path, true);
        }
    }
}
