// Stand-in for the Windows Runtime (Windows.Storage and the System.IO stream extensions): app data folders on
// disk under a root that the WINDOWS_APPDATA_ROOT environment variable chooses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Windows.Storage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public sealed class ApplicationData
    {
        static readonly Lazy<ApplicationData> _Current = new Lazy<ApplicationData>(() => new ApplicationData());

        /// <summary>Root: WINDOWS_APPDATA_ROOT, else the user's local application data folder for this program.</summary>
        ApplicationData()
        {
            var root = Environment.GetEnvironmentVariable("WINDOWS_APPDATA_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                    "Packages", (Assembly.GetEntryAssembly() ?? typeof(ApplicationData).Assembly).GetName().Name);
            LocalFolder = StorageFolder.Create(Path.Combine(root, "LocalState"));
            RoamingFolder = StorageFolder.Create(Path.Combine(root, "RoamingState"));
            TemporaryFolder = StorageFolder.Create(Path.Combine(root, "TempState"));
        }

        public static ApplicationData Current { get { return _Current.Value; } }

        public StorageFolder LocalFolder { get; private set; }
        public StorageFolder RoamingFolder { get; private set; }
        public StorageFolder TemporaryFolder { get; private set; }
    }

    public interface IStorageFile
    {
        string Path { get; }
        string Name { get; }
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path) { Path = path; }

        internal static StorageFolder Create(string path)
        {
            Directory.CreateDirectory(path);
            return new StorageFolder(path);
        }

        public string Path { get; private set; }
        public string Name { get { return global::System.IO.Path.GetFileName(Path.TrimEnd(global::System.IO.Path.DirectorySeparatorChar)); } }

        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            if (!Directory.Exists(path)) throw new FileNotFoundException("No such folder.", path);
            return Task.FromResult(new StorageFolder(global::System.IO.Path.GetFullPath(path)));
        }

        /// <summary>With OpenIfExists, the one option the library uses, an existing folder is opened.</summary>
        public Task<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
        {
            // The options argument is ignored and an existing folder is always opened, so
            // FailIfExists does not throw and ReplaceExisting and GenerateUniqueName act as
            // OpenIfExists, unlike the Windows Runtime.
            return Task.FromResult(Create(global::System.IO.Path.Combine(Path, desiredName)));
        }

        public Task<StorageFile> CreateFileAsync(string desiredName) { return CreateFileAsync(desiredName, CreationCollisionOption.FailIfExists); }

        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            var path = global::System.IO.Path.Combine(Path, desiredName);
            if (File.Exists(path))
            {
                if (options == CreationCollisionOption.FailIfExists) throw new IOException("The file exists: " + path);
                if (options == CreationCollisionOption.OpenIfExists) return Task.FromResult(new StorageFile(path));
            }
            // With GenerateUniqueName an existing file is emptied here and kept under its name;
            // the Windows Runtime creates a new file with a numbered name instead.
            File.Create(path).Dispose();
            return Task.FromResult(new StorageFile(path));
        }

        public Task<StorageFile> GetFileAsync(string name)
        {
            var path = global::System.IO.Path.Combine(Path, name);
            if (!File.Exists(path)) throw new FileNotFoundException("No such file.", path);
            return Task.FromResult(new StorageFile(path));
        }

        public Task<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            IReadOnlyList<StorageFile> files = Directory.GetFiles(Path).OrderBy(f => f).Select(f => new StorageFile(f)).ToList();
            return Task.FromResult(files);
        }
    }

    public sealed class StorageFile : IStorageFile
    {
        internal StorageFile(string path) { Path = path; }

        public string Path { get; private set; }
        public string Name { get { return global::System.IO.Path.GetFileName(Path); } }
        public DateTimeOffset DateCreated { get { return new DateTimeOffset(File.GetCreationTime(Path)); } }

        public Task DeleteAsync()
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this global::Windows.Storage.IStorageFile windowsRuntimeFile)
        {
            return Task.FromResult<Stream>(new FileStream(windowsRuntimeFile.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
        }

        /// <summary>As in the Windows Runtime, the stream starts at the beginning and the file is not truncated.</summary>
        public static Task<Stream> OpenStreamForWriteAsync(this global::Windows.Storage.IStorageFile windowsRuntimeFile)
        {
            return Task.FromResult<Stream>(new FileStream(windowsRuntimeFile.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete));
        }
    }
}
