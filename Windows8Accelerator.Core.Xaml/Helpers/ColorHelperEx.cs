/*
 * Converts between color strings and Windows.UI.Color. A string starting with "#" is parsed as hex
 * channel pairs, and any other string is looked up by name among the static properties of Colors.
 * The reverse conversion always writes a lowercase #aarrggbb string.
 */
using System;
using System.Globalization;
using System.Reflection;
using Windows.UI;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public static class ColorHelperEx
    {
        /// <summary>
        /// Преобразует <see cref="System.String"/> цвет в <see cref="Windows.UI.Color"/> 
        /// </summary>
        public static Color StringToColor(string color)
        {
            if (color.StartsWith("#"))
            {
                // With nine characters ("#AARRGGBB") alpha starts at index 1. Otherwise alphaIndex
                // is -1, so red starts at 1: "#FF8000" gives r=FF, g=80, b=00.
                var alphaIndex = color.Length == 9 ? 1 : -1;
                var redIndex = alphaIndex + 2;
                var greenIndex = redIndex + 2;
                var blueIndex = greenIndex + 2;

                // Colors without an alpha pair come out fully opaque.
                byte a = 0xff;
                if (alphaIndex > 0)
                    a = byte.Parse(color.Substring(alphaIndex, 2), NumberStyles.HexNumber);
                byte r = byte.Parse(color.Substring(redIndex, 2), NumberStyles.HexNumber);
                byte g = byte.Parse(color.Substring(greenIndex, 2), NumberStyles.HexNumber);
                byte b = byte.Parse(color.Substring(blueIndex, 2), NumberStyles.HexNumber);
                return Color.FromArgb(a, r, g, b);
            }
            else
            {
                var colorType = typeof(Colors);
                var colorProperty = colorType.GetRuntimeProperty(color);
                // A name with no matching property yields default(Color), with all four channels
                // zero.
                return colorProperty != null ? (Color)colorProperty.GetValue(null) : default(Color);
            }
        }

        /// <summary>
        /// Перобразует <see cref="Windows.UI.Color"/> в  <see cref="System.String"/> представление через форматированную строку.
        /// </summary>
        public static string ColorToString(Color color)
        {
#pragma warning disable RECS0059 // Consider to use string.Concat
            // Alpha is always written, so the input "#FF8000" round-trips as "#ffff8000".
            return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.R, color.G, color.B);
#pragma warning restore RECS0059 // Consider to use string.Concat
        }
    }
}
