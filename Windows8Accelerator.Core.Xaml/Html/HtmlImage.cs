/*
 * An image's source address and alternate text, as plain strings.
 */
namespace Windows8Accelerator.Core.Xaml.Html
{
    public class HtmlImage
    {
        public string ImageSource { get; set; }

        public string AlternateText { get; set; }
    }
}
