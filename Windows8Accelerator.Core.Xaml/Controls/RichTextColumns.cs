using Windows.UI.Xaml.Controls;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// Panel part of the SuperRichTextBlock template that holds the rich text block.
    /// </summary>
    public class RichTextColumns : Panel
    {
    }
}
