/*
 * Value converter that derives a darker border brush from a solid-colour background brush;
 * converting back is not supported.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// Turns a solid background into a border brush of the same colour darkened to 80%.
    /// </summary>
    public class BackgroundColorToBorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var brush = value as SolidColorBrush;
            // Any value that is not a solid brush, null included, gives no border brush.
            if (brush == null)
                return null;

            var color = brush.Color;
            // Alpha is kept and each channel is scaled and truncated: red 200 becomes 160, 255
            // becomes 204.
            return new SolidColorBrush(Color.FromArgb(color.A, (byte)(color.R * 0.8), (byte)(color.G * 0.8), (byte)(color.B * 0.8)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
