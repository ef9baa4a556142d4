/*
 * Tests for SuperSemanticZoomListView that check how it derives GroupSource from a grouped view,
 * mirrors single and multiple selection both ways between itself and its ZoomInList and
 * ZoomOutList parts, and passes margins and span selectors on to those lists. They also check what
 * group, item and header taps do. Most tests empty Window.Current first and show the control
 * through SuperLists.Show so its template is applied, then look up the named parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Controls;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    /// <summary>
    /// The "App" collection runs these tests one after another, because they all use the same
    /// Window.Current.
    /// </summary>
    [Collection("App")]
    public class SuperSemanticZoomListViewTests
    {
        [Fact]
        public void GroupSourceListsTheGroupsAndFollowsNewOnes()
        {
            // Each test starts from an empty window, so only this test's control is in the visual
            // tree.
            Window.Current.Content = null;
            var groups = SuperLists.Groups();
            var zoom = SuperLists.Show(new SuperSemanticZoomListView { ItemsSource = SuperLists.View(groups) });
            // GroupSource holds the same groups, in order, as the list the view was built on.
            Assert.Equal(groups, (IEnumerable<object>)zoom.GroupSource);
            groups.Add(new List<string> { "c1" });
            // The same assertion holds after a group is added, so GroupSource follows later
            // changes to the group list.
            Assert.Equal(groups, (IEnumerable<object>)zoom.GroupSource);
            // The zoomed-out inner list uses GroupSource itself as its ItemsSource, which is
            // checked by reference.
            Assert.Same(zoom.GroupSource, SuperLists.Inner(SuperLists.Part(zoom, "ZoomOutList")).ItemsSource);
        }

        [Fact]
        public void UngroupedSourceIsPassedThroughAndTheOldViewIsLeft()
        {
            // This test never shows the control, so it checks GroupSource without an applied
            // template.
            var groups = SuperLists.Groups();
            var zoom = new SuperSemanticZoomListView { ItemsSource = SuperLists.View(groups) };
            var items = new[] { "a", "b" };
            // Replacing the grouped view with a plain array makes GroupSource that same array, and
            // adding a group to the earlier list afterwards leaves it unchanged.
            zoom.ItemsSource = items;
            Assert.Same(items, zoom.GroupSource);
            groups.Add(new List<string> { "c1" });
            Assert.Same(items, zoom.GroupSource);
        }

        [Fact]
        public void ItemAndGroupSelectionStayInStepWithTheLists()
        {
            Window.Current.Content = null;
            var groups = SuperLists.Groups();
            var zoom = SuperLists.Show(new SuperSemanticZoomListView { ItemsSource = SuperLists.View(groups) });
            var zoomIn = SuperLists.Part(zoom, "ZoomInList");
            var zoomOut = SuperLists.Part(zoom, "ZoomOutList");

            // In single selection, changes are checked in both directions, first for items and
            // then for groups.
            zoom.SelectedItem = "a2";
            Assert.Equal("a2", SuperLists.Inner(zoomIn).SelectedItem);
            SuperLists.Inner(zoomIn).SelectedItem = "b1";
            Assert.Equal("b1", zoom.SelectedItem);
            zoom.SelectedGroup = groups[1];
            Assert.Same(groups[1], SuperLists.Inner(zoomOut).SelectedItem);
            SuperLists.Inner(zoomOut).SelectedItem = groups[0];
            Assert.Same(groups[0], zoom.SelectedGroup);

            // Both modes are switched to Multiple before the SelectedItems and SelectedGroups
            // collections are used.
            zoom.ItemSelectionMode = ListViewSelectionMode.Multiple;
            zoom.GroupSelectionMode = ListViewSelectionMode.Multiple;
            zoom.SelectedItems.Add("a1");
            Assert.Contains("a1", SuperLists.Inner(zoomIn).SelectedItems);
            SuperLists.Inner(zoomIn).SelectedItems.Add("a2");
            // "a1" was added through the control and "a2" through the inner list, and the
            // control's collection lists them in that order.
            Assert.Equal(new object[] { "a1", "a2" }, zoom.SelectedItems);
            zoom.SelectedGroups.Add(groups[1]);
            Assert.Contains(groups[1], SuperLists.Inner(zoomOut).SelectedItems);
            SuperLists.Inner(zoomOut).SelectedItems.Remove(groups[1]);
            // Removing the group from the inner list also empties the control's SelectedGroups.
            Assert.Empty(zoom.SelectedGroups);
        }

        [Fact]
        public void SelectionMadeBeforeTheTemplateReachesTheLists()
        {
            Window.Current.Content = null;
            var groups = SuperLists.Groups();
            // All selection here is set before the control is shown, when no template parts exist
            // yet.
            var zoom = new SuperSemanticZoomListView { ItemsSource = SuperLists.View(groups), ItemSelectionMode = ListViewSelectionMode.Multiple, SelectedGroup = groups[1] };
            zoom.SelectedItems.Add("a1");
            zoom.SelectedItem = "b1";
            SuperLists.Show(zoom);
            // The order is "b1" then "a1": the single SelectedItem comes first and the
            // SelectedItems entries follow, even though "a1" was added first.
            Assert.Equal(new object[] { "b1", "a1" }, SuperLists.Inner(SuperLists.Part(zoom, "ZoomInList")).SelectedItems);
            Assert.Same(groups[1], SuperLists.Inner(SuperLists.Part(zoom, "ZoomOutList")).SelectedItem);
        }

        [Fact]
        public void FilledGroupMarginStringReachesTheZoomedInList()
        {
            Window.Current.Content = null;
            // "0,0,20,0" is read as left, top, right and bottom, giving Thickness(0, 0, 20, 0).
            var zoom = SuperLists.Show(new SuperSemanticZoomListView { ItemsSource = SuperLists.View(SuperLists.Groups()), FilledGroupMarginString = "0,0,20,0" });
            try
            {
                // The resize puts the window into the Filled state at 1024 by 768, and the finally
                // block calls SuperLists.Unsnap even when the assertion fails.
                Window.Current.SimulateResize(1024, 768, Windows.UI.ViewManagement.ApplicationViewState.Filled);
                Assert.Equal(new Thickness(0, 0, 20, 0), SuperLists.Part(zoom, "ZoomInList").ActualGroupMargin);
            }
            finally { SuperLists.Unsnap(); }
        }

        [Fact]
        public void SpanSelectorsReachTheLists()
        {
            Window.Current.Content = null;
            // The item selector is set before the control is shown and the group selector after,
            // so both orders are covered.
            var zoom = new SuperSemanticZoomListView { ItemColumnAndRowSpanSelector = (item, span) => Tuple.Create(2, 1) };
            SuperLists.Show(zoom);
            zoom.GroupColumnAndRowSpanSelector = (item, span) => Tuple.Create(1, 3);
            Assert.Equal(Tuple.Create(2, 1), SuperLists.Part(zoom, "ZoomInList").GetItemColumnAndRowSpanSelector("a"));
            Assert.Equal(Tuple.Create(1, 3), SuperLists.Part(zoom, "ZoomOutList").GetItemColumnAndRowSpanSelector("g"));
        }

        [Fact]
        public void GroupTapZoomsInOnThatGroup()
        {
            Window.Current.Content = null;
            var groups = SuperLists.Groups();
            var zoom = SuperLists.Show(new SuperSemanticZoomListView { ItemsSource = SuperLists.View(groups) });
            // Tree.Find returns the first SemanticZoom found in a depth-first walk under the
            // control.
            var semanticZoom = Tree.Find<SemanticZoom>(zoom);
            object clicked = null;
            zoom.GroupClick += (s, e) => clicked = e.Item;
            // The view is zoomed out before the tap, so the tap has to switch it back in.
            semanticZoom.IsZoomedInViewActive = false;
            SuperLists.Inner(SuperLists.Part(zoom, "ZoomOutList")).SimulateItemTap(groups[1]);
            Assert.True(semanticZoom.IsZoomedInViewActive);
            // The zoomed-in list is scrolled to the group object itself, and GroupClick reports
            // the same group.
            Assert.Same(groups[1], SuperLists.Inner(SuperLists.Part(zoom, "ZoomInList")).ScrolledIntoViewItem);
            Assert.Same(groups[1], clicked);
        }

        [Fact]
        public void ZoomingOutShowsTheGroupLastBroughtIntoView()
        {
            Window.Current.Content = null;
            var groups = SuperLists.Groups();
            var zoom = SuperLists.Show(new SuperSemanticZoomListView { ItemsSource = SuperLists.View(groups) });
            var semanticZoom = Tree.Find<SemanticZoom>(zoom);
            // Bringing "b1" into view and then zooming out scrolls the zoomed-out list to
            // groups[1], the group that holds "b1".
            semanticZoom.ZoomedInView.MakeVisible(new SemanticZoomLocation { Item = "b1" });
            semanticZoom.IsZoomedInViewActive = false;
            Assert.Same(groups[1], SuperLists.Inner(SuperLists.Part(zoom, "ZoomOutList")).ScrolledIntoViewItem);
        }

        [Fact]
        public void TapsRaiseTheirEventsAndNavigate()
        {
            Window.Current.Content = null;
            var groups = SuperLists.Groups();
            // With ZoomInOnGroupClick false, a group tap navigates to GroupPage rather than
            // zooming in.
            var zoom = new SuperSemanticZoomListView
            {
                ItemsSource = SuperLists.View(groups),
                ZoomInOnGroupClick = false,
                PageDestinationTypeOnItemClick = typeof(SuperLists.ItemPage),
                PageDestinationTypeOnGroupClick = typeof(SuperLists.GroupPage),
                PageDestinationTypeOnGroupHeaderClick = typeof(SuperLists.HeaderPage),
            };
            // ShowInPage returns the list that records each navigation.
            var navigations = SuperLists.ShowInPage(zoom);
            var clicked = new List<object>();
            zoom.ItemClick += (s, e) => clicked.Add(e.Item);
            zoom.GroupClick += (s, e) => clicked.Add(e.Item);
            zoom.GroupHeaderClick += (s, e) => clicked.Add(e.Item);
            var zoomIn = SuperLists.Part(zoom, "ZoomInList");
            var zoomOut = SuperLists.Part(zoom, "ZoomOutList");

            SuperLists.Inner(zoomIn).SimulateItemTap("a1");
            // A header tap is produced by running GroupHeaderCommand with the group.
            zoomIn.GroupHeaderCommand.Execute(groups[0]);
            SuperLists.Inner(zoomOut).SimulateItemTap(groups[1]);
            // Each of the three taps raises one event, in tap order.
            Assert.Equal(new object[] { "a1", groups[0], groups[1] }, clicked);
            Assert.Equal(new[] { typeof(SuperLists.ItemPage), typeof(SuperLists.HeaderPage), typeof(SuperLists.GroupPage) }, navigations.Select(n => n.SourcePageType));
            // Each navigation carries the tapped object as its parameter, in the same order as the
            // events.
            Assert.Equal(clicked, navigations.Select(n => n.Parameter));
        }
    }
}
