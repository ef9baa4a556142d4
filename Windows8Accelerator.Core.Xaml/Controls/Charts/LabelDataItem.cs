/*
 * Describes one axis label for the bar chart: where it sits on the canvas, how large its box is,
 * an inner margin and the text to show. The chart wraps each instance in a ContentControl whose
 * Canvas.Left and Canvas.Top are bound to X and Y.
 */
using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls.Charts
{
    public class LabelDataItem : DependencyObject
    {
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register("Margin", typeof(Thickness), typeof(LabelDataItem), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// For Y-axis labels Height is one step in pixels and Width spans the whole chart; for
        /// X-axis labels they are the label band height and one slot width.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(LabelDataItem), new PropertyMetadata(0.0));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(LabelDataItem), new PropertyMetadata(0.0));

        /// <summary>
        /// X and Y are canvas coordinates of the label's top-left corner, both 0 unless set.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(LabelDataItem), new PropertyMetadata(0.0));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(LabelDataItem), new PropertyMetadata(0.0));

        /// <summary>
        /// Label is the displayed text, already formatted by the chart.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(LabelDataItem), new PropertyMetadata(null));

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

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }
}
