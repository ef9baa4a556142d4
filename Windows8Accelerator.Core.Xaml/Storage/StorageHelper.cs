/*
 * Resolves an app storage location plus a relative path to a WinRT StorageFolder, then lists,
 * creates, deletes and opens files inside it. Each file method passes the whole file path to
 * GetStorageFolder, which uses only its directory part, and then addresses the file by its bare
 * name within the returned folder. Outside the External location, intermediate folders are created
 * on the way, so even reads leave the directory chain behind.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using System.Linq;

namespace Windows8Accelerator.Core.Xaml.Storage
{
    public class StorageHelper : StorageHelperBase
    {
        public static async Task<StorageFolder> GetStorageFolder(string name, StorageLocation location)
        {
            StorageFolder folder = null;
            switch (location)
            {
                case StorageLocation.Local:
                    folder = ApplicationData.Current.LocalFolder;
                    break;
                case StorageLocation.Roaming:
                    folder = ApplicationData.Current.RoamingFolder;
                    break;
                case StorageLocation.Cache:
                    folder = ApplicationData.Current.TemporaryFolder;
                    break;
                case StorageLocation.Install:
                    folder = Windows.ApplicationModel.Package.Current.InstalledLocation;
                    break;
                // External takes the folder straight from the directory part of the path, so name
                // must hold a full directory path; no subfolders are walked or created.
                case StorageLocation.External:
                    folder = await StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(name));
                    break;
            }

            if (name != null && location != StorageLocation.External)
            {
                // Both separator kinds are accepted and empty segments dropped, so "a/b/c.txt"
                // yields the folders a and b.
                var folders = Path.GetDirectoryName(name).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var folderName in folders)
                    folder = await folder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
            }

            return folder;
        }

        public override async Task<FileInfo[]> GetFilesAsync(string directory, StorageLocation storageLocation)
        {
            // GetStorageFolder walks only the directory part of a path, hence the trailing slash;
            // no directory is the location's own folder.
            StorageFolder folder = await GetStorageFolder(string.IsNullOrEmpty(directory) ? null : directory + "/", storageLocation);
            var files = await folder.GetFilesAsync();
            // Only path, name and creation date are copied from each StorageFile.
            return files.Select(f => new FileInfo { Path = f.Path, Name = f.Name, DateCreated = f.DateCreated })
                          .ToArray();
        }

        public override async Task DeleteFilesAsync(string filePath, StorageLocation location)
        {
            var folder = await GetStorageFolder(filePath, location);
            var file = await folder.GetFileAsync(Path.GetFileName(filePath));
            await file.DeleteAsync();
        }

        public override async Task CreateFileAsync(string filePath, StorageLocation location)
        {
            var folder = await GetStorageFolder(filePath, location);
            await folder.CreateFileAsync(Path.GetFileName(filePath));
        }

        public override async Task<Stream> OpenFileWriteAsync(string filePath, StorageLocation location, bool createIfNecessary = false)
        {
            var folder = await GetStorageFolder(filePath, location);
            StorageFile file = null;

            // GetFileAsync throws when the file is absent; any exception here is swallowed so
            // absence shows up as a null file.
            try
            {
                file = await folder.GetFileAsync(Path.GetFileName(filePath));
            }
            catch { };

            // ReplaceExisting is reached only after the lookup failed.
            if (file == null && createIfNecessary)
                file = await folder.CreateFileAsync(Path.GetFileName(filePath), CreationCollisionOption.ReplaceExisting);

            // Without createIfNecessary, a missing file ends here with the path as both message
            // and file name.
            if (file == null)
                throw new FileNotFoundException(filePath, filePath);

            return await file.OpenStreamForWriteAsync();
        }

        public override async Task<Stream> OpenFileReadAsync(string filePath, StorageLocation location)
        {
            var folder = await GetStorageFolder(filePath, location);
            var file = await folder.GetFileAsync(Path.GetFileName(filePath));
            return await file.OpenStreamForReadAsync();
        }
    }
}
