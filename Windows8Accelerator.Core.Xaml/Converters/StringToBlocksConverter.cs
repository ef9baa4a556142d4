using Windows8Accelerator.Core.Xaml.Controls.RichText;
using Windows8Accelerator.Core.Xaml.Helpers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using System;

namespace Windows8Accelerator.Core.Xaml.Converters
{
	/// <summary>
	/// Converter that can take an HTML string and translate it to an instance of 
	/// <see cref="RichTextBlock"/>.
	/// 
	/// This is used by the behavior to allow binding to the HTML and allow rendering.
	/// </summary>
	public class StringToBlocksConverter : DependencyObject
	{
		#region Public properties

		public static string GetHtmlSource(RichTextBlock richTextBlock)
		{
			return (string)richTextBlock.GetValue(HtmlSourceProperty);
		}

		public static void SetHtmlSource(RichTextBlock richTextBlock, string value)
		{
			richTextBlock.SetValue(HtmlSourceProperty, value);
		}

		public static readonly DependencyProperty HtmlSourceProperty =
		  DependencyProperty.Register("HtmlSource", typeof(string), typeof(StringToBlocksConverter), new PropertyMetadata("", PropertyChangedCallback));

		/// <summary>
		/// Each change starts a fresh loader with no await, so a quick second change can begin
		/// before the first load ends.
		/// </summary>
		private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is RichTextBlock && e.NewValue is string)
			{
				RichTextBlockHtmlLoader loader = new RichTextBlockHtmlLoader();
				// No need to use await here. Fire and forget
				loader.LoadAsync(d as RichTextBlock, e.NewValue as string);
			}
		}

		public static ParagraphHtmlSource GetParagraphHtmlSource(Paragraph paragraph)
		{
			return (ParagraphHtmlSource)paragraph.GetValue(ParagraphHtmlSourceProperty);
		}

		public static void SetParagraphHtmlSource(Paragraph paragraph, ParagraphHtmlSource value)
		{
			paragraph.SetValue(ParagraphHtmlSourceProperty, value);
		}

		/// <summary>
		/// The default is null, so the getter gives null on an unset paragraph.
		/// </summary>
		public static readonly DependencyProperty ParagraphHtmlSourceProperty =
		  DependencyProperty.Register("ParagraphHtmlSource", typeof(ParagraphHtmlSource), typeof(StringToBlocksConverter), new PropertyMetadata(null, ParagraphHtmlSourcePropertyChangedCallback));

		private static void ParagraphHtmlSourcePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is Paragraph && e.NewValue is ParagraphHtmlSource)
			{
				Paragraph paragraph = d as Paragraph;
				ParagraphHtmlSource paragraphHtmlSource = e.NewValue as ParagraphHtmlSource;
				// The handler is added on every new value and never taken off, and any property
				// change reloads the whole HTML.
				paragraphHtmlSource.PropertyChanged += (s1, e1) =>
				{
					if (paragraphHtmlSource.RichTextBlock != null)
					{
						RichTextBlockHtmlLoader loader = new RichTextBlockHtmlLoader();
						// No need to use await here. Fire and forget
						loader.LoadAsync(paragraphHtmlSource.RichTextBlock, paragraphHtmlSource.HtmlSource);
					}
				};
			}
		}

		#endregion Public properties
	}
}
