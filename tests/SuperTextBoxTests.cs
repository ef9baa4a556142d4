/*
 * Tests for SuperTextBox that check the placeholder's visibility, the text-change command and the
 * invalid border. The box is shown in the window so its template applies, and named parts are then
 * found by walking the visual tree.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Helpers;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class SuperTextBoxTests
    {
        static T Part<T>(SuperTextBox box, string name) where T : FrameworkElement
        {
            // Single throws when no element, or more than one element, of that type has the name.
            return Tree.Descendants(box).OfType<T>().Single(e => e.Name == name);
        }

        [Fact]
        public void TypingHidesThePlaceholderEmptyingShowsItAndTheCommandGetsTheText()
        {
            Window.Current.Content = null;
            var texts = new List<object>();
            // DelegateCommand adds each text it receives to texts, so the calls can be checked
            // afterwards.
            var box = new SuperTextBox { Placeholder = "Search", TextChangedCommand = new DelegateCommand(texts.Add) };
            Window.Current.Content = box;
            var placeholder = Part<TextBlock>(box, "PlaceholderTextBlock");
            Assert.Equal("Search", placeholder.Text);
            Assert.Equal(Visibility.Visible, placeholder.Visibility);

            box.Text = "abc";
            Assert.Equal(Visibility.Collapsed, placeholder.Visibility);
            // Emptying the text shows the placeholder again.
            box.Text = "";
            Assert.Equal(Visibility.Visible, placeholder.Visibility);
            // The command received one call for each change, "abc" and then the empty string.
            Assert.Equal(new object[] { "abc", "" }, texts);
        }

        [Fact]
        public void InvalidShowsTheInvalidBorderAndValidHidesIt()
        {
            Window.Current.Content = null;
            var box = new SuperTextBox();
            Window.Current.Content = box;
            var border = Part<Border>(box, "InvalidBorder");
            Assert.Equal(Visibility.Collapsed, border.Visibility);

            // IsValid false shows the border with a solid red brush, and setting it back to true
            // collapses the border again.
            box.IsValid = false;
            Assert.Equal(Visibility.Visible, border.Visibility);
            Assert.Equal(Windows.UI.Colors.Red, ((Windows.UI.Xaml.Media.SolidColorBrush)border.BorderBrush).Color);
            box.IsValid = true;
            Assert.Equal(Visibility.Collapsed, border.Visibility);
        }
    }
}
