/*
 * Groups several series and reports the combined X and Y extent across all of them, which the bar
 * chart uses to size its axes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls.Charts
{
    public class DataSeries : DependencyObject
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(ObservableCollection<IDataSerie>), typeof(DataSeries), new PropertyMetadata(null));

        /// <summary>
        /// Each instance gets its own empty collection here because the metadata default is null.
        /// </summary>
        public DataSeries()
        {
            Series = new ObservableCollection<IDataSerie>();
        }

        public ObservableCollection<IDataSerie> Series
        {
            get { return (ObservableCollection<IDataSerie>)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        /// <summary>
        /// Each Get method takes the per-series extreme and then the extreme of those, so an empty
        /// Series collection or a series without points makes Min or Max throw.
        /// </summary>
        public double GetMinY()
        {
            return Series.Select(s => s.GetMinY()).Min();
        }

        public double GetMaxY()
        {
            return Series.Select(s => s.GetMaxY()).Max();
        }

        public double GetMinX()
        {
            return Series.Select(s => s.GetMinX()).Min();
        }

        public double GetMaxX()
        {
            return Series.Select(s => s.GetMaxX()).Max();
        }
    }
}
