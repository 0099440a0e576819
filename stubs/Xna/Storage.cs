// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage, which MonoGame does not have: the device
// is always there, and a container is a folder on disk.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        /// <summary>Folder holding one sub-folder per container; tests may point it elsewhere.</summary>
        public static string RootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WipeZero");

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string a_title)
        {
            return new StorageContainer(Path.Combine(RootPath, a_title));
        }
    }

    public class StorageContainer : IDisposable
    {
        public StorageContainer(string a_path)
        {
            Path = a_path;
            Directory.CreateDirectory(a_path);
        }

        public string Path { get; private set; }

        /// <summary>The game's own folder.</summary>
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }

        public void Dispose() { }
    }
}
