/*
 * Collects images and links from HTML, either fetched from a URI with HtmlAgilityPack's HtmlWeb or
 * given as a string, by recursive walks over the parsed node tree. Each walker looks only at
 * document and element nodes, and it does not descend into a matching tag (img, a, title), so
 * matches nested inside a match are never reached. Relative addresses are resolved against a base
 * Uri through AdjustUrl. Link collection can also load each linked page through LoadHtmlPageAsync,
 * which fills that page's content, title and images in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Windows8Accelerator.Core.Xaml.Caching;
using Windows8Accelerator.Core.Xaml.Html;
using HtmlAgilityPack;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public static class HtmlHelper
    {
        /// <summary>
        /// Each img src is passed to the cache exactly as written in the markup; it is not resolved
        /// against any base address.
        /// </summary>
        public static async Task PreLoadHtmlImagesAsync(string html)
        {
            // Entities are decoded before parsing, so encoded markup such as "&lt;img&gt;" is
            // treated as real tags.
            html = WebUtility.HtmlDecode(html);
            var htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(html);
            VisitPreLoadHtmlImages(htmlDoc.DocumentNode);
        }

        /// <summary>
        /// An img with a src is not descended into, but every other element is. Text and comment
        /// nodes fall through the switch and are ignored.
        /// </summary>
        static private void VisitPreLoadHtmlImages(HtmlNode htmlNode)
        {
            switch (htmlNode.NodeType)
            {
                case HtmlNodeType.Document:
                case HtmlNodeType.Element:
                    {
                        string name = htmlNode.Name.ToLower();
                        if (name.Equals("img") 
                            && htmlNode.Attributes.Contains("src"))
                        {
                            string url = htmlNode.Attributes["src"].Value;
                            // Any exception from the cache lookup for one address is discarded, so
                            // the remaining images are still visited.
                            try
                            {
                                CacheManager.GetOrRetrieveUri(url);
                            }
                            catch
                            {

                            }
                        }
                        else
                            foreach (HtmlNode node in htmlNode.ChildNodes)
                            {
                                VisitPreLoadHtmlImages(node);
                            }
                    }
                    break;
            }
        }

        /// <summary>
        /// Downloads the page as UTF-8 with an empty credential, then resolves each image address
        /// against the page's own uri.
        /// </summary>
        public static async Task<List<HtmlImage>> GetImagesFromWebPageAsync(Uri uri)
        {
            var images = new List<HtmlImage>();
            HtmlWeb web = new HtmlWeb();
            var htmlDoc = await web.LoadFromWebAsync(uri, Encoding.UTF8, new NetworkCredential());
            VisitGetHtmlImages(htmlDoc.DocumentNode, images, uri);
            return images;
        }

        /// <summary>
        /// Images are appended to result in document order. An img without a src is treated like
        /// any other element and its children are walked.
        /// </summary>
        static private void VisitGetHtmlImages(HtmlNode htmlNode,List<HtmlImage> result,Uri baseUri)
        {
            switch (htmlNode.NodeType)
            {
                case HtmlNodeType.Document:
                case HtmlNodeType.Element:
                {
                        string name = htmlNode.Name.ToLower();
                        if (name.Equals("img") && htmlNode.Attributes.Contains("src"))
                        {
                            var image = new HtmlImage()
                            {
                                ImageSource = AdjustUrl(htmlNode.Attributes["src"].Value,baseUri)
                            };
                            // Without an alt attribute, AlternateText keeps its default value.
                            if (htmlNode.Attributes.Contains("alt"))
                                image.AlternateText = htmlNode.Attributes["alt"].Value;
                            result.Add(image);
                        }
                        else
                            foreach (HtmlNode node in htmlNode.ChildNodes)
                            {
                                VisitGetHtmlImages(node, result, baseUri);
                            }
                }
                    break;
            }
        }

        public static string AdjustUrl(string url, Uri baseUri)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                return url;
            else
                return new Uri(baseUri, url).OriginalString;
        }

        public static List<HtmlImage> GetImagesFromHtml(string html, Uri baseUri)
        {
            // Decodes entities before parsing, as PreLoadHtmlImagesAsync does.
            html = WebUtility.HtmlDecode(html);
            var images = new List<HtmlImage>();
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            VisitGetHtmlImages(doc.DocumentNode, images, baseUri);
            return images;
        }

        /// <summary>
        /// The fetched page's uri serves as the base for resolving links, filtering hosts and
        /// excluding self-links.
        /// </summary>
        public static async Task<List<HtmlPage>> GetPagesFromWebPageAsync(Uri uri,bool loadContent)
        {
            var result = new List<HtmlPage>();
            HtmlWeb web = new HtmlWeb();
            var htmlDoc = await web.LoadFromWebAsync(uri, Encoding.UTF8, new NetworkCredential());
            await VisitGetHtmlPagesAsync(htmlDoc.DocumentNode, result, uri, loadContent);
            return result;
        }

        /// <summary>
        /// These suffixes are matched against the end of the lowercased absolute address.
        /// "photo.JPG" is therefore excluded, but "photo.jpg?w=1" is not, because it does not end
        /// with the suffix.
        /// </summary>
        static private string[] ExcludePageExtension = new string[]
        {
            ".jpg",".png",".gif",".jpeg",".svg",
        };

        static private async Task VisitGetHtmlPagesAsync(HtmlNode htmlNode, 
            List<HtmlPage> result, Uri baseUri, bool loadContent, bool externalPages = false)
        {
            switch (htmlNode.NodeType)
            {
                case HtmlNodeType.Document:
                case HtmlNodeType.Element:
                    {
                        string name = htmlNode.Name.ToLower();
                        if (name.Equals("a")
                            && htmlNode.Attributes.Contains("href"))
                        {
                            // An unparsable href skips this link, as a failure in the try below does.
                            string pageSource;
                            try { pageSource = AdjustUrl(htmlNode.Attributes["href"].Value, baseUri); }
                            catch (UriFormatException) { break; }
                            string lowerPageSource = pageSource.ToLower();
                            // Inside the switch, break leaves the whole case, so the link is
                            // dropped and its children are not visited.
                            if (ExcludePageExtension.Any(i => lowerPageSource.EndsWith(i)))
                                break;
                            // Unless externalPages is set, only links on the same host as baseUri
                            // are kept.
                            if(!externalPages)
                                if(!new Uri(pageSource).Host.Equals(baseUri.Host))
                                    break;
                            // Uri equality ignores the fragment, so "page#top" on "page" counts as
                            // the page itself and is skipped.
                            if (new Uri(pageSource).Equals(baseUri))
                                break;
                            // Duplicates are detected by exact string. "page?a" and "Page?a" or
                            // "x#1" and "x#2" therefore count as different pages.
                            if (result.Any(r => object.Equals(r.PageSource, pageSource)))
                                break;
                            // Any exception while building or loading the page discards only this
                            // link. The title starts as the anchor's decoded text.
                            try
                            {
                                var htmlPage = new HtmlPage()
                                {
                                    PageSource = pageSource,
                                    Title = WebUtility.HtmlDecode(htmlNode.InnerText)
                                };
                                if (loadContent)
                                    await LoadHtmlPageAsync(htmlPage);
                                result.Add(htmlPage);
                            }
                            catch
                            { }
                        }
                        else
                            foreach (HtmlNode node in htmlNode.ChildNodes)
                            {
                                // Children are awaited one at a time, so with loadContent the
                                // linked pages are downloaded sequentially in document order.
                                await VisitGetHtmlPagesAsync(node, result, baseUri, loadContent, false);
                            }
                    }
                    break;
            }
        }

        /// <summary>
        /// Mutates and returns the same instance. Each part has its own try, so a failed content,
        /// title or image step does not stop the others. An invalid PageSource or a failed download
        /// leaves the page unchanged.
        /// </summary>
        public static async Task<HtmlPage> LoadHtmlPageAsync(HtmlPage htmlPage)
        {
            try
            {
                var uri = new Uri(htmlPage.PageSource);
                HtmlWeb web = new HtmlWeb();
                var browserPage = await web.LoadFromWebAsync(uri, Encoding.UTF8, new NetworkCredential());
                try
                {
                    htmlPage.Content = browserPage.DocumentNode.InnerHtml;
                }
                catch
                {
                }
                try
                {
                    string title = htmlPage.Title;
                    // The title enters holding the current value, which is the anchor text when
                    // the page came from the link walker. It stays that way if the page has no
                    // title element. If there are several title elements, the last one in document
                    // order wins.
                    VisitGetHtmlTitle(browserPage.DocumentNode, ref title);
                    htmlPage.Title = WebUtility.HtmlDecode(title);
                }
                catch
                {
                }
                try
                {
                    // Images are appended to any existing list, resolved against the loaded page's
                    // own address.
                    if (htmlPage.Images == null)
                        htmlPage.Images = new List<HtmlImage>();
                    VisitGetHtmlImages(browserPage.DocumentNode, htmlPage.Images, uri);
                }
                catch
                {
                }
            }
            catch
            {
            }
            return htmlPage;
        }

        /// <summary>
        /// Keeps assigning on every title element it reaches instead of stopping at the first, and
        /// it does not descend into a title element.
        /// </summary>
        static private void VisitGetHtmlTitle(HtmlNode htmlNode, ref string title)
        {
            switch (htmlNode.NodeType)
            {
                case HtmlNodeType.Document:
                case HtmlNodeType.Element:
                    {
                        string name = htmlNode.Name.ToLower();
                        if (name.Equals("title"))
                        {
                            title = htmlNode.InnerText;
                        }
                        else
                            foreach (HtmlNode node in htmlNode.ChildNodes)
                            {
                                VisitGetHtmlTitle(node, ref title);
                            }
                    }
                    break;
            }
        }

        /// <summary>
        /// Works like the URI overload, but on given markup. baseUri only resolves addresses,
        /// filters hosts and excludes self-links; no page is fetched for it.
        /// </summary>
        public static async Task<List<HtmlPage>> GetPagesFromWebPageAsync(string html, Uri baseUri, bool loadContent)
        {
            html = WebUtility.HtmlDecode(html);
            var result = new List<HtmlPage>();
            var htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(html);
            await VisitGetHtmlPagesAsync(htmlDoc.DocumentNode, result, baseUri, loadContent);
            return result;
        }

        public static string ConvertToText(string html)
        {
            // Null or empty input is returned unchanged. Otherwise the markup is converted with
            // the platform's Windows.Data.Html.HtmlUtilities and the result is trimmed.
            if (string.IsNullOrEmpty(html))
                return html;
            return Windows.Data.Html.HtmlUtilities.ConvertToText(html).Trim();
        }
    }
}
