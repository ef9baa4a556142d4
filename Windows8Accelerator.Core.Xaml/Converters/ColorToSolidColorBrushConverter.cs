using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows8Accelerator.Core.Xaml.Helpers;

namespace Windows8Accelerator.Core.Xaml.Converters
{
	public class ColorToSolidColorBrushConverter : IValueConverter
	{
		#region Public members

		public object Convert(object value, Type targetType, object parameter, string language)
		{
			// A string is turned into a colour first, so it never reaches the fallback below.
			if (value is string)
				value = ColorHelperEx.StringToColor((string)value);

			// Fallback order, for a value that is no Color: the parameter as a colour string, then
			// as a Color, then black.
			if (!(value is Color))
			{
				if (parameter is string)
					value = ColorHelperEx.StringToColor((string)parameter);
				else if (parameter is Color)
					value = parameter;
				else
					value = Colors.Black;
			}

			return new SolidColorBrush((Color)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			throw new NotImplementedException();
		}

		#endregion Public members
	}
}
