/*
 * Tests HtmlHelper and its HtmlHelperBase instance: finding images and same-host links in markup,
 * resolving relative addresses, loading pages from a TestServer, converting markup to text, and
 * preloading images into CacheManager's web-address cache.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Windows8Accelerator.Core.Xaml.Caching;
using Windows8Accelerator.Core.Xaml.Helpers;
using Windows8Accelerator.Core.Xaml.Html;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class HtmlHelperTests
    {
        static readonly Uri Base = new Uri("http://h.test/dir/page.html");

        [Fact]
        public void GetImagesFromHtmlFindsNestedImagesWithAbsoluteSourceAndAlt()
        {
            // "a.png" is resolved against the page's folder, and "/img/b.png" against the host
            // root. An image without alt text gets a null AlternateText.
            var images = HtmlHelper.GetImagesFromHtml("<div><img src=\"a.png\" alt=\"A\"><p><span><img src=\"/img/b.png\"></span></p></div>", Base);
            Assert.Equal(new[] { "http://h.test/dir/a.png", "http://h.test/img/b.png" }, images.Select(i => i.ImageSource));
            Assert.Equal(new[] { "A", null }, images.Select(i => i.AlternateText));
        }

        [Fact]
        public void GetImagesFromHtmlSkipsImagesWithoutSourceKeepsAbsoluteOnesAndReadsEncodedMarkup()
        {
            // Upper-case tags and attributes are matched, and an image without a source is
            // dropped. Entity-encoded markup is decoded, so the image inside it is found too.
            var images = HtmlHelper.GetImagesFromHtml("<IMG alt=\"none\"><IMG SRC=\"http://other.test/x.png\">&lt;img src=&quot;e.png&quot;&gt;", Base);
            Assert.Equal(new[] { "http://other.test/x.png", "http://h.test/dir/e.png" }, images.Select(i => i.ImageSource));
        }

        [Fact]
        public async Task GetImagesFromWebPageAsyncReadsServedPage()
        {
            using (var server = new TestServer())
            {
                var page = server.Add("dir/p.html", "<html><body><p><img src=\"i.png\" alt=\"I\"></p></body></html>");
                var image = Assert.Single(await HtmlHelper.GetImagesFromWebPageAsync(page));
                // The relative source is resolved against the served page's folder, "dir/".
                Assert.Equal(server.BaseUri + "dir/i.png", image.ImageSource);
                Assert.Equal("I", image.AlternateText);
            }
        }

        [Fact]
        public async Task GetPagesFromWebPageAsyncListsSameHostLinksOnceInOrder()
        {
            using (var server = new TestServer())
            {
                var index = server.Add("index.html", "<div><a href=\"b.html\">B</a><p><a href=\"/a.html\">A</a></p><a href=\"pic.jpg\">pic</a>" +
                    "<a href=\"index.html\">home</a><a href=\"b.html\">again</a><a href=\"http://other.test/c.html\">C</a></div>");
                // Links are kept in order and listed once. The image link, the link back to the
                // page itself and the link to another host are dropped. With false, no page is
                // downloaded, so Content stays null and b.html is never requested.
                var pages = await HtmlHelper.GetPagesFromWebPageAsync(index, false);
                Assert.Equal(new[] { server.BaseUri + "b.html", server.BaseUri + "a.html" }, pages.Select(p => p.PageSource));
                Assert.Equal(new[] { "B", "A" }, pages.Select(p => p.Title));
                Assert.Null(pages[0].Content);
                Assert.Equal(0, server.Hits("b.html"));
            }
        }

        [Fact]
        public async Task GetPagesFromHtmlAppliesRulesToEveryLinkForm()
        {
            // Only the absolute c.html link survives. The others have no href, point back to the
            // base with a fragment, end in an image extension written in capitals, use an invalid
            // port, or repeat c.html in relative form.
            var html = "<a name=\"x\">no href</a><a href=\"#top\">base with fragment</a><a href=\"Photo.PNG\">upper image</a><a href=\"http://h.test:99999/\">bad</a>" +
                "<a href=\"http://h.test/dir/c.html\">C</a><a href=\"c.html\">same again</a>";
            var pages = await HtmlHelper.GetPagesFromWebPageAsync(html, Base, false);
            var page = Assert.Single(pages);
            Assert.Equal("http://h.test/dir/c.html", page.PageSource);
            Assert.Equal("C", page.Title);
        }

        [Fact]
        public async Task GetPagesFromHtmlWithLoadContentFillsEachPage()
        {
            using (var server = new TestServer())
            {
                server.Add("a.html", "<html><head><title>Page &amp; A</title></head><body><p><img src=\"x.png\" alt=\"X\"></p></body></html>");
                server.Add("b.html", "<p>untitled</p>");
                var pages = await HtmlHelper.GetPagesFromWebPageAsync("<a href=\"a.html\">Link A</a><a href=\"b.html\">Link B</a>", server.BaseUri, true);
                // When content is loaded, the title comes from the page's title element with
                // entities decoded. Without one, the link text is kept. Content holds the raw
                // markup, and each page gets its own images.
                Assert.Equal(new[] { "Page & A", "Link B" }, pages.Select(p => p.Title));
                Assert.Contains("<title>Page &amp; A</title>", pages[0].Content);
                Assert.Equal("<p>untitled</p>", pages[1].Content);
                var image = Assert.Single(pages[0].Images);
                Assert.Equal(server.BaseUri + "x.png", image.ImageSource);
                Assert.Equal("X", image.AlternateText);
                Assert.Empty(pages[1].Images);
            }
        }

        [Fact]
        public async Task LoadHtmlPageAsyncOnSilentAddressLeavesPageUnchanged()
        {
            // Binding to port 0 takes a free port, and stopping at once leaves nothing listening
            // on it, so the later request fails.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var page = new HtmlPage { PageSource = "http://127.0.0.1:" + port + "/x.html", Title = "T" };
            // When loading fails, the same page object comes back with its title, content and
            // images unchanged.
            Assert.Same(page, await HtmlHelper.LoadHtmlPageAsync(page));
            Assert.Equal("T", page.Title);
            Assert.Null(page.Content);
            Assert.Null(page.Images);
        }

        [Fact]
        public void ConvertToTextGivesTextThroughHelperAndInstance()
        {
            var html = "<p> Hello <b>World</b> &amp; co </p>";
            // Tags are removed, entities are decoded and the ends are trimmed. The instance is an
            // HtmlHelperAccelerator that gives the same text, returns null for null and an empty
            // string for an empty string.
            Assert.Equal("Hello World & co", HtmlHelper.ConvertToText(html));
            Assert.IsType<HtmlHelperAccelerator>(HtmlHelperBase.Instance);
            Assert.Equal("Hello World & co", HtmlHelperBase.Instance.ConvertToText(html));
            Assert.Null(HtmlHelperBase.Instance.ConvertToText(null));
            Assert.Equal("", HtmlHelperBase.Instance.ConvertToText(""));
            // Block elements end up on separate lines joined by CRLF, while inline tags such as b
            // stay on the same line.
            Assert.Equal(new[] { "News", "One day", "Two" },
                HtmlHelper.ConvertToText("<h1>News</h1>\n<p>One <b>day</b></p><p>Two</p>").Split(new[] { "\r\n" }, StringSplitOptions.None));
        }

        [Theory]
        [InlineData("http://other.test/x.png?a=1", "http://other.test/x.png?a=1")]
        [InlineData("../up.png", "http://h.test/up.png")]
        public void AdjustUrlKeepsAbsoluteAndResolvesRelative(string url, string expected)
        {
            // Both entry points agree. An absolute address keeps its query, and "../" climbs out
            // of "dir".
            Assert.Equal(expected, HtmlHelper.AdjustUrl(url, Base));
            Assert.Equal(expected, HtmlHelperBase.AdjustUrl(url, Base));
        }

        [Fact]
        public async Task PreLoadHtmlImagesAsyncFetchesEachImageIntoCache()
        {
            using (var server = new TestServer())
            {
                var a = server.Add("pre/a.png", new byte[] { 1, 2 });
                var b = server.Add("pre/b.png", new byte[] { 3 });
                await HtmlHelper.PreLoadHtmlImagesAsync("<p><img src=\"" + a + "\"><span><img src=\"" + b + "\"></span></p>");
                // Each image is requested exactly once, and the local copy is then served in place
                // of its address.
                await Tree.WaitUntil(() => server.Hits("pre/a.png") == 1 && server.Hits("pre/b.png") == 1);
                await Tree.WaitUntil(() => CacheManager.GetOrRetrieveUri(a).Scheme == "ms-appdata");
            }
        }

        [Fact]
        public async Task PreLoadHtmlImagesAsyncSkipsBadSourcesAndReadsEncodedMarkup()
        {
            using (var server = new TestServer())
            {
                var a = server.Add("bad/a.png", new byte[] { 1 });
                // The relative source, the malformed address and the image without a source must
                // not stop the call, and the image inside the encoded markup is still fetched.
                await HtmlHelperBase.Instance.PreLoadHtmlImagesAsync("<img src=\"rel.png\"><img src=\"http://[bad\"><img>&lt;img src=&quot;" + a + "&quot;&gt;");
                await Tree.WaitUntil(() => server.Hits("bad/a.png") == 1);
            }
        }
    }
}
