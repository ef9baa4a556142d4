using System;

namespace Windows8Accelerator.Core.Xaml.Controls.RichText
{
	/// <summary>
	/// The link that was clicked.
	/// </summary>
	public class HyperlinkClickEventArgs : EventArgs
	{
		public string Link { get; set; }

		public string Text { get; set; }
	}
}
