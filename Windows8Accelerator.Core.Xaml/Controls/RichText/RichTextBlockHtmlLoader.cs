using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Windows8Accelerator.Core.Xaml.Converters;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;

namespace Windows8Accelerator.Core.Xaml.Controls.RichText
{
	/// <summary>
	/// Turns HTML into paragraphs of a RichTextBlock; images and links become clickable elements
	/// that raise ImageClick and HyperlinkClick.
	/// </summary>
	public class RichTextBlockHtmlLoader
	{
		private static readonly HashSet<string> BlockElements = new HashSet<string>
		{
			"p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "ul", "ol", "blockquote", "pre",
			"table", "tr", "td", "th", "dl", "dt", "dd", "section", "article", "header", "footer",
			"nav", "aside", "figure", "figcaption", "address", "hr", "body", "html",
		};

		private static readonly HashSet<string> IgnoredElements = new HashSet<string>
		{
			"head", "title", "script", "style", "meta", "link",
		};

		public event EventHandler<ImageClickEventArgs> ImageClick;

		public event EventHandler<HyperlinkClickEventArgs> HyperlinkClick;

		/// <summary>
		/// Appends the blocks made from html to the RichTextBlock; the work is done before the
		/// returned task completes.
		/// </summary>
		public async Task LoadAsync(RichTextBlock richTextBlock, string html)
		{
			if (richTextBlock == null || string.IsNullOrEmpty(html))
				return;

			// Decoded first, as HtmlHelper does, so encoded markup becomes real tags.
			var htmlDoc = new HtmlDocument();
			htmlDoc.LoadHtml(WebUtility.HtmlDecode(html));

			Paragraph paragraph = null;
			AddBlocks(htmlDoc.DocumentNode, richTextBlock, ref paragraph, false);
		}

		/// <summary>
		/// Each block element gets its own paragraphs; inline content between blocks is gathered
		/// into the paragraph that is open, which is started on demand.
		/// </summary>
		private void AddBlocks(HtmlNode parent, RichTextBlock richTextBlock, ref Paragraph paragraph, bool preformatted)
		{
			foreach (var node in parent.ChildNodes)
			{
				if (IsBlock(node))
				{
					paragraph = null;
					AddBlocks(node, richTextBlock, ref paragraph, preformatted || node.Name.ToLowerInvariant() == "pre");
					paragraph = null;
					continue;
				}

				var inline = CreateInline(node, preformatted);
				if (inline == null)
					continue;

				if (paragraph == null)
				{
					paragraph = new Paragraph();
					richTextBlock.Blocks.Add(paragraph);
				}
				paragraph.Inlines.Add(inline);
			}
		}

		private void AddInlines(HtmlNode parent, InlineCollection inlines, bool preformatted)
		{
			foreach (var node in parent.ChildNodes)
			{
				var inline = CreateInline(node, preformatted);
				if (inline != null)
					inlines.Add(inline);
			}
		}

		private Inline CreateInline(HtmlNode node, bool preformatted)
		{
			if (node.NodeType == HtmlNodeType.Text)
				return CreateRun(node, preformatted);

			if (node.NodeType != HtmlNodeType.Element)
				return null;

			var name = node.Name.ToLowerInvariant();
			if (IgnoredElements.Contains(name))
				return null;

			switch (name)
			{
				case "br":
					return new LineBreak();
				case "b":
				case "strong":
					return FillSpan(new Bold(), node, preformatted);
				case "i":
				case "em":
					return FillSpan(new Italic(), node, preformatted);
				case "u":
					return FillSpan(new Underline(), node, preformatted);
				case "img":
					return CreateImage(node);
				case "a":
					if (node.Attributes.Contains("href"))
						return CreateHyperlink(node);
					break;
			}

			// Any other element, or a block inside an inline, only contributes its content.
			return FillSpan(new Span(), node, preformatted);
		}

		private Inline FillSpan(Span span, HtmlNode node, bool preformatted)
		{
			AddInlines(node, span.Inlines, preformatted || node.Name.ToLowerInvariant() == "pre");
			return span.Inlines.Count > 0 ? span : null;
		}

		private Inline CreateRun(HtmlNode node, bool preformatted)
		{
			var text = WebUtility.HtmlDecode(((HtmlTextNode)node).Text);

			if (!preformatted)
			{
				text = CollapseWhitespace(text);
				// As in a browser, white space at the start or end of a line is not shown.
				if (StartsLine(node))
					text = text.TrimStart(' ');
				if (EndsLine(node))
					text = text.TrimEnd(' ');
			}

			if (text.Length == 0)
				return null;

			return new Run { Text = text };
		}

		private Inline CreateImage(HtmlNode node)
		{
			if (!node.Attributes.Contains("src"))
				return null;

			var args = new ImageClickEventArgs
			{
				ImageSource = node.Attributes["src"].Value,
				AlternateText = node.Attributes.Contains("alt") ? node.Attributes["alt"].Value : null
			};

			ImageSource source;
			try
			{
				source = new StringToImageConverter().Convert(args.ImageSource, typeof(ImageSource), null, null) as ImageSource;
			}
			catch (UriFormatException)
			{
				// A malformed address skips this image rather than the rest of the HTML.
				return null;
			}

			var image = new Image { Source = source };
			image.Tapped += (s, e) => OnImageClick(args);

			return new InlineUIContainer { Child = image };
		}

		private Inline CreateHyperlink(HtmlNode node)
		{
			var args = new HyperlinkClickEventArgs
			{
				Link = node.Attributes["href"].Value,
				Text = CollapseWhitespace(WebUtility.HtmlDecode(node.InnerText)).Trim(' ')
			};

			// A link without text (an image link, say) shows its address so it can still be
			// clicked.
			var button = new HyperlinkButton { Content = args.Text.Length > 0 ? args.Text : args.Link };
			button.Click += (s, e) => OnHyperlinkClick(args);

			return new InlineUIContainer { Child = button };
		}

		private void OnImageClick(ImageClickEventArgs args)
		{
			if (ImageClick != null)
				ImageClick(this, args);
		}

		private void OnHyperlinkClick(HyperlinkClickEventArgs args)
		{
			if (HyperlinkClick != null)
				HyperlinkClick(this, args);
		}

		private static bool IsBlock(HtmlNode node)
		{
			return node.NodeType == HtmlNodeType.Element && BlockElements.Contains(node.Name.ToLowerInvariant());
		}

		private static bool BreaksLine(HtmlNode node)
		{
			return node == null || node.NodeType == HtmlNodeType.Document || IsBlock(node) || node.Name.ToLowerInvariant() == "br";
		}

		private static bool StartsLine(HtmlNode node)
		{
			return node.PreviousSibling == null ? BreaksLine(node.ParentNode) || StartsLine(node.ParentNode) : BreaksLine(node.PreviousSibling);
		}

		private static bool EndsLine(HtmlNode node)
		{
			return node.NextSibling == null ? BreaksLine(node.ParentNode) || EndsLine(node.ParentNode) : BreaksLine(node.NextSibling);
		}

		/// <summary>
		/// Only HTML white space is collapsed; non-breaking spaces are kept.
		/// </summary>
		private static string CollapseWhitespace(string text)
		{
			return Regex.Replace(text, @"[ \t\r\n\f]+", " ");
		}
	}
}
