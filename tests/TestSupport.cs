/*
 * Shared test support: the "App" collection gives each run a new app data folder, Tree walks the
 * visual tree and polls for conditions, and TestServer serves fixed pages over HTTP on loopback.
 * TestServer stores pages and request counts under the same lock, which its background serve loop
 * and the test thread both take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Xunit;

// The address cache's expiry test waits in a collection of its own, beside the others, from the start of the run.
[assembly: CollectionBehavior(MaxParallelThreads = 4)]

namespace Windows8Accelerator.Core.Xaml.Tests
{
    /// <summary>
    /// Everything that touches the stand-in's window, application or app data runs in this one collection,
    /// one test at a time; the app data root is a fresh folder for each test run.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection
    {
        /// <summary>
        /// The module initializer runs before any test code, so every run points
        /// WINDOWS_APPDATA_ROOT at a new folder in the temp directory named by a GUID.
        /// </summary>
        [ModuleInitializer]
        internal static void UseFreshAppData()
        {
            Environment.SetEnvironmentVariable("WINDOWS_APPDATA_ROOT",
                Path.Combine(Path.GetTempPath(), "w8a-tests-" + Guid.NewGuid().ToString("N")));
        }
    }

    public static class Tree
    {
        /// <summary>
        /// The walk is depth-first: each child is returned, then all of its descendants, before its
        /// next sibling.
        /// </summary>
        public static IEnumerable<DependencyObject> Descendants(DependencyObject root)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                yield return child;
                foreach (var descendant in Descendants(child)) yield return descendant;
            }
        }

        public static T Find<T>(DependencyObject root) where T : DependencyObject
        {
            return Descendants(root).OfType<T>().FirstOrDefault();
        }

        /// <summary>Waits until the condition holds, for work that finishes on another thread.</summary>
        public static async Task WaitUntil(Func<bool> condition, int seconds = 10)
        {
            // The condition is checked before the deadline, so one that comes true at the last
            // moment still succeeds, and checks repeat every 20 ms.
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException("The condition did not come true.");
                await Task.Delay(20);
            }
        }
    }

    /// <summary>Serves fixed pages from 127.0.0.1 and counts the requests of each path.</summary>
    public sealed class TestServer : IDisposable
    {
        readonly HttpListener _Listener = new HttpListener();
        readonly Dictionary<string, byte[]> _Pages = new Dictionary<string, byte[]>();
        readonly Dictionary<string, int> _Hits = new Dictionary<string, int>();

        public TestServer()
        {
            // Binding to port 0 lets the system choose a free port, which is released again so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = new Uri("http://127.0.0.1:" + port + "/");
            _Listener.Prefixes.Add(BaseUri.ToString());
            _Listener.Start();
            // Serve runs on the thread pool and answers requests until the listener closes.
            Task.Run(Serve);
        }

        public Uri BaseUri { get; private set; }

        public Uri Add(string path, string content) { return Add(path, Encoding.UTF8.GetBytes(content)); }

        public Uri Add(string path, byte[] content)
        {
            // Keys get a leading "/" so they match the request's AbsolutePath.
            lock (_Pages) _Pages["/" + path] = content;
            return new Uri(BaseUri, path);
        }

        /// <summary>
        /// A path that has never been requested returns 0.
        /// </summary>
        public int Hits(string path) { lock (_Pages) { int n; return _Hits.TryGetValue("/" + path, out n) ? n : 0; } }

        async Task Serve()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is closed, which ends the loop.
                try { context = await _Listener.GetContextAsync(); }
                catch (Exception) { return; }
                byte[] page;
                lock (_Pages)
                {
                    var path = context.Request.Url.AbsolutePath;
                    // Hits expects the path without its leading "/", hence Substring(1), and a
                    // request for an unknown path is counted too before it gets a 404.
                    _Hits[path] = Hits(path.Substring(1)) + 1;
                    _Pages.TryGetValue(path, out page);
                }
                context.Response.StatusCode = page == null ? 404 : 200;
                if (page != null)
                {
                    // Paths ending in ".png" are sent as image/png, and all others as UTF-8 HTML.
                    context.Response.ContentType = context.Request.Url.AbsolutePath.EndsWith(".png") ? "image/png" : "text/html; charset=utf-8";
                    await context.Response.OutputStream.WriteAsync(page, 0, page.Length);
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing the listener also ends the Serve loop.
        /// </summary>
        public void Dispose() { _Listener.Close(); }
    }
}
