/*
 * Carries everything needed to draw one bar: its canvas position in X and Y, its size in Width and
 * Height, an inner Margin, the point's X and Y as display strings with their labels, and where the
 * Y text should align. The bar chart fills one instance per point and hands it to a ContentControl
 * as Content, so the item template reads these values through bindings.
 */
using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls.Charts
{
    public class DataPointItem : DependencyObject
    {
        /// <summary>
        /// Defaults to Top; the chart sets Top for values of zero or more and Bottom for negative
        /// values, whose bars hang below the zero line.
        /// </summary>
        public static readonly DependencyProperty YValueVerticalAlignmentProperty =
            DependencyProperty.Register("YValueVerticalAlignment", typeof(VerticalAlignment), typeof(DataPointItem), new PropertyMetadata(VerticalAlignment.Top));

        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register("Margin", typeof(Thickness), typeof(DataPointItem), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Height holds the bar's length in pixels, the absolute Y value times the chart's vertical
        /// scale, so 40 at a scale of 2.5 gives 100.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(DataPointItem), new PropertyMetadata(0.0));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(DataPointItem), new PropertyMetadata(0.0));

        /// <summary>
        /// X and Y are canvas coordinates of the bar's top-left corner, not data values; the chart
        /// binds Canvas.Left and Canvas.Top of the hosting control to them, so changing either
        /// later moves the bar.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(DataPointItem), new PropertyMetadata(0.0));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(DataPointItem), new PropertyMetadata(0.0));

        /// <summary>
        /// XValue and YValue are the data values already turned into text, YValue through the
        /// series' formatter when it has one.
        /// </summary>
        public static readonly DependencyProperty XValueProperty =
            DependencyProperty.Register("XValue", typeof(string), typeof(DataPointItem), new PropertyMetadata(null));

        public static readonly DependencyProperty YValueProperty =
            DependencyProperty.Register("YValue", typeof(string), typeof(DataPointItem), new PropertyMetadata(null));

        public static readonly DependencyProperty XLabelProperty =
            DependencyProperty.Register("XLabel", typeof(string), typeof(DataPointItem), new PropertyMetadata(null));

        public static readonly DependencyProperty YLabelProperty =
            DependencyProperty.Register("YLabel", typeof(string), typeof(DataPointItem), new PropertyMetadata(null));

        public VerticalAlignment YValueVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(YValueVerticalAlignmentProperty); }
            set { SetValue(YValueVerticalAlignmentProperty, value); }
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        public string XValue
        {
            get { return (string)GetValue(XValueProperty); }
            set { SetValue(XValueProperty, value); }
        }

        public string YValue
        {
            get { return (string)GetValue(YValueProperty); }
            set { SetValue(YValueProperty, value); }
        }

        public string XLabel
        {
            get { return (string)GetValue(XLabelProperty); }
            set { SetValue(XLabelProperty, value); }
        }

        public string YLabel
        {
            get { return (string)GetValue(YLabelProperty); }
            set { SetValue(YLabelProperty, value); }
        }
    }
}
