/*
 * Hosts rich text in a templated control: blocks given in Blocks, which is also the XAML content,
 * are mirrored into the template's RichTextBlock, and an HTML string in HtmlSource is turned into
 * further blocks by a RichTextBlockHtmlLoader. Nothing reaches the inner block until
 * OnApplyTemplate finds that template part. That call copies Blocks and runs the first HTML load,
 * and later Blocks and HtmlSource changes are applied directly. Image and hyperlink clicks raised
 * by the loader are passed on through both a command and an event. InternalColumnWidth is derived
 * from ColumnWidth and the control's actual width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Windows8Accelerator.Core.Xaml.Controls.RichText;
using Windows8Accelerator.Core.Xaml.Html;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace Windows8Accelerator.Core.Xaml.Controls
{
	[TemplatePart(Name = "richTextColumns", Type = typeof(RichTextColumns))]
	[TemplatePart(Name = "richTextBlock", Type = typeof(RichTextBlock))]
	[ContentProperty(Name="Blocks")]
	public class SuperRichTextBlock : Control
	{
		#region Control events and parts

		/// <summary>
		/// Template parts found in OnApplyTemplate; they stay null when the template lacks them,
		/// and a null _RichTextBlock makes the Blocks mirroring and the HTML loading do nothing.
		/// </summary>
		RichTextColumns _RichTextColumns;
		RichTextBlock _RichTextBlock;
		/// <summary>
		/// Created once in the constructor and reused for every load, so the click handlers
		/// attached there cover all HTML loads.
		/// </summary>
		RichTextBlockHtmlLoader _RichTextBlockHtmlLoader;

		#endregion Control events and parts

		#region Public properties

		public bool RemoveLastColumn
		{
			get { return (bool)GetValue(RemoveLastColumnProperty); }
			set { SetValue(RemoveLastColumnProperty, value); }
		}

		public RichTextBlockHtmlLoader RichTextBlockHtmlLoader
		{
			get { return _RichTextBlockHtmlLoader; }
		}

		#endregion Public properties

		#region Control constructor

		public SuperRichTextBlock()
		{
			DefaultStyleKey = typeof(SuperRichTextBlock);

			// Each control gets its own collection instead of the shared metadata default.
			Blocks = new ObservableCollection<Block>();
			Blocks.CollectionChanged += Blocks_CollectionChanged;

			// Keeps InternalColumnWidth equal to ActualWidth while ColumnWidth is negative; with a
			// fixed width the same value is simply set again.
			SizeChanged += SuperRichTextBlock_SizeChanged;

			_RichTextBlockHtmlLoader = new RichTextBlockHtmlLoader();
			_RichTextBlockHtmlLoader.ImageClick += _RichTextBlockHtmlLoader_ImageClick;
			_RichTextBlockHtmlLoader.HyperlinkClick += _RichTextBlockHtmlLoader_HyperlinkClick;
		}

		private void SuperRichTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateInternalColumnWidth();
		}

		#endregion Control constructor

		#region Control events and properties

		public ICommand ImageClickCommand
		{
			get { return (ICommand)GetValue(ImageClickCommandProperty); }
			set { SetValue(ImageClickCommandProperty, value); }
		}

		public ICommand HyperlinkClickCommand
		{
			get { return (ICommand)GetValue(HyperlinkClickCommandProperty); }
			set { SetValue(HyperlinkClickCommandProperty, value); }
		}

		public event EventHandler<ImageClickEventArgs> ImageClick;

		private void _RichTextBlockHtmlLoader_ImageClick(object sender, ImageClickEventArgs e)
		{
			// The command runs before the event, and both run when both are set; the loader's
			// event args are the command parameter, and the event is raised again with this
			// control as sender.
			if (null != ImageClickCommand)
				ImageClickCommand.Execute(e);
			
			if (null != ImageClick)
				ImageClick(this, e);
		}

		public event EventHandler<HyperlinkClickEventArgs> HyperlinkClick;

		private void _RichTextBlockHtmlLoader_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			// Same order as for image clicks: command first, then event.
			if (null != HyperlinkClickCommand)
				HyperlinkClickCommand.Execute(e);
			
			if (null != HyperlinkClick)
				HyperlinkClick(this, e);
		}

		#endregion Control events and properties

		#region Control methods

		protected override void OnApplyTemplate()
		{
			_RichTextColumns = GetTemplateChild("richTextColumns") as RichTextColumns;

			_RichTextBlock = GetTemplateChild("richTextBlock") as RichTextBlock;
			UpdateInternalColumnWidth();

			if (_RichTextBlock != null)
			{
				// Blocks gathered before the template existed, XAML content included, are copied
				// here, since CollectionChanged ignored them while _RichTextBlock was null.
				foreach (Block block in Blocks) _RichTextBlock.Blocks.Add(block);
			}

			// Loads any HtmlSource set earlier, which the property callback could not load before
			// the template part existed; the default empty string loads nothing.
			LoadHtml(HtmlSource);
		}

		/// <summary>
		/// Mirrors additions and removals from Blocks into the template's RichTextBlock; before the
		/// template is applied, changes are ignored here and picked up by OnApplyTemplate. A Reset
		/// (Clear) names no old items, so the inner blocks are then rebuilt from the HTML alone.
		/// </summary>
		private void Blocks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (_RichTextBlock != null)
			{
				if (e.NewItems != null)
					foreach (Block block in e.NewItems)
					{
						// Added blocks go to the end of the inner collection, after any HTML
						// blocks, whatever their index in Blocks.
						_RichTextBlock.Blocks.Add(block);
					}

				if (e.OldItems != null)
					foreach (Block block in e.OldItems)
					{
						// Only blocks actually held by the inner collection are removed.
						if(_RichTextBlock.Blocks.Contains(block)) _RichTextBlock.Blocks.Remove(block);
					}

				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
				{
					_RichTextBlock.Blocks.Clear();
					LoadHtml(HtmlSource);
				}
			}
		}

		#endregion Control methods

		#region Dependency properties

		public static readonly DependencyProperty RemoveLastColumnProperty =
		DependencyProperty.Register("RemoveLastColumn", typeof(bool), typeof(SuperRichTextBlock), new PropertyMetadata(false));

		public static readonly DependencyProperty ImageClickCommandProperty =
		  DependencyProperty.Register("ImageClickCommand", typeof(ICommand), typeof(SuperRichTextBlock), new PropertyMetadata(null));

		public static readonly DependencyProperty HyperlinkClickCommandProperty =
		  DependencyProperty.Register("HyperlinkClickCommand", typeof(ICommand), typeof(SuperRichTextBlock), new PropertyMetadata(null));

		public static readonly DependencyProperty BlocksProperty =
		  DependencyProperty.Register("Blocks", typeof(ObservableCollection<Block>), typeof(SuperRichTextBlock), new PropertyMetadata(new ObservableCollection<Block>()));

		public ObservableCollection<Block> Blocks
		{
			get { return (ObservableCollection<Block>)GetValue(BlocksProperty); }
			// Only the constructor assigns it.
			private set { SetValue(BlocksProperty, value); }
		}

		public static readonly DependencyProperty IsTextSelectionEnabledProperty =
		  DependencyProperty.Register("IsTextSelectionEnabled", typeof(bool), typeof(SuperRichTextBlock), new PropertyMetadata(false));

		public bool IsTextSelectionEnabled
		{
			get { return (bool)GetValue(IsTextSelectionEnabledProperty); }
			set { SetValue(IsTextSelectionEnabledProperty, value); }
		}

		public static readonly DependencyProperty ColumnMarginProperty =
		  DependencyProperty.Register("ColumnMargin", typeof(Thickness), typeof(SuperRichTextBlock), new PropertyMetadata(new Thickness(80,0,0,0)));

		public Thickness ColumnMargin
		{
			get { return (Thickness)GetValue(ColumnMarginProperty); }
			set { SetValue(ColumnMarginProperty, value); }
		}

		public static readonly DependencyProperty ColumnWidthProperty =
		  DependencyProperty.Register("ColumnWidth", typeof(double), typeof(SuperRichTextBlock), new PropertyMetadata(560.0, ColumnWidthPropertyChanged));

		public double ColumnWidth
		{
			get { return (double)GetValue(ColumnWidthProperty); }
			set { SetValue(ColumnWidthProperty, value); }
		}

		private static void ColumnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SuperRichTextBlock)d).UpdateInternalColumnWidth();
		}

		/// <summary>
		/// A negative ColumnWidth means fill the control: with ColumnWidth -1 and ActualWidth 900,
		/// InternalColumnWidth becomes 900, while the default 560 gives 560. Zero is not negative,
		/// so it stays a zero width.
		/// </summary>
		private void UpdateInternalColumnWidth()
		{
			if (ColumnWidth < 0)
				InternalColumnWidth = ActualWidth;
			else
				InternalColumnWidth = ColumnWidth;
		}

		public static readonly DependencyProperty HtmlSourceProperty =
		  DependencyProperty.Register("HtmlSource", typeof(string), typeof(SuperRichTextBlock), new PropertyMetadata("", HtmlSourcePropertyChangedCallback));

		public string HtmlSource
		{
			get { return (string)GetValue(HtmlSourceProperty); }
			set { SetValue(HtmlSourceProperty, value); }
		}

		/// <summary>
		/// Public and settable, but a value set from outside is replaced at the next size change,
		/// ColumnWidth change or template application.
		/// </summary>
		public static readonly DependencyProperty InternalColumnWidthProperty =
		  DependencyProperty.Register("InternalColumnWidth", typeof(double), typeof(SuperRichTextBlock), new PropertyMetadata(0.0));

		public double InternalColumnWidth
		{
			get { return (double)GetValue(InternalColumnWidthProperty); }
			set { SetValue(InternalColumnWidthProperty, value); }
		}

		private static void HtmlSourcePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A null value fails the type test and is ignored. Before the template is applied
			// LoadHtml does nothing, so OnApplyTemplate does the load later.
			if (e.NewValue is string)
			{
				((SuperRichTextBlock)d).LoadHtml((string)e.NewValue);
			}
		}

		#endregion Dependency properties

		#region Other members

		private void LoadHtml(string html)
		{
			// A null or empty string skips the whole branch, so blocks from an earlier HTML load
			// stay in place.
			if (_RichTextBlock != null && !string.IsNullOrEmpty(html))
			{
				// The first load records the blocks present at that time; later loads remove
				// every inner block that is not in Blocks before loading again, so HTML blocks do
				// not pile up and blocks added to Blocks since are kept.
				if (_OriginalBlocks == null)
				{
					// save the original blocks
					_OriginalBlocks = new List<Block>();
					foreach (Block item in Blocks)
					{
						_OriginalBlocks.Add(item);
					}
				}
				else
				{
					// clear just blocks modified by HTML
					foreach (Block item in _RichTextBlock.Blocks.ToList())
					{
						// The loop runs over a ToList copy, so removing items while looping is
						// allowed. Example: Blocks {A} and inner {A, H1, H2} leave {A}.
						if (!Blocks.Contains(item))
							_RichTextBlock.Blocks.Remove(item);
					}
				}

				// Not awaited, so LoadHtml does not wait for the loader.
				_RichTextBlockHtmlLoader.LoadAsync(_RichTextBlock, html);
			}
		}

		/// <summary>
		/// Null until the first load that has both a template part and non-empty HTML; LoadHtml
		/// tests it for null to tell that first load from later ones.
		/// </summary>
		List<Block> _OriginalBlocks;

		#endregion Other members
	} // SuperRichTextBlock
}
