/*
 * Formats a bound value using the converter parameter as a composite format string, returning the
 * value as is when there is no parameter.
 */
using System;
using Windows.UI.Xaml.Data;

namespace Windows8Accelerator.Core.Xaml.Converters
{
    public class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (parameter == null)
            {
                return value;
            }
            else if (value == null)
            {
                return String.Empty;
            }

            // The parameter must be a string: "Total: {0}" with value 5 gives "Total: 5".
            return String.Format((String)parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value;
        }
    }
}
