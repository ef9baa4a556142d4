/*
 * Holds the settings for one header entry as bindable dependency properties: a back button style
 * and command, a page title style, and content of any type. Every property defaults to null, and
 * nothing here reacts to changes.
 */
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Windows8Accelerator.Core.Xaml.Controls
{
	/// <summary>
	/// Derives from DependencyObject rather than a control, so it carries bindable values but draws
	/// nothing itself.
	/// </summary>
	public class SuperSilhouetteHeaderItem : DependencyObject
	{
		#region Public properties

		public Style BackButtonStyle
		{
			get { return (Style)GetValue(BackButtonStyleProperty); }
			set { SetValue(BackButtonStyleProperty, value); }
		}

		public Style PageTitleStyle
		{
			get { return (Style)GetValue(PageTitleStyleProperty); }
			set { SetValue(PageTitleStyleProperty, value); }
		}

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public ICommand BackButtonCommand
		{
			get { return (ICommand)GetValue(BackButtonCommandProperty); }
			set { SetValue(BackButtonCommandProperty, value); }
		}

		#endregion

		#region Dependency properties

		public static readonly DependencyProperty BackButtonStyleProperty =
			DependencyProperty.Register("BackButtonStyle", typeof(Style), typeof(SuperSilhouetteHeaderItem), new PropertyMetadata(null));

		public static readonly DependencyProperty PageTitleStyleProperty =
			DependencyProperty.Register("PageTitleStyle", typeof(Style), typeof(SuperSilhouetteHeaderItem), new PropertyMetadata(null));

		/// <summary>
		/// Typed as object, so any value, text or element, can be stored.
		/// </summary>
		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register("Content", typeof(object), typeof(SuperSilhouetteHeaderItem), new PropertyMetadata(null));

		public static readonly DependencyProperty BackButtonCommandProperty =
			DependencyProperty.Register("BackButtonCommand", typeof(ICommand), typeof(SuperSilhouetteHeaderItem), new PropertyMetadata(null));

		#endregion
	}
}
