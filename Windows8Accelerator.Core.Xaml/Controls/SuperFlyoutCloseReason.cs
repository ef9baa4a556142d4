/*
 * Reasons a flyout closed: back button, light dismissal or other.
 */
namespace Windows8Accelerator.Core.Xaml.Controls
{
    public enum SuperFlyoutCloseReason
    {
        BackButton,
        LightDismissal,
        Other,
    }
}
