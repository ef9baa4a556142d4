/*
 * Exercises StorageHelperBase.Instance file operations and ObjectPersister save and load round
 * trips. Write opens a file with creation allowed and writes the whole array, and Read copies the
 * entire stream into memory, so tests compare exact bytes. Local, Roaming and Cache take
 * slash-separated paths relative to the matching ApplicationData folder, while External takes an
 * absolute path. Persister tests save under a "persist" folder in Local and compare loaded objects
 * member by member.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Windows8Accelerator.Core.Xaml.Caching;
using Windows8Accelerator.Core.Xaml.Storage;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    /// <summary>
    /// A plain class with string, int, DateTime and list members, so one round trip covers several
    /// kinds of value.
    /// </summary>
    public class StoredItem
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public DateTime When { get; set; }
        public List<string> Tags { get; set; }
    }

    [Collection("App")]
    public class StorageHelperTests
    {
        static StorageHelperBase Storage { get { return StorageHelperBase.Instance; } }

        static async Task Write(string path, StorageLocation location, byte[] data)
        {
            // true lets the open create a missing file and the folders on its path; without it a
            // missing file throws FileNotFoundException.
            using (var stream = await Storage.OpenFileWriteAsync(path, location, true))
                await stream.WriteAsync(data, 0, data.Length);
        }

        static async Task<byte[]> Read(string path, StorageLocation location)
        {
            using (var stream = await Storage.OpenFileReadAsync(path, location))
            using (var copy = new MemoryStream())
            {
                await stream.CopyToAsync(copy);
                return copy.ToArray();
            }
        }

        [Fact]
        public async Task FileWrittenUnderFoldersReadsBackIsListedAndDeleted()
        {
            var data = Encoding.UTF8.GetBytes("hello storage");
            await Write("a/b/c.txt", StorageLocation.Local, data);

            Assert.Equal(data, await Read("a/b/c.txt", StorageLocation.Local));
            var file = Assert.Single(await Storage.GetFilesAsync("a/b", StorageLocation.Local));
            Assert.Equal("c.txt", file.Name);
            // The listed path joins the local folder and each segment with the platform separator.
            Assert.Equal(Path.Combine(ApplicationData.Current.LocalFolder.Path, "a", "b", "c.txt"), file.Path);
            // The creation time must fall within a minute either side of now.
            Assert.InRange(file.DateCreated, DateTimeOffset.Now.AddMinutes(-1), DateTimeOffset.Now.AddMinutes(1));

            await Storage.DeleteFilesAsync("a/b/c.txt", StorageLocation.Local);
            // Listing the folder after deleting its only file returns empty rather than failing,
            // so the folder itself remains.
            Assert.Empty(await Storage.GetFilesAsync("a/b", StorageLocation.Local));

            await Write("root.txt", StorageLocation.Local, data);
            // An empty string and null both list the location's root folder.
            Assert.Contains("root.txt", (await Storage.GetFilesAsync("", StorageLocation.Local)).Select(f => f.Name));
            Assert.Contains("root.txt", (await Storage.GetFilesAsync(null, StorageLocation.Local)).Select(f => f.Name));
        }

        [Fact]
        public async Task MissingFileThrowsFileNotFoundWithoutCreateIfNecessary()
        {
            // Without the create flag, opening for write, opening for read and deleting all throw
            // FileNotFoundException for an absent file.
            await Assert.ThrowsAsync<FileNotFoundException>(() => Storage.OpenFileWriteAsync("missing/w.txt", StorageLocation.Local));
            await Assert.ThrowsAsync<FileNotFoundException>(() => Storage.OpenFileReadAsync("missing/r.txt", StorageLocation.Local));
            await Assert.ThrowsAsync<FileNotFoundException>(() => Storage.DeleteFilesAsync("missing/d.txt", StorageLocation.Local));
        }

        [Fact]
        public async Task ExternalTakesAnAbsolutePath()
        {
            // A new GUID-named directory keeps the absolute path unique for each run.
            var dir = Path.Combine(Path.GetTempPath(), "w8a-external-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "e.txt");
            var data = new byte[] { 1, 2, 3 };

            await Write(path, StorageLocation.External, data);

            // Reading through File confirms the bytes went to the given path itself.
            Assert.Equal(data, File.ReadAllBytes(path));
            Assert.Equal(data, await Read(path, StorageLocation.External));
            Assert.Equal("e.txt", Assert.Single(await Storage.GetFilesAsync(dir, StorageLocation.External)).Name);
            await Storage.DeleteFilesAsync(path, StorageLocation.External);
            Assert.False(File.Exists(path));
            // Directory.Delete without recursion throws if anything is left, so this also confirms
            // the file is gone.
            Directory.Delete(dir);
        }

        [Theory]
        [InlineData(StorageLocation.Local)]
        [InlineData(StorageLocation.Roaming)]
        [InlineData(StorageLocation.Cache)]
        public async Task EachLocationWritesInItsOwnAppDataFolder(StorageLocation location)
        {
            // Cache maps to the temporary folder.
            var folder = location == StorageLocation.Local ? ApplicationData.Current.LocalFolder
                : location == StorageLocation.Roaming ? ApplicationData.Current.RoamingFolder
                : ApplicationData.Current.TemporaryFolder;

            // Appending the enum gives its name, such as "Roaming.txt".
            await Write("loc/" + location + ".txt", location, new byte[] { 7 });

            Assert.True(File.Exists(Path.Combine(folder.Path, "loc", location + ".txt")));
        }
    }

    [Collection("App")]
    public class ObjectPersisterTests
    {
        static StoredItem Sample(string name)
        {
            return new StoredItem { Name = name, Count = 42, When = new DateTime(2013, 5, 6, 7, 8, 9), Tags = new List<string> { "x", "y" } };
        }

        /// <summary>
        /// StoredItem has no Equals override, so values are compared member by member and Tags
        /// element by element.
        /// </summary>
        static void AssertSame(StoredItem expected, object actual)
        {
            var item = Assert.IsType<StoredItem>(actual);
            Assert.Equal(expected.Name, item.Name);
            Assert.Equal(expected.Count, item.Count);
            Assert.Equal(expected.When, item.When);
            Assert.Equal(expected.Tags, item.Tags);
        }

        [Fact]
        public async Task BinaryObjectLoadsBackAsSameTypeAndValues()
        {
            var item = Sample("plain");
            await ObjectPersister.SaveAsync("persist/plain.bin", StorageLocation.Local, item, ObjectPersisterFormat.Binary);

            // Loading as object still yields a StoredItem, so the binary format carries the
            // runtime type.
            AssertSame(item, await ObjectPersister.LoadAsync<object>("persist/plain.bin", StorageLocation.Local, ObjectPersisterFormat.Binary));
        }

        [Fact]
        public async Task ObjectTypedMemberLoadsBackAsItsOwnType()
        {
            var item = Sample("member");
            // No format is passed here. Object is declared as object but holds a StoredItem, and
            // below a List<StoredItem>; each must load back as that runtime type.
            await ObjectPersister.SaveAsync("persist/member.bin", StorageLocation.Local, new CachedObject { Object = item, CacheDate = item.When });
            var list = new List<StoredItem> { Sample("one"), Sample("two") };
            await ObjectPersister.SaveAsync("persist/list.bin", StorageLocation.Local, new CachedObject { Object = list });

            var loaded = await ObjectPersister.LoadAsync<CachedObject>("persist/member.bin", StorageLocation.Local);
            AssertSame(item, loaded.Object);
            Assert.Equal(item.When, loaded.CacheDate);
            var loadedList = Assert.IsType<List<StoredItem>>((await ObjectPersister.LoadAsync<CachedObject>("persist/list.bin", StorageLocation.Local)).Object);
            AssertSame(list[1], loadedList[1]);
        }

        [Fact]
        public async Task SavingOverLongerContentLoadsTheNewObject()
        {
            // A 5000-character name makes this file longer than the second save's content, so
            // loading "short" shows the second save replaced the whole file rather than only its
            // start.
            await ObjectPersister.SaveAsync("persist/over.bin", StorageLocation.Local, new StoredItem { Name = new string('z', 5000) });
            await ObjectPersister.SaveAsync("persist/over.bin", StorageLocation.Local, "short");

            Assert.Equal("short", await ObjectPersister.LoadAsync<string>("persist/over.bin", StorageLocation.Local));
        }
    }
}
