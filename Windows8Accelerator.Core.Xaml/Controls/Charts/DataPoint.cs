/*
 * Holds one chart sample as an X value of type TX, a Y value of type TY and optional text labels
 * for each axis, all stored as dependency properties so they can take part in XAML binding.
 */
using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls.Charts
{
    public class DataPoint<TX, TY> : DependencyObject
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each combination such as
        /// DataPoint&lt;int, double&gt; registers its own X and Y properties; their defaults are
        /// default(TX) and default(TY), e.g. 0 for int.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(TX), typeof(DataPoint<TX, TY>), new PropertyMetadata(default(TX)));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(TY), typeof(DataPoint<TX, TY>), new PropertyMetadata(default(TY)));

        public static readonly DependencyProperty XLabelProperty =
            DependencyProperty.Register("XLabel", typeof(string), typeof(DataPoint<TX, TY>), new PropertyMetadata(null));

        public static readonly DependencyProperty YLabelProperty =
            DependencyProperty.Register("YLabel", typeof(string), typeof(DataPoint<TX, TY>), new PropertyMetadata(null));

        public TX X
        {
            get { return (TX)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public TY Y
        {
            get { return (TY)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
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
