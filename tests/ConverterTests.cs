/*
 * Checks the XAML value converters and ColorHelperEx against fixed inputs, including null values,
 * wrong value types and the parameter that inverts the result.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows8Accelerator.Core.Xaml.Converters;
using Windows8Accelerator.Core.Xaml.Helpers;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class ConverterTests
    {
        /// <summary>
        /// The parameter "true" inverts the result, and any other text, such as "yes", leaves it
        /// unchanged. The string "true" is not a bool, so it gives Collapsed.
        /// </summary>
        [Theory]
        [InlineData(true, null, Visibility.Visible)]
        [InlineData(false, null, Visibility.Collapsed)]
        [InlineData(true, "true", Visibility.Collapsed)]
        [InlineData(true, "yes", Visibility.Visible)]
        [InlineData("true", null, Visibility.Collapsed)]
        public void BooleanToVisibility(object value, string parameter, Visibility expected)
        {
            Assert.Equal(expected, new BooleanToVisibilityConverter().Convert(value, typeof(Visibility), parameter, null));
        }

        /// <summary>
        /// A non-empty string gives Visible, and "true" inverts the result. An int, which is not a
        /// string, gives Collapsed.
        /// </summary>
        [Theory]
        [InlineData("a", null, Visibility.Visible)]
        [InlineData("", null, Visibility.Collapsed)]
        [InlineData("a", "true", Visibility.Collapsed)]
        [InlineData("", "true", Visibility.Visible)]
        [InlineData("a", "no", Visibility.Visible)]
        [InlineData(5, null, Visibility.Collapsed)]
        public void StringLengthToVisibility(object value, string parameter, Visibility expected)
        {
            Assert.Equal(expected, new StringLengthToVisibilityConverter().Convert(value, typeof(Visibility), parameter, null));
        }

        [Fact]
        public void StringFormatFormatsAndPassesThroughWithoutFormat()
        {
            var converter = new StringFormatConverter();
            Assert.Equal("Total: 42", converter.Convert(42, typeof(string), "Total: {0}", null));
            // With no format, the value comes back unchanged as the int 42, not as a string. A
            // null value with a format gives an empty string.
            Assert.Equal(42, converter.Convert(42, typeof(string), null, null));
            Assert.Equal("", converter.Convert(null, typeof(string), "Total: {0}", null));
        }

        [Fact]
        public void StringToUriKeepsWebAddressesAndPutsOthersUnderTheApp()
        {
            var converter = new StringToUriConverter();
            Assert.Equal(new Uri("https://example.com/a?b=1"), converter.Convert("https://example.com/a?b=1", typeof(Uri), null, null));
            Assert.Equal(new Uri("http://example.com/"), converter.Convert("http://example.com/", typeof(Uri), null, null));
            Assert.Equal(new Uri("ms-appx:///Assets/logo.png"), converter.Convert("Assets/logo.png", typeof(Uri), null, null));
            Assert.Null(converter.Convert(null, typeof(Uri), null, null));
        }

        /// <summary>
        /// "#AARRGGBB" sets the alpha, "#RRGGBB" gets alpha ff, and named colours are accepted. A
        /// null value falls back to the parameter, and when both are null the brush is opaque
        /// black.
        /// </summary>
        [Theory]
        [InlineData("#80102030", null, 0x80, 0x10, 0x20, 0x30)]
        [InlineData("#102030", null, 0xff, 0x10, 0x20, 0x30)]
        [InlineData("Red", null, 0xff, 0xff, 0, 0)]
        [InlineData(null, "#00ff00", 0xff, 0, 0xff, 0)]
        [InlineData(null, null, 0xff, 0, 0, 0)]
        public void ColorToSolidColorBrushFromText(string value, string parameter, byte a, byte r, byte g, byte b)
        {
            var brush = (SolidColorBrush)new ColorToSolidColorBrushConverter().Convert(value, typeof(Brush), parameter, null);
            Assert.Equal(Color.FromArgb(a, r, g, b), brush.Color);
        }

        [Fact]
        public void ColorToSolidColorBrushFromColorValueOrParameter()
        {
            var converter = new ColorToSolidColorBrushConverter();
            var color = Color.FromArgb(1, 2, 3, 4);
            // A Color passed as the value or as the parameter is used unchanged.
            Assert.Equal(color, ((SolidColorBrush)converter.Convert(color, typeof(Brush), null, null)).Color);
            Assert.Equal(color, ((SolidColorBrush)converter.Convert(null, typeof(Brush), color, null)).Color);
        }

        [Fact]
        public void ColorToStringAndStringToColorRoundTrip()
        {
            var color = Color.FromArgb(0x0a, 0xff, 0x00, 0x8c);
            // The text is "#" followed by alpha, red, green and blue as two lowercase hex digits
            // each, and parsing it gives back the same colour. An unknown name gives
            // default(Color).
            Assert.Equal("#0aff008c", ColorHelperEx.ColorToString(color));
            Assert.Equal(color, ColorHelperEx.StringToColor(ColorHelperEx.ColorToString(color)));
            Assert.Equal(default(Color), ColorHelperEx.StringToColor("NoSuchColour"));
        }
    }
}
