/*
 * Contract through which a chart reads one series: X and Y ranges for the axes, per-index values
 * and labels, and templates for items and labels.
 */
using System;
using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls.Charts
{
    /// <summary>
    /// A series of points as the bar chart reads it.
    /// </summary>
    public interface IDataSerie
    {
        double GetMinY();
        double GetMaxY();
        double GetMinX();
        double GetMaxX();
        /// <summary>
        /// The count is returned as a double, like the range values.
        /// </summary>
        double GetCount();
        double GetYAsDouble(int index);
        double GetXAsDouble(int index);
        object GetX(int index);
        string GetXLabel(int index);
        string GetYLabel(int index);
        DataTemplate GetItemTemplate();
        DataTemplate GetXLabelTemplate();
        DataTemplate GetYLabelTemplate();
        Func<double, string> YValueToString { get; }
    }
}
