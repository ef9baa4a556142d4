using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Windows8Accelerator.Core.Xaml.Converters
{
    /// <summary>
    /// Value converter that translates a non-empty string to <see cref="Visibility.Visible"/> and
    /// a null or empty one to <see cref="Visibility.Collapsed"/>.
    /// </summary>
    public class StringLengthToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            bool invert = false;

            if (parameter is string)
                bool.TryParse((string)parameter, out invert);

            // Values that are not strings count as empty.
            bool isNullOrEmpty = String.IsNullOrEmpty(value as string);

            // With "true" as the parameter, empty text shows Visible and non-empty Collapsed.
            if (invert)
                isNullOrEmpty = !isNullOrEmpty;

            return isNullOrEmpty ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value;
        }
    }
}
