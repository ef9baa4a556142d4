/*
 * Tests how SuperFlyout opens in a Popup, where it sits in a 1366 by 768 window, and how it
 * closes. InPanel replaces the window content with a Grid holding the flyout; Show moves the
 * flyout's InternalContent into a Popup, which PopupOf finds as that content's parent. Closing
 * raises OnClosing once with its reason, closes and empties the popup and moves it off to the
 * right. A flyout built with true as its first argument also leaves its panel on closing, while
 * one built with false stays.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows8Accelerator.Core.Xaml.Controls;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class SuperFlyoutTests
    {
        /// <summary>
        /// Hands back the panel so a test can check later whether the flyout is still in it.
        /// </summary>
        static SuperFlyout InPanel(SuperFlyout flyout, out Grid panel)
        {
            Window.Current.Content = null;
            panel = new Grid();
            panel.Children.Add(flyout);
            Window.Current.Content = panel;
            return flyout;
        }

        static Popup PopupOf(SuperFlyout flyout)
        {
            // Yields null when the content has no Popup parent.
            return VisualTreeHelper.GetParent(flyout.InternalContent) as Popup;
        }

        [Fact]
        public void RightFlyoutShowsTemplateContentInLightDismissPopupAtRightEdgeFullHeight()
        {
            Grid panel;
            var content = new TextBlock { Text = "Settings" };
            var flyout = InPanel(new SuperFlyout(true, SuperFlyoutPosition.Right) { Width = 646, Content = content }, out panel);
            flyout.Show();
            var popup = PopupOf(flyout);
            Assert.True(popup.IsOpen);
            Assert.True(popup.IsLightDismissEnabled);
            Assert.Contains(content, Tree.Descendants(popup));
            Assert.Contains(Tree.Descendants(popup).OfType<Button>(), b => b.Name == "BackButton");
            // A right flyout of width 646 starts at 1366 − 646 = 720 and takes the full 768
            // height.
            Assert.Equal(720, Canvas.GetLeft(popup));
            Assert.Equal(768, flyout.InternalContent.ActualHeight);
            Assert.Equal(646, flyout.InternalContent.ActualWidth);
            var host = Tree.Find<ContentControl>(flyout);
            // The content has moved into the popup, so the template's ContentControl is collapsed
            // and empty.
            Assert.Equal(Visibility.Collapsed, host.Visibility);
            Assert.Null(host.Content);
        }

        [Fact]
        public void CenteredFlyoutIsPlacedInTheMiddleOfTheWindow()
        {
            Grid panel;
            var flyout = InPanel(new SuperFlyout(true, SuperFlyoutPosition.Center) { Width = 646, Height = 400 }, out panel);
            flyout.Show();
            var popup = PopupOf(flyout);
            // Centered: Left (1366 − 646) / 2 = 360 and Top (768 − 400) / 2 = 184.
            Assert.Equal(360, Canvas.GetLeft(popup));
            Assert.Equal(184, Canvas.GetTop(popup));
            Assert.Equal(400, flyout.InternalContent.ActualHeight);
        }

        [Theory]
        [InlineData(SuperFlyoutCloseReason.BackButton)]
        [InlineData(SuperFlyoutCloseReason.LightDismissal)]
        [InlineData(SuperFlyoutCloseReason.Other)]
        public void EachWayOfClosingHidesWithItsReasonAndLeavesThePanel(SuperFlyoutCloseReason reason)
        {
            Grid panel;
            var flyout = InPanel(new SuperFlyout(true, SuperFlyoutPosition.Right) { Width = 646 }, out panel);
            var reasons = new List<SuperFlyoutCloseReason>();
            flyout.OnClosing += (s, r) => reasons.Add(r);
            flyout.Show();
            var popup = PopupOf(flyout);

            // Three ways to close: clicking the template's BackButton, setting IsOpen to false as
            // light dismissal does, and deactivating the window, reported as Other.
            if (reason == SuperFlyoutCloseReason.BackButton)
                Tree.Descendants(flyout.InternalContent).OfType<Button>().Single(b => b.Name == "BackButton").SimulateClick();
            else if (reason == SuperFlyoutCloseReason.LightDismissal)
                popup.IsOpen = false;
            else
                Window.Current.SimulateDeactivate();

            Assert.Equal(new[] { reason }, reasons);
            Assert.False(popup.IsOpen);
            Assert.Null(popup.Child);
            Assert.Null(VisualTreeHelper.GetParent(flyout.InternalContent));
            // Left goes to 1366, the window width, just past the right edge.
            Assert.Equal(1366, Canvas.GetLeft(popup));
            Assert.Empty(panel.Children);
            // Hidden, it no longer listens to the window.
            Window.Current.SimulateDeactivate();
            Assert.Single(reasons);
        }

        [Fact]
        public void ShowingAgainReusesTheContentAndListensToTheWindowOnce()
        {
            Grid panel;
            var flyout = InPanel(new SuperFlyout(false, SuperFlyoutPosition.Right) { Width = 646 }, out panel);
            var reasons = new List<SuperFlyoutCloseReason>();
            flyout.OnClosing += (s, r) => reasons.Add(r);
            flyout.Show();
            var content = flyout.InternalContent;
            var first = PopupOf(flyout);
            Window.Current.SimulateDeactivate();
            Assert.Contains(flyout, panel.Children);

            // A second Show while already open must not add another window listener: the final
            // deactivation adds one Other, not two.
            flyout.Show();
            flyout.Show();
            var popup = PopupOf(flyout);
            // Each Show makes a new Popup but moves the same InternalContent into it.
            Assert.NotSame(first, popup);
            Assert.Same(content, flyout.InternalContent);
            Assert.Same(content, popup.Child);
            Assert.True(popup.IsOpen);
            Assert.Equal(720, Canvas.GetLeft(popup));
            Window.Current.SimulateDeactivate();
            Assert.Equal(new[] { SuperFlyoutCloseReason.Other, SuperFlyoutCloseReason.Other }, reasons);
        }

        [Fact]
        public void BorderBrushFollowsBackgroundDarkenedIntoTheTemplate()
        {
            Grid panel;
            var flyout = InPanel(new SuperFlyout(false, SuperFlyoutPosition.Right) { Width = 646 }, out panel);
            // 204 is 255 × 0.8, the same darkening as below applied to full-intensity channels.
            Assert.Equal(Color.FromArgb(255, 204, 204, 204), ((SolidColorBrush)flyout.BorderBrush).Color);
            flyout.Background = new SolidColorBrush(Color.FromArgb(128, 100, 50, 10));
            // Each colour channel is scaled by 0.8 and alpha is kept: 100, 50 and 10 become 80, 40
            // and 8.
            Assert.Equal(Color.FromArgb(128, 80, 40, 8), ((SolidColorBrush)flyout.BorderBrush).Color);
            flyout.Show();
            var border = (Border)flyout.InternalContent;
            // The template Border uses the very same brush objects.
            Assert.Same(flyout.Background, border.Background);
            Assert.Same(flyout.BorderBrush, border.BorderBrush);
            flyout.Background = null;
            // With no background there is no border brush.
            Assert.Null(flyout.BorderBrush);
        }

        [Fact]
        public void RightAndCenteredFlyoutsTakeTheirStylesFromGenericXaml()
        {
            var right = new SuperFlyout(false, SuperFlyoutPosition.Right);
            var center = new SuperFlyout(false, SuperFlyoutPosition.Center);
            // Right flyouts get a one-pixel left border only; centered ones get one all round and
            // a white background.
            Assert.Equal(new Thickness(1, 0, 0, 0), right.BorderThickness);
            Assert.Equal(new Thickness(1), center.BorderThickness);
            Assert.Equal(Colors.White, ((SolidColorBrush)center.Background).Color);
            Assert.Equal(typeof(SuperFlyout), right.Template.TargetType);
            Assert.Equal(typeof(SuperFlyout), center.Template.TargetType);
        }
    }
}
