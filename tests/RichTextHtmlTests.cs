/*
 * Checks how HTML becomes RichTextBlock content through RichTextBlockHtmlLoader, the
 * SuperRichTextBlock control and the StringToBlocksConverter attached properties. Show flattens
 * each paragraph into a short notation so whole results compare as string arrays: run text as is,
 * a line break as "|", bold, italic and underline wrapped in *, / and _, a hyperlink button as its
 * content in brackets, and any other embedded control as "[img]". Part picks the first embedded
 * control of a type so a test can simulate a tap or click. SuperRichTextBlock tests put the
 * control into Window.Current.Content so its template applies, and reach the inner RichTextBlock
 * through Inner.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows8Accelerator.Core.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Controls.RichText;
using Windows8Accelerator.Core.Xaml.Converters;
using Windows8Accelerator.Core.Xaml.Helpers;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    /// <summary>
    /// Tests in the App collection run one at a time, so the ones that swap Window.Current.Content
    /// do not overlap.
    /// </summary>
    [Collection("App")]
    public class RichTextHtmlTests
    {
        const string Html = "<h1>Title</h1>\n<p>Some <b>bold</b>, <i>italic</i> and <u>under</u><br>next</p>\n" +
            "<p><a href=\"http://h.test/l\">Go\n there</a> <img src=\"http://h.test/i.png\" alt=\"Pic\"></p>";
        /// <summary>
        /// One string per block: the &lt;br&gt; becomes "|", the newline inside the link text
        /// collapses to one space, and the image appears as "[img]".
        /// </summary>
        static readonly string[] Shown = { "Title", "Some *bold*, /italic/ and _under_|next", "[Go there] [img]" };

        static string Show(IEnumerable<Inline> inlines)
        {
            // Bold, Italic and Underline derive from Span, so they are tested before the plain
            // Span case or their markers would be lost. Any other inline is cast to
            // InlineUIContainer, so an unexpected inline type throws InvalidCastException.
            return string.Concat(inlines.Select(i => i is Run ? ((Run)i).Text : i is LineBreak ? "|"
                : i is Bold ? "*" + Show(((Span)i).Inlines) + "*" : i is Italic ? "/" + Show(((Span)i).Inlines) + "/"
                : i is Underline ? "_" + Show(((Span)i).Inlines) + "_" : i is Span ? Show(((Span)i).Inlines)
                : ((InlineUIContainer)i).Child is HyperlinkButton ? "[" + ((HyperlinkButton)((InlineUIContainer)i).Child).Content + "]" : "[img]"));
        }

        /// <summary>
        /// Casts every block to Paragraph, so a test that uses this also fails if any other kind of
        /// block is produced.
        /// </summary>
        static string[] Show(IEnumerable<Block> blocks) { return blocks.Select(b => Show(((Paragraph)b).Inlines)).ToArray(); }

        static T Part<T>(IEnumerable<Block> blocks) where T : UIElement
        {
            // Looks only at each paragraph's top-level inlines, not inside spans; First throws if
            // no such control exists.
            return blocks.OfType<Paragraph>().SelectMany(p => p.Inlines).OfType<InlineUIContainer>().Select(c => c.Child).OfType<T>().First();
        }

        static Paragraph Para(string text) { var p = new Paragraph(); p.Inlines.Add(new Run { Text = text }); return p; }

        /// <summary>
        /// The inner RichTextBlock lives in the control's template, so it is found only once the
        /// control is in the window.
        /// </summary>
        static RichTextBlock Inner(SuperRichTextBlock control) { return Tree.Find<RichTextBlock>(control); }

        [Fact]
        public async Task LoadAsyncBuildsBlocksAndRaisesClicks()
        {
            var rtb = new RichTextBlock();
            var loader = new RichTextBlockHtmlLoader();
            ImageClickEventArgs image = null;
            HyperlinkClickEventArgs link = null;
            // Handlers are attached before LoadAsync so the simulated tap and click below are
            // captured.
            loader.ImageClick += (s, e) => image = e;
            loader.HyperlinkClick += (s, e) => link = e;
            await loader.LoadAsync(rtb, Html);
            Assert.Equal(Shown, Show(rtb.Blocks));
            Part<Image>(rtb.Blocks).SimulateTap();
            Assert.Equal("http://h.test/i.png", image.ImageSource);
            Assert.Equal("Pic", image.AlternateText);
            Part<HyperlinkButton>(rtb.Blocks).SimulateClick();
            Assert.Equal("http://h.test/l", link.Link);
            // The reported text is the collapsed form, with the newline in the markup turned into
            // a space.
            Assert.Equal("Go there", link.Text);
        }

        [Fact]
        public async Task LoadAsyncCollapsesWhitespaceKeepsPreAndSplitsTextAroundBlocks()
        {
            var rtb = new RichTextBlock();
            await new RichTextBlockHtmlLoader().LoadAsync(rtb, "<div> a \n <p>  b \t c  </p> d <pre>x\n  y</pre></div><span> e </span>");
            // Text before, between and after block elements each becomes its own paragraph.
            // Whitespace runs collapse to one space and ends are trimmed, while <pre> keeps its
            // newline and indent.
            Assert.Equal(new[] { "a", "b c", "d", "x\n  y", "e" }, Show(rtb.Blocks));
        }

        [Fact]
        public async Task LoadAsyncSkipsHeadScriptAndBadImagesAndShowsAddressOfTextlessLink()
        {
            var rtb = new RichTextBlock();
            var loader = new RichTextBlockHtmlLoader();
            await loader.LoadAsync(rtb, null);
            await loader.LoadAsync(rtb, "");
            // Null and empty input both leave no blocks.
            Assert.Empty(rtb.Blocks);
            // The head and the script body yield no text; an img without src and one with an
            // unparseable src yield nothing; a link holding only an image shows its href as the
            // button text; an anchor with just a name stays plain text in the same paragraph.
            await loader.LoadAsync(rtb, "<html><head><title>T</title></head><body><script>x()</script><p><img alt=\"none\"><img src=\"http://[bad\">" +
                "<a href=\"http://h.test/l\"><img src=\"i.png\"></a><a name=\"n\">plain</a></p></body></html>");
            Assert.Equal(new[] { "[http://h.test/l]plain" }, Show(rtb.Blocks));
        }

        [Fact]
        public void SuperRichTextBlockLoadsHtmlSourceAndKeepsCodeBlocks()
        {
            Window.Current.Content = null;
            var control = new SuperRichTextBlock { HtmlSource = "<p>first</p>" };
            var code = Para("code");
            control.Blocks.Add(code);
            Window.Current.Content = control;
            // Code-added blocks come before the HTML blocks in the inner RichTextBlock.
            Assert.Equal(new[] { "code", "first" }, Show(Inner(control).Blocks));
            control.HtmlSource = "<p>second</p><p>third</p>";
            // Replacing HtmlSource swaps only the HTML-derived blocks.
            Assert.Equal(new[] { "code", "second", "third" }, Show(Inner(control).Blocks));
            Window.Current.Content = null;
        }

        [Fact]
        public void SuperRichTextBlockBlocksChangedLaterFollowIntoInnerBlock()
        {
            Window.Current.Content = null;
            var control = new SuperRichTextBlock();
            Window.Current.Content = control;
            control.HtmlSource = "<p>html</p>";
            var added = Para("added");
            control.Blocks.Add(added);
            Assert.Equal(new[] { "html", "added" }, Show(Inner(control).Blocks));
            control.Blocks.Remove(added);
            Assert.Equal(new[] { "html" }, Show(Inner(control).Blocks));
            control.Blocks.Add(added);
            // Clear removes only code-added blocks; the HTML blocks stay.
            control.Blocks.Clear();
            Assert.Equal(new[] { "html" }, Show(Inner(control).Blocks));
            Window.Current.Content = null;
        }

        [Fact]
        public void SuperRichTextBlockColumnWidthNegativeFollowsControlWidth()
        {
            Window.Current.Content = null;
            // A negative ColumnWidth makes InternalColumnWidth, and the inner block's Width, track
            // the control's Width.
            var control = new SuperRichTextBlock { ColumnWidth = -1, Width = 900 };
            var grid = new Grid();
            grid.Children.Add(control);
            Window.Current.Content = grid;
            Assert.Equal(900, control.InternalColumnWidth);
            control.Width = 700;
            Assert.Equal(700, control.InternalColumnWidth);
            Assert.Equal(700, Inner(control).Width);
            // Once ColumnWidth is positive it wins: a later Width of 500 leaves the inner width at
            // 300.
            control.ColumnWidth = 300;
            control.Width = 500;
            Assert.Equal(300, Inner(control).Width);
            Window.Current.Content = null;
        }

        [Fact]
        public void SuperRichTextBlockRunsCommandsBeforeEvents()
        {
            Window.Current.Content = null;
            var calls = new List<object>();
            // Every command and handler appends a label then a payload, so even indexes hold
            // labels and odd indexes the arguments.
            var control = new SuperRichTextBlock
            {
                ImageClickCommand = new DelegateCommand(p => calls.AddRange(new[] { "command", p })),
                HyperlinkClickCommand = new DelegateCommand(p => calls.AddRange(new[] { "command", p })),
                HtmlSource = Html
            };
            control.ImageClick += (s, e) => calls.AddRange(new object[] { "event", e });
            control.HyperlinkClick += (s, e) => calls.AddRange(new object[] { "event", e });
            Window.Current.Content = control;
            Part<Image>(Inner(control).Blocks).SimulateTap();
            Part<HyperlinkButton>(Inner(control).Blocks).SimulateClick();
            Assert.Equal(new[] { "command", "event", "command", "event" }, calls.Where((c, i) => i % 2 == 0));
            Assert.Equal("Pic", ((ImageClickEventArgs)calls[1]).AlternateText);
            // The command parameter is the very ImageClickEventArgs object the event receives;
            // likewise for the hyperlink below.
            Assert.Same(calls[1], calls[3]);
            Assert.Equal("http://h.test/l", ((HyperlinkClickEventArgs)calls[5]).Link);
            Assert.Same(calls[5], calls[7]);
            Window.Current.Content = null;
        }

        [Fact]
        public void SetHtmlSourceFillsRichTextBlock()
        {
            var rtb = new RichTextBlock();
            // The attached setter fills the block synchronously; nothing is awaited before the
            // check.
            StringToBlocksConverter.SetHtmlSource(rtb, Html);
            Assert.Equal(Shown, Show(rtb.Blocks));
        }

        [Fact]
        public void ParagraphHtmlSourceReloadsItsRichTextBlock()
        {
            Assert.Null(StringToBlocksConverter.GetParagraphHtmlSource(new Paragraph()));
            var rtb = new RichTextBlock();
            var source = new ParagraphHtmlSource { HtmlSource = "<p>early</p>" };
            StringToBlocksConverter.SetParagraphHtmlSource(new Paragraph(), source);
            source.HtmlSource = "<p>nowhere</p>";
            // Assigning RichTextBlock loads the source's current HtmlSource, "nowhere" rather than
            // "early".
            source.RichTextBlock = rtb;
            Assert.Equal(new[] { "nowhere" }, Show(rtb.Blocks));
            source.HtmlSource = "<p>changed</p>";
            // Later changes reload the assigned block; Contains checks only that the new text is
            // present.
            Assert.Contains("changed", Show(rtb.Blocks));
        }
    }
}
