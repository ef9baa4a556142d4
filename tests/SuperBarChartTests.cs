/*
 * Checks where SuperBarChart places its bars and axis labels on its Canvas. Show builds one
 * IntDoubleDataSerie with X values from 3 labelled "x3", "x4" and so on, makes the chart the
 * window content so it lays out, stores it in Chart and returns the Canvas found inside it. Of
 * picks canvas children by content type: DataPointItem for bars, LabelDataItem for labels, with
 * y-axis labels at Left 0 and x-axis labels the rest. Describe reduces a template to a string of
 * element types and a few properties so templates compare by structure.
 */
using System;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows8Accelerator.Core.Xaml.Controls.Charts;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class SuperBarChartTests
    {
        /// <summary>
        /// Holds the chart from the latest Show so a test can replace its Series afterwards.
        /// </summary>
        static SuperBarChart Chart;

        static Canvas Show(params double[] ys)
        {
            var serie = new IntDoubleDataSerie();
            for (int i = 0; i < ys.Length; i++)
                serie.Data.Add(new DataPoint<int, double> { X = 3 + i, Y = ys[i], XLabel = "x" + (3 + i) });
            var series = new DataSeries();
            series.Series.Add(serie);
            // Clearing first detaches the previous chart before the new one is shown.
            Window.Current.Content = null;
            Chart = new SuperBarChart { Series = series };
            Window.Current.Content = Chart;
            return Tree.Find<Canvas>(Chart);
        }

        static ContentControl[] Of<T>(Canvas canvas)
        {
            return canvas.Children.OfType<ContentControl>().Where(c => c.Content is T).ToArray();
        }

        [Fact]
        public void BarsAndLabelsArePlacedOnTheCanvas()
        {
            var canvas = Show(20, 35, 50, 65, 80);

            var yLabels = Of<LabelDataItem>(canvas).Where(c => Canvas.GetLeft(c) == 0).ToArray();
            // Labels run from 0 to the largest value, 80, in steps of 10: nine labels.
            Assert.Equal(new[] { "0", "10", "20", "30", "40", "50", "60", "70", "80" }, yLabels.Select(c => ((LabelDataItem)c.Content).Label));
            // The scale is 2.5 pixels per unit: each 10 units is 25 pixels, with 0 at Top 200 and
            // 80 at Top 0.
            Assert.Equal(new double[] { 200, 175, 150, 125, 100, 75, 50, 25, 0 }, yLabels.Select(Canvas.GetTop));

            var bars = Of<DataPointItem>(canvas);
            // Bars start at Left 80 and are 60 apart.
            Assert.Equal(new double[] { 80, 140, 200, 260, 320 }, bars.Select(Canvas.GetLeft));
            // Height is value × 2.5: 20 gives 50, 35 gives 87.5.
            Assert.Equal(new double[] { 50, 87.5, 125, 162.5, 200 }, bars.Select(c => ((DataPointItem)c.Content).Height));
            // Top is 200 minus height, so each bar stands on the zero line.
            Assert.Equal(new double[] { 150, 112.5, 75, 37.5, 0 }, bars.Select(Canvas.GetTop));
            Assert.Equal(new[] { "20", "35", "50", "65", "80" }, bars.Select(c => ((DataPointItem)c.Content).YValue));
            var bar = Assert.IsType<Grid>(VisualTreeHelper.GetChild(bars[0], 0));
            // The template root is a Grid bound to the DataPointItem, and its rendered height
            // matches the computed 50.
            Assert.Same(bars[0].Content, bar.DataContext);
            Assert.Equal(50, bar.ActualHeight);

            var xLabels = Of<LabelDataItem>(canvas).Except(yLabels).ToArray();
            Assert.Equal(new[] { "x3", "x4", "x5", "x6", "x7" }, xLabels.Select(c => ((LabelDataItem)c.Content).Label));
            // Each x label shares its bar's Left and sits on the zero line.
            Assert.Equal(new double[] { 80, 140, 200, 260, 320 }, xLabels.Select(Canvas.GetLeft));
            Assert.All(xLabels, c => Assert.Equal(200, Canvas.GetTop(c)));
        }

        [Fact]
        public void NegativeBarHangsFromTheZeroLine()
        {
            var canvas = Show(-20, 40);
            var zero = Of<LabelDataItem>(canvas).Single(c => ((LabelDataItem)c.Content).Label == "0");
            var bars = Of<DataPointItem>(canvas);
            var negative = (DataPointItem)bars[0].Content;
            var positive = (DataPointItem)bars[1].Content;
            // With -20 and 40, the negative bar's top and the positive bar's bottom (top plus
            // height) both meet the zero line, and 20 being half of 40 halves the height.
            Assert.Equal(Canvas.GetTop(zero), Canvas.GetTop(bars[0]), 6);
            Assert.Equal(Canvas.GetTop(zero), Canvas.GetTop(bars[1]) + positive.Height, 6);
            Assert.Equal(positive.Height / 2, negative.Height, 6);
            // The value label goes below a negative bar and above a positive one.
            Assert.Equal(VerticalAlignment.Bottom, negative.YValueVerticalAlignment);
            Assert.Equal(VerticalAlignment.Top, positive.YValueVerticalAlignment);
        }

        [Fact]
        public void NoSeriesOrAnEmptySerieLeavesTheCanvasEmpty()
        {
            var canvas = Show(20, 80);
            // An empty DataSeries, a null Series and a serie without points all leave the canvas
            // empty.
            Chart.Series = new DataSeries();
            Assert.Empty(canvas.Children);

            canvas = Show(20, 80);
            Chart.Series = null;
            Assert.Empty(canvas.Children);

            canvas = Show();
            Assert.Empty(canvas.Children);
        }

        [Fact]
        public void AllZeroSerieDrawsFlatBarsOnTheZeroLine()
        {
            var canvas = Show(0, 0);
            var zero = Of<LabelDataItem>(canvas).Single(c => ((LabelDataItem)c.Content).Label == "0");
            var bars = Of<DataPointItem>(canvas);
            Assert.Equal(2, bars.Length);
            // All-zero data still gives one bar per point, each of height 0 at the zero label's
            // Top.
            Assert.All(bars, b => Assert.Equal(0, ((DataPointItem)b.Content).Height));
            Assert.All(bars, b => Assert.Equal(Canvas.GetTop(zero), Canvas.GetTop(b)));
        }

        [Fact]
        public void EachChartHasItsOwnSeries()
        {
            var first = new SuperBarChart();
            first.Series.Series.Add(new IntDoubleDataSerie());
            // Series is non-null on a new chart, and adding to one chart's collection leaves
            // another's empty, so the default is not one shared object.
            Assert.Empty(new SuperBarChart().Series.Series);
        }

        static string Describe(DataTemplate template)
        {
            var root = (UIElement)template.LoadContent();
            // A Border adds its background and border colours and a TextBlock its wrapping; a
            // missing or non-solid brush adds an empty colour.
            return string.Join(",", new[] { root }.Concat(Tree.Descendants(root)).Select(e => e.GetType().Name
                + (e is Border ? "/" + (((Border)e).Background as SolidColorBrush)?.Color + "/" + (((Border)e).BorderBrush as SolidColorBrush)?.Color : "")
                + (e is TextBlock ? "/" + ((TextBlock)e).TextWrapping : "")));
        }

        [Fact]
        public void ItemAndLabelTemplatesComeFromGenericXaml()
        {
            var canvas = Show(20, 80);
            var theme = new ResourceDictionary { Source = new Uri("ms-appx:///Windows8Accelerator.Core.Xaml/Themes/Generic.xaml") };
            var kinds = new[]
            {
                Tuple.Create(Of<DataPointItem>(canvas), "IntDoubleDataItemTemplate"),
                Tuple.Create(Of<LabelDataItem>(canvas).Where(c => Canvas.GetLeft(c) == 0).ToArray(), "YLabelDataTemplate"),
                Tuple.Create(Of<LabelDataItem>(canvas).Where(c => Canvas.GetLeft(c) != 0).ToArray(), "XLabelDataTemplate"),
            };
            foreach (var kind in kinds)
            {
                var template = kind.Item1[0].ContentTemplate;
                // Every item of a kind shares one template instance whose structure matches the
                // keyed template in Generic.xaml.
                Assert.All(kind.Item1, c => Assert.Same(template, c.ContentTemplate));
                Assert.Equal(Describe((DataTemplate)theme[kind.Item2]), Describe(template));
            }
            // Without this, a Describe that ignored its input would pass the loop.
            Assert.NotEqual(Describe(kinds[0].Item1[0].ContentTemplate), Describe(kinds[1].Item1[0].ContentTemplate));
        }
    }
}
