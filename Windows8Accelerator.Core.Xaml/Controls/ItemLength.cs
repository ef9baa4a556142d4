using System;
using System.Globalization;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    public enum ItemLengthUnitTypes
    {
        /// <summary>
        /// "n/d": that fraction of the available length.
        /// </summary>
        Fraction,
        /// <summary>
        /// A plain number of pixels.
        /// </summary>
        Absolute,
        /// <summary>
        /// "FitItems": as many items as fit, each about as long as the other dimension.
        /// </summary>
        FitItems,
    }

    /// <summary>
    /// A length written as text: "1/8" (an eighth of the room), "200" (pixels) or "FitItems".
    /// </summary>
    public class ItemLength
    {
        private string _Text;
        private double _Value;
        private double _Denominator = 1;

        public ItemLength(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            _Text = text;
            var value = text.Trim();

            if (value.Equals("FitItems", StringComparison.OrdinalIgnoreCase))
            {
                UnitType = ItemLengthUnitTypes.FitItems;
            }
            else if (value.Contains("/"))
            {
                var parts = value.Split('/');
                if (parts.Length != 2)
                    throw new FormatException(string.Format("'{0}' is not a valid item length.", text));

                UnitType = ItemLengthUnitTypes.Fraction;
                _Value = Parse(parts[0]);
                _Denominator = Parse(parts[1]);
            }
            else
            {
                UnitType = ItemLengthUnitTypes.Absolute;
                _Value = Parse(value);
            }
        }

        public ItemLengthUnitTypes UnitType { get; private set; }

        /// <summary>
        /// The length within total; other is the length along the other dimension, used by
        /// FitItems.
        /// </summary>
        public double ToDouble(double total, double other)
        {
            switch (UnitType)
            {
                case ItemLengthUnitTypes.Fraction:
                    return total * _Value / _Denominator;
                case ItemLengthUnitTypes.FitItems:
                    if (other <= 0)
                        return total;
                    // Shares the room exactly: 1000 with items about 300 long gives 3 of 333.3.
                    var count = Math.Max(1, Math.Floor(total / other));
                    return total / count;
                default:
                    return _Value;
            }
        }

        public override string ToString()
        {
            return _Text;
        }

        private static double Parse(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
