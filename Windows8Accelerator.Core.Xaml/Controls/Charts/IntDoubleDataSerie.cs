/*
 * Implements a series whose points have integer X and double Y, kept in an observable collection
 * of DataPoint<int, double>. Range queries scan every point, index-based getters read one point
 * for the chart to draw, and the template getters load DataTemplates from the library's
 * Generic.xaml resource dictionary.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls.Charts
{
    public class IntDoubleDataSerie : DependencyObject, IDataSerie
    {
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(ObservableCollection<DataPoint<int, double>>), typeof(IntDoubleDataSerie), new PropertyMetadata(null));

        public IntDoubleDataSerie()
        {
            Data = new ObservableCollection<DataPoint<int, double>>();
        }

        public ObservableCollection<DataPoint<int, double>> Data
        {
            get { return (ObservableCollection<DataPoint<int,double>>)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Min and Max scan all points on each call and throw on an empty Data collection; X is an
        /// int widened to double.
        /// </summary>
        public double GetMinY()
        {
            return Data.Select(d => d.Y).Min();
        }

        public double GetMaxY()
        {
            return Data.Select(d => d.Y).Max();
        }

        public double GetMinX()
        {
            return Data.Select(d => d.X).Min();
        }

        public double GetMaxX()
        {
            return Data.Select(d => d.X).Max();
        }

        public double GetCount()
        {
            return Data.Count;
        }

        /// <summary>
        /// Index getters read Data directly, so an index outside 0 to Count-1 throws; GetX and GetY
        /// box the int or double into object.
        /// </summary>
        public object GetItem(int index)
        {
            return Data[index];
        }

        /// <summary>
        /// Each call builds a fresh ResourceDictionary from Generic.xaml and looks the key up; the
        /// as cast yields null when the entry is not a DataTemplate.
        /// </summary>
        public DataTemplate GetItemTemplate()
        {
            ResourceDictionary d = new ResourceDictionary();
            d.Source = new Uri("ms-appx:///Windows8Accelerator.Core.Xaml/Themes/Generic.xaml");
            return d["IntDoubleDataItemTemplate"] as DataTemplate;
        }

        /// <summary>
        /// Optional formatter for Y values; it is null unless set, and the bar chart then falls
        /// back to double.ToString.
        /// </summary>
        public Func<double, string> YValueToString { get; set; }

        public double GetYAsDouble(int index)
        {
            return Data[index].Y;
        }

        public double GetXAsDouble(int index)
        {
            return Data[index].X;
        }

        public object GetX(int index)
        {
            return Data[index].X;
        }

        public string GetXLabel(int index)
        {
            return Data[index].XLabel;
        }

        public object GetY(int index)
        {
            return Data[index].Y;
        }

        public string GetYLabel(int index)
        {
            return Data[index].YLabel;
        }

        public DataTemplate GetXLabelTemplate()
        {
            ResourceDictionary d = new ResourceDictionary();
            d.Source = new Uri("ms-appx:///Windows8Accelerator.Core.Xaml/Themes/Generic.xaml");
            return d["XLabelDataTemplate"] as DataTemplate;
        }

        public DataTemplate GetYLabelTemplate()
        {
            ResourceDictionary d = new ResourceDictionary();
            d.Source = new Uri("ms-appx:///Windows8Accelerator.Core.Xaml/Themes/Generic.xaml");
            return d["YLabelDataTemplate"] as DataTemplate;
        }
    }
}
