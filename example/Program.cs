/*
 * Runs the example app without the system. Main launches ExampleApp with the command line as the
 * launch arguments, ExampleApp hands the launch to AppHelper with StartPage as the page to show,
 * and Main then reads back the page that AppHelper reports as current. From that page it prints
 * the navigation parameter, the list's item size and each bar on the chart's first Canvas, then
 * fetches a value through CacheManager under the key greeting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows8Accelerator.Core.Xaml.Caching;
using Windows8Accelerator.Core.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Controls.Charts;
using Windows8Accelerator.Core.Xaml.Helpers;

namespace Windows8Accelerator.Core.Xaml.Example
{
    /// <summary>
    /// The app: the system launches it, and it hands the launch to AppHelper with its start page.
    /// </summary>
    public class ExampleApp : Application
    {
        public Task OnLaunchedAsync(LaunchActivatedEventArgs args)
        {
            return AppHelper.OnLaunched(args, typeof(StartPage));
        }
    }

    /// <summary>
    /// The start page, built in code: a list, a bar chart and a text box.
    /// </summary>
    public class StartPage : Page
    {
        public StartPage()
        {
            var series = new IntDoubleDataSerie();
            // Builds four points, months 1 to 4 with Y = month × 15, so the bars get the values
            // 15, 30, 45 and 60 and the labels Month 1 to Month 4.
            for (int month = 1; month <= 4; month++)
                series.Data.Add(new DataPoint<int, double> { X = month, Y = month * 15, XLabel = "Month " + month });
            var dataSeries = new DataSeries();
            dataSeries.Series.Add(series);

            List = new SuperListView { ItemsSource = new[] { "Alpha", "Beta", "Gamma" }, Height = 400 };
            Chart = new SuperBarChart { Series = dataSeries };
            var search = new SuperTextBox { Placeholder = "Search" };

            var panel = new Grid();
            panel.Children.Add(List);
            panel.Children.Add(Chart);
            panel.Children.Add(search);
            Content = panel;
        }

        public SuperListView List { get; private set; }

        public SuperBarChart Chart { get; private set; }

        public object Parameter { get; private set; }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Keeps the parameter the frame passed on navigation, so Main can print it after the
            // launch.
            Parameter = e.Parameter;
        }
    }

    public static class Program
    {
        public static async Task Main(string[] args)
        {
            // The system's part: create the app and launch it with the command line as its arguments.
            var app = new ExampleApp();
            // Arguments are joined with single spaces, so the arguments one and two give "one
            // two", and no arguments give an empty string.
            await app.OnLaunchedAsync(new LaunchActivatedEventArgs(string.Join(" ", args), ApplicationExecutionState.NotRunning));

            // The cast expects AppHelper's current page to be the StartPage named in
            // OnLaunchedAsync; any other page type throws InvalidCastException here.
            var page = (StartPage)AppHelper.CurrentPage;
            Console.WriteLine("Page: {0}, parameter: \"{1}\"", page.GetType().Name, page.Parameter);
            Console.WriteLine("List items: {0} x {1}", page.List.ActualItemWidth, page.List.ActualItemHeight);

            var canvas = FindCanvas(page.Chart);
            // Only canvas children that are ContentControls whose Content is a DataPointItem are
            // printed; all other children are skipped.
            foreach (var bar in canvas.Children.OfType<ContentControl>().Select(c => c.Content).OfType<DataPointItem>())
                Console.WriteLine("Bar {0}: value {1}, left {2}, top {3}, height {4}", bar.XLabel, bar.YValue, bar.X, bar.Y, bar.Height);

            var greeting = await CacheManager.GetOrRetrieveAsync("greeting", async () => "Hello, first run at " + DateTime.Now.ToString("T"));
            Console.WriteLine("Cached value: \"{0}\" from {1}", greeting.Object, greeting.Origin);
        }

        /// <summary>
        /// Depth-first search in child order: returns the element itself when it is a Canvas, else
        /// the first Canvas found below it, or null when there is none.
        /// </summary>
        private static Canvas FindCanvas(DependencyObject element)
        {
            if (element is Canvas)
                return (Canvas)element;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var canvas = FindCanvas(VisualTreeHelper.GetChild(element, i));
                if (canvas != null)
                    return canvas;
            }
            return null;
        }
    }
}
