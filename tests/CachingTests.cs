/*
 * Tests for CacheManager's object cache, its web-address cache and the image converter that uses
 * it. The object tests count calls to the retrieval function, so a test can prove that a later
 * call was served from the cache. The "App" collection keeps one cache for all its tests, so each
 * test uses its own keys. The web-address tests download from a local TestServer and map the
 * returned ms-appdata addresses back to files under the local folder. The expiry test runs in its
 * own collection because it has to wait for the cache to remove expired files.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;
using Windows8Accelerator.Core.Xaml.Caching;
using Windows8Accelerator.Core.Xaml.Converters;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class CacheManagerObjectTests
    {
        /// <summary>
        /// Counts calls to every retrieval function that Returning made. xUnit creates a new
        /// instance for each test, so every test starts at zero.
        /// </summary>
        int calls;

        /// <summary>
        /// The async lambda has no await, so it increments the count and completes at once each
        /// time the cache invokes it.
        /// </summary>
        Func<Task<string>> Returning(string value)
        {
            return async () => { calls++; return value; };
        }

        [Fact]
        public async Task GetOrRetrieveCallsRetrievalOnceThenServesFromCache()
        {
            // The key is unused, so the first call must run the retrieval function.
            var first = await CacheManager.GetOrRetrieveAsync("obj-once", Returning("value"));
            Assert.Equal(ObjectOrigin.RetrievalFunction, first.Origin);
            Assert.Equal("value", first.Object);

            // A different value is passed here, so getting "value" back proves the retrieval
            // function did not run. The entry may come from memory or from the file.
            var second = await CacheManager.GetOrRetrieveAsync("obj-once", Returning("other"));
            Assert.Contains(second.Origin, new[] { ObjectOrigin.MemoryCache, ObjectOrigin.FileCache });
            Assert.Equal("value", second.Object);
            // Both results have the same cache date, which shows the second call read the entry
            // stored by the first.
            Assert.Equal(first.CacheDate, second.CacheDate);
            Assert.Equal(1, calls);
        }

        [Fact]
        public async Task OutlivedMaxAgeRetrievesAgainAndUnexpiredDoesNot()
        {
            await CacheManager.GetOrRetrieveAsync("obj-age", Returning("old"));
            // After this delay the entry is at least 30 ms old. A maximum age of one hour keeps
            // it, while one of 1 ms forces a new retrieval.
            await Task.Delay(30);

            var kept = await CacheManager.GetOrRetrieveAsync("obj-age", Returning("unused"), TimeSpan.FromHours(1));
            Assert.Equal("old", kept.Object);

            var renewed = await CacheManager.GetOrRetrieveAsync("obj-age", Returning("new"), TimeSpan.FromMilliseconds(1));
            Assert.Equal(ObjectOrigin.RetrievalFunction, renewed.Origin);
            Assert.Equal("new", renewed.Object);
            // The renewed value replaces the stored one, and calls reaches 2: the first retrieval
            // plus the renewal.
            Assert.Equal("new", (await CacheManager.GetAsync<string>("obj-age")).Object);
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task UnknownKeyIsNotFound()
        {
            var result = await CacheManager.GetAsync<string>("obj-never-stored");

            Assert.Equal(ObjectOrigin.NotFound, result.Origin);
            Assert.Null(result.Object);
        }

        [Fact]
        public async Task NullRetrievalGivesErrorAndKeepsOldEntry()
        {
            await CacheManager.GetOrRetrieveAsync("obj-null", Returning("old"));

            // A one-tick maximum age makes the stored entry count as outlived, so the retrieval
            // runs. It returns null, which gives an Error origin and leaves "old" in the cache.
            var result = await CacheManager.GetOrRetrieveAsync("obj-null", Returning(null), TimeSpan.FromTicks(1));

            Assert.Equal(ObjectOrigin.Error, result.Origin);
            Assert.Equal("old", (await CacheManager.GetAsync<string>("obj-null")).Object);
        }

        [Fact]
        public async Task ThrowingRetrievalGivesErrorWithTheException()
        {
            var failure = new InvalidOperationException("offline");

            // The async lambda throws. The result carries that same exception instance, and
            // nothing is stored under the key.
            var result = await CacheManager.GetOrRetrieveAsync<string>("obj-throw", async () => { throw failure; });

            Assert.Equal(ObjectOrigin.Error, result.Origin);
            Assert.Same(failure, result.Exception);
            Assert.Equal(ObjectOrigin.NotFound, (await CacheManager.GetAsync<string>("obj-throw")).Origin);
        }

        [Fact]
        public async Task ClearRemovesMemoryAndFile()
        {
            await CacheManager.GetOrRetrieveAsync("obj-clear", Returning("value"));
            // Object entries are saved as files in "__cache__" under the local folder, and each
            // file name starts with the key, so the pattern finds exactly one file.
            var cacheFolder = Path.Combine(ApplicationData.Current.LocalFolder.Path, "__cache__");
            Assert.Single(Directory.GetFiles(cacheFolder, "obj-clear*"));

            await CacheManager.ClearAsync("obj-clear");

            Assert.Empty(Directory.GetFiles(cacheFolder, "obj-clear*"));
            Assert.Equal(ObjectOrigin.NotFound, (await CacheManager.GetAsync<string>("obj-clear")).Origin);
        }

        [Fact]
        public async Task GetAndRetrieveGivesCachedThenRetrievedValue()
        {
            await CacheManager.GetOrRetrieveAsync("obj-both", Returning("cached"));
            await Task.Delay(30);

            // This call is not awaited as a whole. It returns two tasks: one for the value already
            // stored and one for a fresh retrieval, which runs because 1 ms is less than the 30 ms
            // delay.
            var result = CacheManager.GetAndRetrieveAsync("obj-both", Returning("retrieved"), TimeSpan.FromMilliseconds(1));

            Assert.Equal("cached", (await result.CachedObjectTask).Object);
            var retrieved = await result.RetrievedObjectTask;
            Assert.Equal(ObjectOrigin.RetrievalFunction, retrieved.Origin);
            Assert.Equal("retrieved", retrieved.Object);
        }

        [Fact]
        public async Task KeysWithPathCharactersOrSharedLongEndingAreSeparateEntries()
        {
            // The first two keys contain ':', '/', '?', '|' and '*', which Windows does not allow
            // in file names, and differ only in their last character. The last two keys share a
            // 120-character tail and differ only in their first character.
            var tail = new string('t', 120);
            var keys = new[] { "http://host/a?b=c|d*e", "http://host/a?b=c|d*f", "A" + tail, "B" + tail };
            foreach (var key in keys)
                await CacheManager.GetOrRetrieveAsync(key, Returning(key));

            foreach (var key in keys)
                Assert.Equal(key, (await CacheManager.GetOrRetrieveAsync(key, Returning("again"))).Object);
            // Each key reads back its own value without a second retrieval, so the count stays at
            // four.
            Assert.Equal(keys.Length, calls);
            // The slashes in the web-address keys must not create subfolders inside the cache
            // folder.
            Assert.Empty(Directory.GetDirectories(Path.Combine(ApplicationData.Current.LocalFolder.Path, "__cache__")));
        }
    }

    [Collection("App")]
    public class CacheManagerUriTests : IDisposable
    {
        readonly TestServer server = new TestServer();

        public void Dispose() { server.Dispose(); }

        internal static string LocalPath(Uri uri)
        {
            Assert.Equal("ms-appdata", uri.Scheme);
            var path = Uri.UnescapeDataString(uri.AbsolutePath);
            Assert.StartsWith("/local/__uricache__/", path);
            return Path.Combine(ApplicationData.Current.LocalFolder.Path, path.Substring("/local/".Length));
        }

        /// <summary>Waits for the background download without asking again, which would start another one.</summary>
        static async Task WaitForDownload(Uri web, Func<Uri> ask)
        {
            var folder = Path.Combine(ApplicationData.Current.LocalFolder.Path, "__uricache__");
            // Matches files by the last segment of the web address, such as "uri-sync.png", and
            // waits until one of them holds at least one byte.
            await Tree.WaitUntil(() => Directory.GetFiles(folder, "*" + web.Segments.Last() + "*").Any(f => new FileInfo(f).Length > 0));
            // The lookup is asked only after the file exists.
            await Tree.WaitUntil(() => ask().Scheme == "ms-appdata");
        }

        [Fact]
        public async Task GetOrRetrieveUriAnswersAddressThenLocalCopy()
        {
            var web = server.Add("uri-sync.png", new byte[] { 1, 2, 3, 4 });

            // The string overload returns the web address itself while the download starts in the
            // background.
            Assert.Equal(web, CacheManager.GetOrRetrieveUri(web.ToString()));
            await WaitForDownload(web, () => CacheManager.GetOrRetrieveUri(web));

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(LocalPath(CacheManager.GetOrRetrieveUri(web))));
            // The server saw a single request, even though the address was looked up several
            // times.
            Assert.Equal(1, server.Hits("uri-sync.png"));
        }

        [Fact]
        public async Task GetOrRetrieveUriAsyncWaitsForTheDownload()
        {
            var web = server.Add("uri-async.png", new byte[] { 9, 8 });

            // The first awaited call for a new address still returns the web address. The second
            // awaited call returns the local copy.
            Assert.Equal(web, await CacheManager.GetOrRetrieveUriAsync(web.ToString()));

            var local = await CacheManager.GetOrRetrieveUriAsync(web);
            Assert.Equal(new byte[] { 9, 8 }, File.ReadAllBytes(LocalPath(local)));
            Assert.Equal(local, CacheManager.GetOrRetrieveUri(web));
        }

        [Fact]
        public async Task FailedDownloadIsNotServedLocally()
        {
            var missing = new Uri(server.BaseUri, "uri-missing.png");

            // The server does not have this file, so the awaited download throws. Afterwards the
            // synchronous lookup still gives the web address, and a null string gives null.
            await Assert.ThrowsAsync<HttpRequestException>(() => CacheManager.GetOrRetrieveUriAsync(missing));

            Assert.Equal(missing, CacheManager.GetOrRetrieveUri(missing));
            Assert.Null(CacheManager.GetOrRetrieveUri((string)null));
        }

        [Fact]
        public async Task ImageConverterUsesCacheOnlyWhenAskedAndAppxForRelativePaths()
        {
            var byParameter = server.Add("conv-param.png", new byte[] { 5 }).ToString();
            var byProperty = server.Add("conv-prop.png", new byte[] { 6 }).ToString();
            var plain = server.Add("conv-plain.png", new byte[] { 7 }).ToString();
            var converter = new StringToImageConverter();
            var caching = new StringToImageConverter { UseCache = true };
            // The converter returns a BitmapImage; its UriSource shows whether the cached local
            // copy or the web address was chosen.
            Func<StringToImageConverter, string, string, Uri> convert =
                (c, url, parameter) => ((BitmapImage)c.Convert(url, typeof(object), parameter, null)).UriSource;

            // Caching is turned on either by a "cache" parameter, in any letter case, or by
            // UseCache. The first conversion still gives the web address.
            Assert.Equal(new Uri(byParameter), convert(converter, byParameter, "cache"));
            Assert.Equal(new Uri(byProperty), convert(caching, byProperty, null));
            await WaitForDownload(new Uri(byParameter), () => convert(converter, byParameter, "Cache"));
            await WaitForDownload(new Uri(byProperty), () => convert(caching, byProperty, null));
            Assert.Equal(new byte[] { 5 }, File.ReadAllBytes(LocalPath(convert(converter, byParameter, "CACHE"))));

            Assert.Equal(new Uri(plain), convert(converter, plain, null));
            Assert.Equal(new Uri(byParameter), convert(converter, byParameter, "other"));
            Assert.Equal(new Uri("ms-appx:///Assets/logo.png"), convert(converter, "Assets/logo.png", "cache"));
            Assert.Null(converter.Convert(null, typeof(object), "cache", null));
            // The pause gives any stray background download time to reach the server before the
            // test checks that the plain image was never requested.
            await Task.Delay(200);
            Assert.Equal(0, server.Hits("conv-plain.png"));
        }
    }

    /// <summary>
    /// Defines a collection with no fixture. Its tests run apart from the "App" collection.
    /// </summary>
    [CollectionDefinition("UriCacheExpiry")]
    public class UriCacheExpiryCollection { }

    /// <summary>Runs beside the "App" collection from the start, since expired files go only after a two-minute wait.</summary>
    [Collection("UriCacheExpiry")]
    public class UriCacheExpiryTests : IDisposable
    {
        readonly TestServer server = new TestServer();

        public void Dispose() { server.Dispose(); }

        [Fact]
        public async Task ExpiredUriFileIsDeletedAfterStartupWaitAndNoLongerServed()
        {
            var old = server.Add("expiry-old.png", new byte[] { 1 });
            var fresh = server.Add("expiry-fresh.png", new byte[] { 2 });
            await CacheManager.GetOrRetrieveUriAsync(old);
            var oldPath = CacheManagerUriTests.LocalPath(CacheManager.GetOrRetrieveUri(old));
            // Setting the creation time 40 days back makes this file expired, while the fresh file
            // keeps the current time.
            File.SetCreationTime(oldPath, DateTime.Now.AddDays(-40));
            await CacheManager.GetOrRetrieveUriAsync(fresh);

            // Passes a larger limit of 180 to WaitUntil, so the test can outlast the cache's wait
            // before it deletes expired files.
            await Tree.WaitUntil(() => !File.Exists(oldPath), 180);

            // Once the file is gone, the old address is answered with the web address again, while
            // the fresh copy is still served locally.
            Assert.Equal(old, CacheManager.GetOrRetrieveUri(old));
            Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(CacheManagerUriTests.LocalPath(CacheManager.GetOrRetrieveUri(fresh))));
        }
    }
}
