using System.ComponentModel;
using Windows.UI.Xaml.Controls;

namespace Windows8Accelerator.Core.Xaml.Controls.RichText
{
	/// <summary>
	/// The HTML to show and the RichTextBlock to show it in; a change of either is announced so
	/// the HTML can be loaded again.
	/// </summary>
	public class ParagraphHtmlSource : INotifyPropertyChanged
	{
		private RichTextBlock _RichTextBlock;
		private string _HtmlSource;

		public event PropertyChangedEventHandler PropertyChanged;

		public RichTextBlock RichTextBlock
		{
			get { return _RichTextBlock; }
			set
			{
				if (_RichTextBlock != value)
				{
					_RichTextBlock = value;
					OnPropertyChanged("RichTextBlock");
				}
			}
		}

		public string HtmlSource
		{
			get { return _HtmlSource; }
			set
			{
				if (_HtmlSource != value)
				{
					_HtmlSource = value;
					OnPropertyChanged("HtmlSource");
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
