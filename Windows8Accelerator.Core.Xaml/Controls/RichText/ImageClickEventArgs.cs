using System;

namespace Windows8Accelerator.Core.Xaml.Controls.RichText
{
	/// <summary>
	/// The image that was clicked.
	/// </summary>
	public class ImageClickEventArgs : EventArgs
	{
		public string ImageSource { get; set; }

		public string AlternateText { get; set; }
	}
}
