// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): a storage device on the local disk.
// Containers are folders under $MINER_STORAGE, or under SavedGames in the user's home when that is not set.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }

        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("MINER_STORAGE");
                if (string.IsNullOrEmpty(root))
                {
                    root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SavedGames");
                }
                return root;
            }
        }

        public bool IsConnected
        {
            get { return true; }
        }

        // Free bytes of the disk that holds the storage folder (or its nearest existing parent).
        public long FreeSpace
        {
            get
            {
                string folder = System.IO.Path.GetFullPath(Root);
                while (!Directory.Exists(folder) && System.IO.Path.GetDirectoryName(folder) != null)
                {
                    folder = System.IO.Path.GetDirectoryName(folder);
                }
                return new DriveInfo(folder).AvailableFreeSpace;
            }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(Root, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        // The program's own folder, where its read-only data lies.
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }

        public void Dispose()
        {
        }
    }
}
