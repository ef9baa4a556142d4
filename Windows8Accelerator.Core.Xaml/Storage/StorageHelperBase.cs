/*
 * Declares the async file operations the library needs and hands out one shared implementation:
 * the first read of Instance asks AssemblyHelper.CreateInstanceOfAccelerator for a concrete
 * subclass and keeps it, and later reads return that same object. Each operation takes a
 * StorageLocation naming the storage area that the path belongs to.
 */
using System.IO;
using System.Threading.Tasks;
using Windows8Accelerator.Core.Xaml.Helpers;

namespace Windows8Accelerator.Core.Xaml.Storage
{
    public abstract class StorageHelperBase
    {
        private static StorageHelperBase _Instance = null;
        public static StorageHelperBase Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = AssemblyHelper.CreateInstanceOfAccelerator<StorageHelperBase>();
                }

                return _Instance;
            }
        }

        public abstract Task<FileInfo[]> GetFilesAsync(string directory, StorageLocation storageLocation);
        public abstract Task DeleteFilesAsync(string filePath, StorageLocation location);
        public abstract Task CreateFileAsync(string filePath, StorageLocation location);
        public abstract Task<Stream> OpenFileWriteAsync(string filePath, StorageLocation location, bool createIfNecessary = false);
        public abstract Task<Stream> OpenFileReadAsync(string filePath, StorageLocation location);
    }
}
