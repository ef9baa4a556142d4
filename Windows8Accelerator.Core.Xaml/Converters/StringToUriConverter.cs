using System;
using Windows.UI.Xaml.Data;

namespace Windows8Accelerator.Core.Xaml.Converters
{
	public class StringToUriConverter : IValueConverter
	{
		#region Private methods

		private static Uri _baseUri = new Uri("ms-appx:///");

		#endregion Private methods

		#region Public Methods

		public object Convert(object value, Type targetType, object parameter, string language)
		{
			if (value == null)
				return null;

			string url = (string)value;
			if (url.ToUpper().Contains("HTTP://") || url.ToUpper().Contains("HTTPS://"))
				return new Uri(url);
			else
				return new Uri(_baseUri, url);
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			throw new NotImplementedException();
		}

		#endregion Public Methods
	}
}
