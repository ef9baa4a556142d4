using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Windows8Accelerator.Core.Xaml.Converters
{
	/// <summary>
	/// Value converter that translates true to <see cref="Visibility.Visible"/> and false to
	/// <see cref="Visibility.Collapsed"/>.
	/// </summary>
	public sealed class BooleanToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Converts from a bool value to a <see cref="Visibility" /> value.
		/// </summary>
		/// <remarks>
		/// A <paramref name="value" /> that isn't a bool is treated as false.
		/// </remarks>
		/// <param name="value">The value to convert to a <see cref="Visibility" />.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">
		/// A string parsed as a bool; when true, the result is inverted.
		/// </param>
		/// <param name="language">Not used.</param>
		/// <returns>The value converted to a <see cref="Visibility" />.</returns>
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			// Only a parameter string that parses as "true", with any letter case, inverts the
			// result; anything else leaves it as is.
			bool invert = false;

			if (parameter is string)
				bool.TryParse((string)parameter, out invert);

			// Null or a non-bool value counts as false, giving Collapsed, or Visible when
			// inverted.
			bool boolValue = value is bool && (bool)value;

			if (invert)
				boolValue = !boolValue;

			return boolValue ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Converts from a <see cref="Visibility" /> value to a bool value.
		/// </summary>
		/// <param name="value">
		/// The <see cref="Visibility" /> value to convert.
		/// </param>
		/// <param name="targetType">
		/// The type metadata requested. Not used.
		/// </param>
		/// <param name="parameter">
		/// Not used.
		/// </param>
		/// <param name="language">
		/// An optional culture identifier. Not used.
		/// </param>
		/// <returns>True if value is <see cref="Visibility.Visible" />.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			// The parameter is ignored here, so an inverted binding does not round-trip.
			return value is Visibility && ((Visibility)value) == Visibility.Visible;
		}
	}
}
