/*
 * Caches downloaded URI content and arbitrary objects, both in in-memory dictionaries and as files
 * in local storage. URI lookups return a local ms-appdata URI when the key is known; otherwise
 * they return the original URI while a download stores the bytes for later calls. Object lookups
 * combine GetAsync (memory, then file) with UpdateAsync (runs the caller's retrieval function,
 * saves a binary file, updates memory). Every key passes through FixCacheKey first, so memory keys
 * and file names match. The static constructor loads the known URI keys from existing files and
 * later deletes files older than CacheExpiration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows8Accelerator.Core.Xaml.Storage;

namespace Windows8Accelerator.Core.Xaml.Caching
{
	public static class CacheManager
	{
		const string CACHE_FOLDER = "__cache__";
		const string URI_CACHE_FOLDER = "__uricache__";
		const string CACHE_EXTENSION = ".bin";

		/// <summary>
		/// Files whose creation date is older than now minus this value are deleted by cleanup; set
		/// to 30 days in the static constructor.
		/// </summary>
		public static TimeSpan CacheExpiration { get; set; }

		static CacheManager() {
			CacheExpiration = new TimeSpan(30, 0, 0, 0);

			InitializeAsync();
		}

		/// <summary>
		/// Not awaited by the constructor, so URI keys may still be loading while the first calls
		/// arrive; only key presence matters, so values are null.
		/// </summary>
		private static async void InitializeAsync() {
			var cleanupDelay = new TimeSpan(0, 2, 0);

			var uriCacheFiles = 
				await StorageHelperBase.Instance.GetFilesAsync(URI_CACHE_FOLDER, StorageLocation.Local);

			foreach(var uriCacheFile in uriCacheFiles) {
				MemoryUriCache[uriCacheFile.Name] = null;
			}

			// Cleanup of old files starts two minutes after startup.
			await Task.Delay(cleanupDelay);

			await DeleteOldFiles(URI_CACHE_FOLDER, StorageLocation.Local);
			await DeleteOldFiles(CACHE_FOLDER, StorageLocation.Local);
		}

		/// <summary>
		/// With the 30-day default, a file created 31 days ago is removed from MemoryUriCache by
		/// name and then deleted.
		/// </summary>
		private static async Task DeleteOldFiles(string directory, StorageLocation location) {
			DateTime oldestDate = DateTime.Now - CacheManager.CacheExpiration;

			var files = await StorageHelperBase.Instance.GetFilesAsync(directory, location);

			foreach (var file in files) {
				if (file.DateCreated < oldestDate) {
					MemoryUriCache.Remove(file.Name);

					await StorageHelperBase.Instance.DeleteFilesAsync(file.Path, StorageLocation.External);
				}
			}
		}

		static Dictionary<string, CachedObject> MemoryCache = new Dictionary<string, CachedObject>();
		static Dictionary<string, object> MemoryUriCache = new Dictionary<string, object>();

		public static Uri GetOrRetrieveUri(string url) {
			if (string.IsNullOrEmpty(url)) return null;
			return GetOrRetrieveUri(new Uri(url));
		}

		/// <summary>
		/// On a miss the download is started but not awaited, so this call gets the remote URI and
		/// a later call gets the local copy.
		/// </summary>
		public static Uri GetOrRetrieveUri(Uri uri) {
			var cacheKey = FixCacheKey(uri.ToString());

			if (MemoryUriCache.ContainsKey(cacheKey)) {
				return new Uri(string.Format("ms-appdata:///local/{0}/{1}", URI_CACHE_FOLDER, cacheKey));
			} else {
				RetrieveUriAsync(uri, cacheKey);

				return uri;
			}
		}

		public static async Task<Uri> GetOrRetrieveUriAsync(string url) {
			return await GetOrRetrieveUriAsync(new Uri(url));
		}

		/// <summary>
		/// Awaits the download, yet still returns the original URI on this call.
		/// </summary>
		public static async Task<Uri> GetOrRetrieveUriAsync(Uri uri) {
			var cacheKey = FixCacheKey(uri.ToString());

			if (MemoryUriCache.ContainsKey(cacheKey)) {
				return new Uri(string.Format("ms-appdata:///local/{0}/{1}", URI_CACHE_FOLDER, cacheKey));
			} else {
				await RetrieveUriAsync(uri, cacheKey);

				return uri;
			}
		}

		/// <summary>
		/// Replaces characters not allowed in file names with '+', keeps at most the last 100
		/// characters and appends a base-31 hash of the whole sanitized string, so long keys with
		/// the same tail still differ. Example: "a:b" becomes "a+b", hash ((97*31)+43)*31+98 =
		/// 94648, key "a+b94648".
		/// </summary>
		private static string FixCacheKey(string key) {
			key = Regex.Replace(key, @"(\\|/|:|\?|\*|""|<|>|\|)", "+");

			key =
				key.Substring(Math.Max(key.Length - 100, 0))
				+ key.Aggregate(0, (hash, c) => unchecked(hash * 31 + c)).ToString();

			return key;
		}

		private static async Task RetrieveUriAsync(Uri uri, string cacheKey) {
			using (var client = new System.Net.Http.HttpClient()) {
				var data = await client.GetByteArrayAsync(uri);

				using (var stream = await StorageHelperBase.Instance.OpenFileWriteAsync(System.IO.Path.Combine(URI_CACHE_FOLDER, cacheKey), StorageLocation.Local, true)) {
					// Truncates any earlier file so a shorter download leaves no old trailing
					// bytes.
					stream.SetLength(0);
					await stream.WriteAsync(data, 0, data.Length);
				}
			}

			// The key is recorded only after the file is written and closed.
			MemoryUriCache[cacheKey] = null;
		}

		/// <summary>
		/// A null retrieval yields Error origin, and exceptions from retrieval or saving are
		/// returned inside the result instead of thrown; memory is updated only after the file save
		/// completes.
		/// </summary>
		public static async Task<CachedObject<T>> UpdateAsync<T>(string cacheKey, Func<Task<T>> retrieveFunction) where T: class {
			CachedObject<T> result = null;

			try {
				cacheKey = FixCacheKey(cacheKey);

				var retrievedObject = await retrieveFunction();

				if(retrievedObject != null) {
					var cachedObject = 
						new CachedObject() {
							CacheDate = DateTime.Now,
							Object = retrievedObject
						};

					await ObjectPersister.SaveAsync(
						System.IO.Path.Combine(CACHE_FOLDER, cacheKey) + CACHE_EXTENSION, 
						StorageLocation.Local,
						cachedObject, ObjectPersisterFormat.Binary);

				  if(cachedObject != null) {
						lock (MemoryCache) {
							MemoryCache[cacheKey] = cachedObject;
						}

						result = new CachedObject<T>(cachedObject, ObjectOrigin.RetrievalFunction);
				  }
				} else {
					result = new CachedObject<T>(ObjectOrigin.Error);
				}
			} catch (Exception e) {
				result = new CachedObject<T>(e);
			}

			return result;
		}

		/// <summary>
		/// Both tasks start at once and neither is awaited here, so a caller can show the cached
		/// value before the fresh one arrives.
		/// </summary>
		public static GetAndRetrieveResult<T> GetAndRetrieveAsync<T>(string cacheKey, Func<Task<T>> retrieveFunction, TimeSpan? maxAge = null) where T: class {
			var result = new GetAndRetrieveResult<T>() {
				CachedObjectTask = GetAsync<T>(cacheKey),
				RetrievedObjectTask = GetOrRetrieveAsync(cacheKey, retrieveFunction, maxAge)
			};

			return result;
		}

		public static async Task<CachedObject<T>> GetAsync<T>(string cacheKey) where T: class {
			CachedObject<T> result = null;

			try {
				CachedObject cachedObject;

				cacheKey = FixCacheKey(cacheKey);

				lock (MemoryCache) {
					if (MemoryCache.ContainsKey(cacheKey))
						result = new CachedObject<T>(MemoryCache[cacheKey], ObjectOrigin.MemoryCache);
				}

				// The file is read even after a memory hit; a loaded file replaces the memory
				// entry and sets FileCache origin, and a failed read is ignored, keeping the
				// memory result.
				try {
					cachedObject =
						await ObjectPersister.LoadAsync<CachedObject>(System.IO.Path.Combine(CACHE_FOLDER, cacheKey) + CACHE_EXTENSION, 
							StorageLocation.Local, ObjectPersisterFormat.Binary);

					if(cachedObject != null) {
						lock (MemoryCache) {
							MemoryCache[cacheKey] = cachedObject;
						}
						result = new CachedObject<T>(cachedObject, ObjectOrigin.FileCache);
					}
				}
				catch (Exception) {
				}
			} catch (Exception e) {
				result = new CachedObject<T>(e);
			}

			if (result == null) {
				result = new CachedObject<T>(ObjectOrigin.NotFound);
			}

			return result;
		}

		public static async Task ClearAsync(string cacheKey) {
			cacheKey = FixCacheKey(cacheKey);

			lock (MemoryCache) {
				if (MemoryCache.ContainsKey(cacheKey))
					MemoryCache.Remove(cacheKey);
			}

			try {
				await ObjectPersister.DeleteAsync(System.IO.Path.Combine(CACHE_FOLDER, cacheKey) + CACHE_EXTENSION, StorageLocation.Local);
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Error and NotFound results always trigger UpdateAsync; with maxAge of one hour, an entry
		/// cached two hours ago is refreshed.
		/// </summary>
		public static async Task<CachedObject<T>> GetOrRetrieveAsync<T>(string cacheKey, Func<Task<T>> retrieveFunction, TimeSpan? maxAge = null) where T: class {
			CachedObject<T> result;

			try {
				var cached = await GetAsync<T>(cacheKey);

				var isValid =
					(cached.Origin == ObjectOrigin.FileCache || cached.Origin == ObjectOrigin.MemoryCache)
					&& (!maxAge.HasValue || (DateTime.Now - cached.CacheDate < maxAge));

				if (!isValid) {
					cached = await UpdateAsync(cacheKey, retrieveFunction);
				}

				result = cached;
			} catch (Exception e) {
				result = new CachedObject<T>(e);
			}

			return result;
		}
	}
}
