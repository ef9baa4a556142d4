/*
 * A page's source, title, content and list of images, all plain settable properties.
 */
using System.Collections.Generic;

namespace Windows8Accelerator.Core.Xaml.Html
{
    public class HtmlPage
    {
        public string PageSource { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public List<HtmlImage> Images { get; set; }
    }
}
