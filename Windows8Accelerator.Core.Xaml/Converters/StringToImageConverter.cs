using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using Windows8Accelerator.Core.Xaml.Caching;
using System;
using System.Linq;
using System.Net.Http;

namespace Windows8Accelerator.Core.Xaml.Converters
{
	/// <summary>
	/// Converter to convert a string to an instance of <see cref="BitmapImage"/>.
	/// 
	/// This supplies the image control's <see cref="Image.Source"/> property, and automatically
	/// sets the base uri.
	/// </summary>
	public class StringToImageConverter : IValueConverter
	{
		#region Private methods

		private static Uri _baseUri = new Uri("ms-appx:///");

		#endregion Private methods
		bool useCache = false;
		public bool UseCache
		{
			get { return this.useCache; }
			set { this.useCache = value; }
		}
		#region Public methods

		public object Convert(object value, Type targetType, object parameter, string language)
		{
			if (value == null)
				return null;

			// Only strings are accepted; any other type makes the cast throw.
			string url = (string)value;

			Uri uri;

			if (url.ToUpper().Contains("HTTP://") || url.ToUpper().Contains("HTTPS://"))
			{
				uri = new Uri(url);

				// Caching is on when UseCache is set or the parameter is "cache" in any case, and
				// applies only to web addresses.
				if (UseCache || (parameter is string && ((string)parameter).ToUpper().Equals("CACHE")))
				{
					uri = CacheManager.GetOrRetrieveUri(uri);
				}
			}
			else
			{
				uri = new Uri(_baseUri, url);
			}

			return new BitmapImage(uri);
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			throw new NotImplementedException();
		}

		#endregion Public methods
	}
}
