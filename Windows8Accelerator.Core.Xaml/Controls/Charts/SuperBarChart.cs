/*
 * Draws a bar chart on a Canvas taken from the control template, using the first series in its
 * DataSeries, with Y-axis labels at regular steps and one X label per point. Update clears the
 * canvas and rebuilds every child; it runs when the Series property is replaced and when the
 * template is applied, and does nothing until the Canvas part exists. Each bar and label is a
 * ContentControl holding a DataPointItem or LabelDataItem, with its canvas position bound to that
 * item's X and Y.
 */
using System;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace Windows8Accelerator.Core.Xaml.Controls.Charts
{
    [TemplatePart(Name = "Canvas", Type = typeof(Canvas))]
    public class SuperBarChart : Control
    {
        /// <summary>
        /// The metadata default is null; the constructor gives each chart its own DataSeries.
        /// </summary>
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(DataSeries), typeof(SuperBarChart), new PropertyMetadata(null, SeriesPropertyChanged));

        /// <summary>
        /// Null until OnApplyTemplate finds a Canvas part named "Canvas"; while it is null Update
        /// draws nothing.
        /// </summary>
        private Canvas Canvas;

        public SuperBarChart()
        {
            DefaultStyleKey = typeof(SuperBarChart);
            // Assigning Series here fires SeriesPropertyChanged, whose Update returns early
            // because no template has been applied yet.
            Series = new DataSeries();
        }

        public DataSeries Series
        {
            get { return (DataSeries)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        /// <summary>
        /// Only replacing the whole DataSeries triggers a redraw; adding series or points to the
        /// existing collections does not, so Update must be called after such changes.
        /// </summary>
        private static void SeriesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SuperBarChart source = (SuperBarChart)d;
            source.Update();
        }
        
        protected override void OnApplyTemplate()
        {
            Canvas = GetTemplateChild("Canvas") as Canvas;
            Update();
        }

        public void Update()
        {
            double maxWidth = 300;
            double maxHeight = 200;

            if (Canvas != null)
            {
                // Clearing happens before the empty check, so no series, or one without points
                // (whose Min and Max would throw), leaves a blank canvas.
                Canvas.Children.Clear();

                if (Series == null || Series.Series == null || Series.Series.Count == 0 || Series.Series.Any(s => s.GetCount() == 0)) return;
                
                double minX = Series.GetMinX();
                // X values are treated as consecutive integer slots: X from 3 to 7 gives 5 slots
                // of 300/5 = 60 pixels each.
                double xSlotCount = Series.GetMaxX() - minX + 1;
                double dataXWidth = maxWidth / xSlotCount;
                double chartWidth = xSlotCount * dataXWidth;

                // Zero is forced into the range so bars grow from a zero line: Y values 20 to 80
                // give minY 0, maxY 80 and a scale of 200/80 = 2.5 pixels per unit.
                double minY = Math.Min(0, Series.GetMinY());
                double maxY = Math.Max(0, Series.GetMaxY());
                // When every Y is zero the range would be 0, so the axis then runs from 0 to 1.
                if (maxY == minY) maxY = 1;
                double dataYHeight = maxY - minY;
                double dataYScale = maxHeight / dataYHeight;
                double chartHeight = dataYHeight * dataYScale;

                double xLabelsHeight = 50;
                double yLabelsWidth = 80;

                if (Series.Series.Count > 0)
                {
                    // Only the first series supplies templates, formatter and bars, while the X
                    // and Y ranges above still cover every series.
                    IDataSerie serie = Series.Series[0];
                    DataTemplate dataItemTemplate = serie.GetItemTemplate();
                    DataTemplate xLabelTemplate = serie.GetXLabelTemplate();
                    DataTemplate yLabelTemplate = serie.GetYLabelTemplate();

                    Canvas.Width = chartWidth + yLabelsWidth;
                    Canvas.Height = chartHeight + xLabelsHeight;

                    Func<double, string> yValueToString = serie.YValueToString ?? (d => d.ToString());

                    // Picks the smallest power of ten from 1e-7 upward that splits the range into
                    // fewer than 10 steps; a range of 80 gives a step of 10. If none fits, the
                    // range/10 starting value stays.
                    double yStep = dataYHeight / 10;
                    for (double candidateStep = 0.0000001; candidateStep < 100000000; candidateStep *= 10)
                    {
                        if (dataYHeight / candidateStep < 10)
                        {
                            yStep = candidateStep;
                            break;
                        }
                    }
                    if (yStep == 0) yStep = 1;

                    double topSteps = Math.Ceiling(maxY / yStep);
                    double bottomSteps = Math.Floor(minY / yStep);

                    // Insists on at least 5 steps: 0 to 80 with step 10 gives topSteps=8 and
                    // bottomSteps=0, which passes.
                    while (topSteps - bottomSteps < 5)
                    {
                        // A range of 0 to 3 first gets a step of 1 and only 3 steps, so the step
                        // drops to 0.1 and labels come every 0.1.
                        yStep = yStep / 10;
                        topSteps = Math.Ceiling(maxY / yStep);
                        bottomSteps = Math.Floor(minY / yStep);
                    }

                    // Clamped so that Convert.ToInt32 on bottomSteps cannot overflow.
                    topSteps = Math.Min(topSteps, Int32.MaxValue);
                    bottomSteps = Math.Max(bottomSteps, Int32.MinValue);

                    // Canvas Y of the zero line: topSteps steps down from the top. With topSteps=8,
                    // step 10 and scale 2.5, that is 200.
                    double zeroLineY = topSteps * yStep * dataYScale;
                    // The height is redone to cover whole steps, so it can exceed 200: Y from -15
                    // to 80 gives step 10, topSteps 8, bottomSteps -2 and scale 200/95, putting
                    // the zero line near 168 and the chart near 211 tall.
                    chartHeight = (topSteps - bottomSteps) * yStep * dataYScale;
                    Canvas.Height = chartHeight + xLabelsHeight;

                    // One label per step boundary from bottomSteps to topSteps inclusive; with
                    // bottomSteps=0 and topSteps=8 that gives nine labels.
                    for (int stepIndex = Convert.ToInt32(bottomSteps); stepIndex < topSteps + 1; stepIndex++)
                    {
                        // A stepIndex equal to topSteps lands at canvas Y 0; each lower index
                        // moves down one step height, passing the zero line at stepIndex 0.
                        LabelDataItem label = new LabelDataItem
                        {
                            Margin = new Thickness(4, 0, 4, 0),
                            Height = yStep * dataYScale,
                            Width = chartWidth + yLabelsWidth,
                            X = 0,
                            Y = zeroLineY - (stepIndex * yStep * dataYScale),
                            Label = yValueToString(stepIndex * yStep)
                        };

                        var yLabel = new ContentControl
                        {
                            ContentTemplate = yLabelTemplate,
                            Content = label
                        };
                        yLabel.SetBinding(Canvas.LeftProperty, new Binding() { Source = label, Path = new PropertyPath("X") });
                        yLabel.SetBinding(Canvas.TopProperty, new Binding() { Source = label, Path = new PropertyPath("Y") });

                        Canvas.Children.Add(yLabel);
                    }

                    for (int i = 0; i < serie.GetCount(); i++)
                    {
                        double value = serie.GetYAsDouble(i);
                        // Positive bars end at the zero line and rise by value times scale;
                        // negative bars start at the zero line and extend down. With the zero line
                        // at 200 and scale 2.5, a value of 40 gives top 100 and height 100.
                        double top = value >= 0 ? zeroLineY - (value * dataYScale) : zeroLineY;

                        // X places the bar by slot: X 5 with minX 3 and 60-pixel slots gives 2*60
                        // + 80 = 200, the 80 being the Y-label band on the left.
                        DataPointItem item = new DataPointItem()
                        {
                            Margin = new Thickness(8, 0, 8, 0),
                            Height = Math.Abs(serie.GetYAsDouble(i)) * dataYScale,
                            Width = dataXWidth,
                            X = ((serie.GetXAsDouble(i) - minX) * dataXWidth) + yLabelsWidth,
                            XLabel = serie.GetXLabel(i),
                            XValue = serie.GetX(i).ToString(),
                            Y = top,
                            YLabel = serie.GetYLabel(i),
                            YValue = yValueToString(serie.GetYAsDouble(i)),
                            YValueVerticalAlignment = value >= 0 ? VerticalAlignment.Top : VerticalAlignment.Bottom
                        };

                        var pointItem = new ContentControl
                        {
                            ContentTemplate = dataItemTemplate,
                            Content = item
                        };
                        pointItem.SetBinding(Canvas.LeftProperty, new Binding() { Source = item, Path = new PropertyPath("X") });
                        pointItem.SetBinding(Canvas.TopProperty, new Binding() { Source = item, Path = new PropertyPath("Y") });

                        Canvas.Children.Add(pointItem);

                        // X labels sit in the band below the step-adjusted chart height, using
                        // Canvas.Height as reset after the step calculation.
                        LabelDataItem label = new LabelDataItem
                        {
                            Margin = new Thickness(4, 0, 4, 0),
                            Height = xLabelsHeight,
                            Width = dataXWidth,
                            X = ((serie.GetXAsDouble(i) - minX) * dataXWidth) + yLabelsWidth,
                            Y = Canvas.Height - xLabelsHeight,
                            Label = serie.GetXLabel(i)
                        };

                        var xLabel = new ContentControl
                        {
                            ContentTemplate = xLabelTemplate,
                            Content = label
                        };
                        xLabel.SetBinding(Canvas.LeftProperty, new Binding() { Source = label, Path = new PropertyPath("X") });
                        xLabel.SetBinding(Canvas.TopProperty, new Binding() { Source = label, Path = new PropertyPath("Y") });

                        Canvas.Children.Add(xLabel);
                    }
                }
            }
        }
    }
}
