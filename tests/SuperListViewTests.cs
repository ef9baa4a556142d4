/*
 * Covers SuperListView, the ListViewBaseContentControl inside it, and the ItemLength and
 * SuperMargin parsers. SuperLists holds shared helpers: Show puts a control in a Grid as window
 * content, ShowInPage hosts it in a Frame's page and records later navigations, Inner reaches the
 * actual GridView or ListView, and View wraps Groups in a grouped CollectionViewSource. Tests that
 * snap the window restore full screen in a finally block so a failed assertion does not leave
 * later tests snapped. Item sizes and margins are traced from the control's width and height and
 * the margin strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Navigation;
using Windows8Accelerator.Core.Xaml.Controls;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    static class SuperLists
    {
        /// <summary>
        /// Empty pages: HostPage hosts controls, and the others are navigation targets whose types
        /// are checked.
        /// </summary>
        public class HostPage : Page { }
        public class ItemPage : Page { }
        public class GroupPage : Page { }
        public class HeaderPage : Page { }

        public static T Show<T>(T control) where T : UIElement
        {
            var grid = new Grid();
            grid.Children.Add(control);
            Window.Current.Content = grid;
            return control;
        }

        /// <summary>Puts the control in a page of a frame in the window; records the navigations from there.</summary>
        public static List<NavigationEventArgs> ShowInPage(UIElement control)
        {
            var frame = new Frame();
            Window.Current.Content = frame;
            frame.Navigate(typeof(HostPage));
            ((Page)frame.Content).Content = control;
            var navigations = new List<NavigationEventArgs>();
            // Attached after the HostPage navigation, so only navigations started by the control
            // are recorded.
            frame.Navigated += (s, e) => navigations.Add(e);
            return navigations;
        }

        public static ListViewBase Inner(DependencyObject list)
        {
            // ListViewBase is a GridView or a ListView depending on the view style in effect.
            return Tree.Find<ListViewBaseContentControl>(list).ListViewBase;
        }

        public static SuperListView Part(SuperSemanticZoomListView zoom, string name)
        {
            return Tree.Descendants(zoom).OfType<SuperListView>().Single(l => l.Name == name);
        }

        public static ObservableCollection<List<string>> Groups()
        {
            // Two groups: a1 and a2, then b1.
            return new ObservableCollection<List<string>> { new List<string> { "a1", "a2" }, new List<string> { "b1" } };
        }

        public static ICollectionView View(object groups)
        {
            return new CollectionViewSource { Source = groups, IsSourceGrouped = true }.View;
        }

        public static void Unsnap()
        {
            // Restores the full-screen landscape state at 1366 by 768.
            Window.Current.SimulateResize(1366, 768, ApplicationViewState.FullScreenLandscape);
        }
    }

    [Collection("App")]
    public class SuperListViewTests
    {
        /// <summary>
        /// Each style and template must reach the inner list as the very same object, under exactly
        /// one GroupStyle.
        /// </summary>
        static void AssertInnerList(SuperListView list, Style view, DataTemplate item, Style container, DataTemplate header, ItemsPanelTemplate panel, ItemsPanelTemplate groupPanel)
        {
            Assert.Same(view, list.DynamicViewStyle);
            var inner = SuperLists.Inner(list);
            Assert.Same(view, inner.Style);
            Assert.Same(item, inner.ItemTemplate);
            Assert.Same(container, inner.ItemContainerStyle);
            Assert.Same(panel, inner.ItemsPanel);
            Assert.Same(header, inner.GroupStyle.Single().HeaderTemplate);
            Assert.Same(groupPanel, inner.GroupStyle.Single().Panel);
        }

        static SuperListView Styled(object source)
        {
            // Only the view style, item template and items panel have snapped versions, so the
            // snapped check shows the other three falling back to landscape.
            return new SuperListView
            {
                ItemsSource = source,
                FullScreenLandscapeViewStyle = new Style(typeof(GridView)),
                FullScreenLandscapeItemTemplate = new DataTemplate(),
                FullScreenLandscapeItemContainerStyle = new Style(),
                FullScreenLandscapeGroupHeaderTemplate = new DataTemplate(),
                FullScreenLandscapeItemsPanelTemplate = new ItemsPanelTemplate(),
                FullScreenLandscapeGroupedItemsPanelTemplate = new ItemsPanelTemplate(),
                SnappedViewStyle = new Style(typeof(ListView)),
                SnappedItemTemplate = new DataTemplate(),
                SnappedItemsPanelTemplate = new ItemsPanelTemplate(),
            };
        }

        [Fact]
        public void ViewStateTemplatesReachTheInnerListAndSnappedOnesFallBackToLandscape()
        {
            Window.Current.Content = null;
            var l = SuperLists.Show(Styled(new[] { "a" }));
            AssertInnerList(l, l.FullScreenLandscapeViewStyle, l.FullScreenLandscapeItemTemplate, l.FullScreenLandscapeItemContainerStyle,
                l.FullScreenLandscapeGroupHeaderTemplate, l.FullScreenLandscapeItemsPanelTemplate, l.FullScreenLandscapeGroupedItemsPanelTemplate);
            try
            {
                Window.Current.SimulateResize(320, 768, ApplicationViewState.Snapped);
                // The snapped view style targets ListView, so the inner control becomes a
                // ListView; unsnapped it is a GridView again.
                Assert.IsType<ListView>(SuperLists.Inner(l));
                AssertInnerList(l, l.SnappedViewStyle, l.SnappedItemTemplate, l.FullScreenLandscapeItemContainerStyle,
                    l.FullScreenLandscapeGroupHeaderTemplate, l.SnappedItemsPanelTemplate, l.FullScreenLandscapeGroupedItemsPanelTemplate);
            }
            finally { SuperLists.Unsnap(); }
            Assert.IsType<GridView>(SuperLists.Inner(l));
        }

        /// <summary>Makes its grouped view in OnNavigatedTo, the way an app does (CollectionViewSource's properties in XAML order).</summary>
        public class GroupedPage : Page
        {
            /// <summary>
            /// Built without a source; OnNavigatedTo supplies the grouped view after the templates
            /// are already set.
            /// </summary>
            public readonly SuperListView List = Styled(null);

            public GroupedPage()
            {
                List.FullScreenLandscapeGroupMarginString = "0,0,40,0";
                Content = List;
            }

            protected override void OnNavigatedTo(NavigationEventArgs e)
            {
                // ItemsPath "Items" makes each anonymous object's Items array the members of its
                // group.
                List.ItemsSource = new CollectionViewSource { Source = e.Parameter, IsSourceGrouped = true, ItemsPath = new PropertyPath("Items") }.View;
            }
        }

        [Fact]
        public void GroupedSourceSetOnNavigationSwapsThePanelTemplates()
        {
            var frame = new Frame();
            Window.Current.Content = frame;
            frame.Navigate(typeof(GroupedPage), new[] { new { Key = "a", Items = new[] { "a1", "a2" } }, new { Key = "b", Items = new[] { "b1" } } });
            var l = ((GroupedPage)frame.Content).List;
            // With a grouped source the panel templates swap: the grouped one becomes the inner
            // ItemsPanel and the plain one the GroupStyle panel.
            AssertInnerList(l, l.FullScreenLandscapeViewStyle, l.FullScreenLandscapeItemTemplate, l.FullScreenLandscapeItemContainerStyle,
                l.FullScreenLandscapeGroupHeaderTemplate, l.FullScreenLandscapeGroupedItemsPanelTemplate, l.FullScreenLandscapeItemsPanelTemplate);
            Assert.Equal(new Thickness(0, 0, 40, 0), l.ActualGroupMargin);
            // The inner list enumerates every item across both groups.
            Assert.Equal(new object[] { "a1", "a2", "b1" }, SuperLists.Inner(l).ItemsSource as IEnumerable<object>);
        }

        [Fact]
        public void ItemSizesAndMarginsFollowTheViewStateAndTheControlSize()
        {
            Window.Current.Content = null;
            var l = new SuperListView
            {
                Width = 1200, Height = 800,
                ItemsSource = SuperLists.View(SuperLists.Groups()),
                FullScreenLandscapePanelMarginString = "1/10,0,0,1/8",
                FullScreenLandscapeGroupMarginString = "1/20,10",
            };
            SuperLists.Show(l);
            // Horizontal fractions use the width and vertical ones the height: 1/10 × 1200 = 120
            // left, 1/8 × 800 = 100 bottom.
            Assert.Equal(new Thickness(120, 0, 0, 100), l.ActualPanelMargin);
            // A two-part margin is horizontal then vertical: 1/20 × 1200 = 60 on each side, 10
            // above and below.
            Assert.Equal(new Thickness(60, 10, 60, 10), l.ActualGroupMargin);
            // Items get one eighth of what the panel margin leaves: (1200 − 120) / 8 wide and (800
            // − 100) / 8 high; the group margin is not subtracted.
            Assert.Equal(1080 / 8.0, l.ActualItemWidth);
            Assert.Equal(700 / 8.0, l.ActualItemHeight);

            l.Width = 1000;
            // At width 1000 the fractions give 100 and 50, and the item width (1000 − 100) / 8.
            Assert.Equal(new Thickness(100, 0, 0, 100), l.ActualPanelMargin);
            Assert.Equal(new Thickness(50, 10, 50, 10), l.ActualGroupMargin);
            Assert.Equal(900 / 8.0, l.ActualItemWidth);

            // FitItems: the height goes first, then as many items of about that width as fit share the width.
            l.FullScreenLandscapeItemHeightString = "1/4";
            l.FullScreenLandscapeItemWidthString = "FitItems";
            // 1/4 of 700 is 175; 900 / 175 ≈ 5.14, so five items fit and each gets 900 / 5 = 180.
            Assert.Equal(175, l.ActualItemHeight);
            Assert.Equal(900 / 5.0, l.ActualItemWidth);
            try
            {
                Window.Current.SimulateResize(320, 768, ApplicationViewState.Snapped);
                // Snapped, the item width is the whole 900 and the height 700 / 20 = 35; this list
                // sets no snapped lengths.
                Assert.Equal(900, l.ActualItemWidth);
                Assert.Equal(700 / 20.0, l.ActualItemHeight);
            }
            finally { SuperLists.Unsnap(); }
        }

        [Fact]
        public void GroupMarginIsThePanelMarginForAnUngroupedSource()
        {
            Window.Current.Content = null;
            var l = new SuperListView { ItemsSource = new[] { "a" }, FullScreenLandscapePanelMarginString = "120,0", FullScreenLandscapeGroupMarginString = "5" };
            SuperLists.Show(l);
            // With no groups the group margin is the panel margin, "120,0" giving 120 on both
            // sides, and "5" is ignored. The list fills the 1366-wide window, so items are (1366 −
            // 240) / 8 wide.
            Assert.Equal(new Thickness(120, 0, 120, 0), l.ActualGroupMargin);
            Assert.Equal(1126 / 8.0, l.ActualItemWidth);
        }

        [Fact]
        public void SelectionStaysInStepWithTheInnerList()
        {
            Window.Current.Content = null;
            var l = SuperLists.Show(new SuperListView { ItemsSource = new[] { "a", "b", "c" } });
            var inner = SuperLists.Inner(l);
            var changes = 0;
            l.SelectionChanged += (s, e) => changes++;

            l.SelectedItem = "b";
            Assert.Equal("b", inner.SelectedItem);
            inner.SelectedItem = "c";
            Assert.Equal("c", l.SelectedItem);
            // In single mode SelectedItems stays empty.
            Assert.Empty(l.SelectedItems);
            // Two changes raise two SelectionChanged events, though each one is copied to the
            // other side.
            Assert.Equal(2, changes);

            l.SelectionMode = ListViewSelectionMode.Multiple;
            inner.SelectedItems.Add("a");
            // In multiple mode an item added on the inner list becomes the outer SelectedItem and
            // appears in SelectedItems.
            Assert.Equal("a", l.SelectedItem);
            Assert.Equal(new object[] { "a" }, l.SelectedItems);
            l.SelectedItem = "b";
            // Setting SelectedItem adds to the selection instead of replacing it.
            Assert.Equal(new object[] { "a", "b" }, l.SelectedItems);
            l.SelectedItems.Remove("a");
            // The inner list still holds "c" from the single-mode selection, which the outer
            // SelectedItems never listed, so removing "a" leaves "c" then "b".
            Assert.Equal(new object[] { "c", "b" }, inner.SelectedItems);
        }

        [Theory]
        [InlineData(ListViewSelectionMode.Single, false)]
        [InlineData(ListViewSelectionMode.Extended, true)]
        public void SelectedItemsEditedInCodeReachTheInnerListOnlyInMultipleModes(ListViewSelectionMode mode, bool reaches)
        {
            Window.Current.Content = null;
            var l = SuperLists.Show(new SuperListView { ItemsSource = new[] { "a", "b" }, SelectionMode = mode });
            var inner = SuperLists.Inner(l);
            l.SelectedItems.Add("b");
            // Adding in code reaches the inner list in Extended mode but not in Single; Clear
            // empties it either way.
            Assert.Equal(reaches, inner.SelectedItems.Contains("b"));
            l.SelectedItems.Clear();
            Assert.Empty(inner.SelectedItems);
        }

        [Fact]
        public void SelectionMadeBeforeTheTemplateReachesTheInnerList()
        {
            Window.Current.Content = null;
            var l = new SuperListView { ItemsSource = new[] { "a", "b", "c" }, SelectionMode = ListViewSelectionMode.Multiple };
            l.SelectedItems.Add("a");
            l.SelectedItem = "c";
            SuperLists.Show(l);
            // Selections made before the template reach the inner list with SelectedItem "c"
            // first, then the SelectedItems entry "a".
            Assert.Equal(new object[] { "c", "a" }, SuperLists.Inner(l).SelectedItems);
        }

        [Fact]
        public void ItemTapAndGroupHeaderRaiseTheirEventsAndNavigate()
        {
            Window.Current.Content = null;
            var groups = SuperLists.Groups();
            var l = new SuperListView
            {
                ItemsSource = SuperLists.View(groups),
                PageDestinationTypeOnItemClick = typeof(SuperLists.ItemPage),
                PageDestinationTypeOnGroupHeaderClick = typeof(SuperLists.GroupPage),
            };
            var navigations = SuperLists.ShowInPage(l);
            var clicked = new List<object>();
            l.ItemClick += (s, e) => clicked.Add(e.Item);
            l.GroupHeaderClick += (s, e) => clicked.Add(e.Item);

            SuperLists.Inner(l).SimulateItemTap("b1");
            // The header command takes the group itself as its parameter.
            l.GroupHeaderCommand.Execute(groups[1]);
            Assert.Equal(new object[] { "b1", groups[1] }, clicked);
            Assert.Equal(new[] { typeof(SuperLists.ItemPage), typeof(SuperLists.GroupPage) }, navigations.Select(n => n.SourcePageType));
            // Each click raises its event and navigates to its page type, passing the tapped item
            // or the group as the parameter.
            Assert.Equal(new object[] { "b1", groups[1] }, navigations.Select(n => n.Parameter));
        }

        [Fact]
        public void ItemTapOutsideAPageOnlyRaisesItemClick()
        {
            Window.Current.Content = null;
            var l = SuperLists.Show(new SuperListView { ItemsSource = new[] { "a" }, PageDestinationTypeOnItemClick = typeof(SuperLists.ItemPage) });
            object clicked = null;
            l.ItemClick += (s, e) => clicked = e.Item;
            SuperLists.Inner(l).SimulateItemTap("a");
            // With no frame above the list there is nowhere to navigate; the tap still raises
            // ItemClick.
            Assert.Equal("a", clicked);
        }

        [Fact]
        public void NewListTypeKeepsTheSelectionAndOnlyTheNewListIsFollowed()
        {
            var part = new ListViewBaseContentControl { SelectionMode = ListViewSelectionMode.Multiple };
            var old = part.ListViewBase;
            old.SelectedItems.Add("a");
            var raised = 0;
            part.SelectionChanged += (s, e) => raised++;
            // A ListView style replaces the inner GridView with a ListView and carries the
            // selection over.
            part.ViewStyle = new Style(typeof(ListView));
            Assert.IsType<ListView>(part.ListViewBase);
            Assert.Equal(new object[] { "a" }, part.SelectedItems);
            old.SelectedItems.Add("b");
            // Changes on the old list no longer raise SelectionChanged; only the new list's do.
            Assert.Equal(0, raised);
            part.ListViewBase.SelectedItems.Add("b");
            Assert.Equal(1, raised);
        }

        [Fact]
        public void FirstVisibleGroupIsTheGroupLastScrolledTo()
        {
            var groups = SuperLists.Groups();
            var part = new ListViewBaseContentControl { ItemsSource = new[] { "a" } };
            // An ungrouped source has no group, so the result is null; a grouped one starts at its
            // first group.
            Assert.Null(part.GetFirstVisibleGroup());
            part.ItemsSource = SuperLists.View(groups);
            Assert.Same(groups[0], part.GetFirstVisibleGroup());
            part.ScrollIntoView(groups[1]);
            Assert.Same(groups[1], part.GetFirstVisibleGroup());
            // Scrolling to an item reports the group that holds it.
            part.ScrollIntoView("b1");
            Assert.Same(groups[1], part.GetFirstVisibleGroup());
        }

        [Fact]
        public void ItemLengthParsesFractionsPixelsAndFitItems()
        {
            // Spaces around fraction parts are ignored: 1/4 of 1000 is 250. A plain number is a
            // pixel size whatever the space.
            Assert.Equal(250, new ItemLength(" 1 / 4 ").ToDouble(1000, 0));
            Assert.Equal(120.5, new ItemLength("120.5").ToDouble(1000, 0));
            var fit = new ItemLength("fititems");
            // The keyword is matched without regard to case.
            Assert.Equal(ItemLengthUnitTypes.FitItems, fit.UnitType);
            // Space is shared among as many items of the given size as fit: 1000 / 300 ≈ 3.3, so
            // three items of 333.3. If none fits (200 < 300), or the size is 0, the whole space is
            // used.
            Assert.Equal(1000 / 3.0, fit.ToDouble(1000, 300));
            Assert.Equal(200, fit.ToDouble(200, 300));
            Assert.Equal(1000, fit.ToDouble(1000, 0));
            // More than one slash or an unknown word throws FormatException; null throws
            // ArgumentNullException.
            Assert.Throws<FormatException>(() => new ItemLength("1/2/3"));
            Assert.Throws<FormatException>(() => new ItemLength("wide"));
            Assert.Throws<ArgumentNullException>(() => new ItemLength(null));
        }

        [Fact]
        public void SuperMarginTakesOneTwoOrFourParts()
        {
            Assert.Equal(new Thickness(10, 10, 10, 10), new SuperMargin("10").ToThickness(100, 50));
            // Two parts are horizontal then vertical, fractions taken of the width 100 and height
            // 50: 1/10 gives 10 and 5.
            Assert.Equal(new Thickness(10, 5, 10, 5), new SuperMargin("1/10,1/10").ToThickness(100, 50));
            Assert.Equal(new Thickness(1, 2, 3, 4), new SuperMargin("1,2,3,4").ToThickness(100, 50));
            // Three parts are rejected.
            Assert.Throws<FormatException>(() => new SuperMargin("1,2,3"));
        }
    }
}
