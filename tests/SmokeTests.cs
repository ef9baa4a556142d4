using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Controls;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class SmokeTests
    {
        [Fact]
        public void ListInWindow()
        {
            var list = new SuperListView { ItemsSource = new[] { "a", "b" } };
            var grid = new Grid();
            grid.Children.Add(list);
            Window.Current.Content = grid;
            var part = Tree.Find<ListViewBaseContentControl>(list);
            Assert.NotNull(part);
            Assert.Equal(1366.0 / 8, list.ActualItemWidth);
            Assert.IsType<GridView>(part.ListViewBase);
        }
    }
}
