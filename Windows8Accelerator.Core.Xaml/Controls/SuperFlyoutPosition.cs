/*
 * Where a flyout appears: on the right or centred.
 */
namespace Windows8Accelerator.Core.Xaml.Controls
{
    public enum SuperFlyoutPosition
    {
        Right,
        Center,
    }
}
