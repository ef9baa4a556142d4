/*
 * Parses a comma-separated margin into four ItemLength values and resolves them to a Thickness
 * once the available width and height are known. Each side keeps its own unit, so fractions,
 * pixels and FitItems can be mixed in one margin.
 */
using System;
using System.Linq;
using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// A margin whose parts are item lengths, written like a Thickness: "l,t,r,b", "h,v" or one
    /// value for all sides.
    /// </summary>
    public class SuperMargin
    {
        /// <summary>
        /// A shared zero margin: one absolute part used for all four sides.
        /// </summary>
        public static readonly SuperMargin Zero = new SuperMargin("0");

        private string _Text;
        private ItemLength _Left;
        private ItemLength _Top;
        private ItemLength _Right;
        private ItemLength _Bottom;

        public SuperMargin(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            _Text = text;
            // Each part is trimmed and parsed by ItemLength, so a bad part throws that class's
            // exception; three parts, or five or more, are refused below.
            var parts = text.Split(',').Select(p => new ItemLength(p)).ToArray();

            switch (parts.Length)
            {
                case 1:
                    // With one part, all four sides share the same ItemLength instance.
                    _Left = _Top = _Right = _Bottom = parts[0];
                    break;
                case 2:
                    _Left = _Right = parts[0];
                    _Top = _Bottom = parts[1];
                    break;
                case 4:
                    _Left = parts[0];
                    _Top = parts[1];
                    _Right = parts[2];
                    _Bottom = parts[3];
                    break;
                default:
                    throw new FormatException(string.Format("'{0}' is not a valid margin.", text));
            }
        }

        /// <summary>
        /// Left and right are resolved against width, top and bottom against height.
        /// </summary>
        public Thickness ToThickness(double width, double height)
        {
            // Example: "1/10,20" with width 800 and height 600 gives left and right 80 and top and
            // bottom 20; a FitItems side is given the other dimension as its item size.
            return new Thickness(
                _Left.ToDouble(width, height),
                _Top.ToDouble(height, width),
                _Right.ToDouble(width, height),
                _Bottom.ToDouble(height, width));
        }

        public override string ToString()
        {
            return _Text;
        }
    }
}
