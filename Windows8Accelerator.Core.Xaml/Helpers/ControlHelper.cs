using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public static class ControlHelper
    {
        /// <summary>
        /// Nearest visual ancestor of type T, or null when there is none.
        /// </summary>
        public static T GetParentOf<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);

            return parent as T;
        }
    }
}
