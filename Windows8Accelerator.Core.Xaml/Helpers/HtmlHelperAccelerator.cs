/*
 * Implements HtmlHelperBase by passing each call straight through to the static HtmlHelper
 * methods.
 */
using System.Threading.Tasks;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public class HtmlHelperAccelerator : HtmlHelperBase
    {
        public override string ConvertToText(string html)
        {
            return HtmlHelper.ConvertToText(html);
        }

        public override Task PreLoadHtmlImagesAsync(string html)
        {
            return HtmlHelper.PreLoadHtmlImagesAsync(html);
        }
    }
}
