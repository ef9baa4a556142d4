/*
 * View states the app window can be in, as the helper reports them.
 */
namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public enum ApplicationViewMode
    {
        FilledView,
        FullScreenView,
        FullScreenPortraitView,
        CompactView,
    }
}
