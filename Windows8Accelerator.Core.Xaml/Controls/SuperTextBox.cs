/*
 * Extends TextBox with a placeholder, a validity flag and a command run on each text change. A
 * change callback on IsValid sets InvalidBorderVisibility, and each TextChanged event updates
 * PlaceholderVisibility before executing TextChangedCommand with the current text. The
 * visibilities, the brush and the placeholder text are plain dependency properties for the style
 * to bind.
 */
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Windows8Accelerator.Core.Xaml.Controls
{
	public class SuperTextBox : TextBox
	{
		#region Public properties

		public ICommand TextChangedCommand
		{
			get { return (ICommand)GetValue(TextChangedCommandProperty); }
			set { SetValue(TextChangedCommandProperty, value); }
		}

		public bool IsValid
		{
			get { return (bool)GetValue(IsValidProperty); }
			set { SetValue(IsValidProperty, value); }
		}

		/// <summary>
		/// Runs only when IsValid actually changes: setting false makes the invalid border Visible,
		/// and setting true again collapses it.
		/// </summary>
		private static void IsValidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SuperTextBox superTextBox = d as SuperTextBox;
			// The property is registered on SuperTextBox only, so d is one here.
			superTextBox.InvalidBorderVisibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// Can be set directly, but the next IsValid change overwrites it.
		/// </summary>
		public Visibility InvalidBorderVisibility
		{
			get { return (Visibility)GetValue(InvalidBorderVisibilityProperty); }
			set { SetValue(InvalidBorderVisibilityProperty, value); }
		}

		public string Placeholder
		{
			get { return (string)GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}

		public Brush InvalidBorderBrush
		{
			get { return (Brush)GetValue(InvalidBorderBrushProperty); }
			set { SetValue(InvalidBorderBrushProperty, value); }
		}

		public Visibility PlaceholderVisibility
		{
			get { return (Visibility)GetValue(PlaceholderVisibilityProperty); }
			set { SetValue(PlaceholderVisibilityProperty, value); }
		}

		#endregion

		#region Dependency properties

		public static readonly DependencyProperty TextChangedCommandProperty =
			DependencyProperty.Register("TextChangedCommand", typeof(ICommand), typeof(SuperTextBox), new PropertyMetadata(null));

		/// <summary>
		/// The default true matches the Collapsed default of InvalidBorderVisibility, so a new box
		/// shows no invalid border without the callback running.
		/// </summary>
		public static readonly DependencyProperty IsValidProperty =
			DependencyProperty.Register("IsValid", typeof(bool), typeof(SuperTextBox), new PropertyMetadata(true, IsValidPropertyChanged));

		public static readonly DependencyProperty InvalidBorderVisibilityProperty =
			DependencyProperty.Register("InvalidBorderVisibility", typeof(Visibility), typeof(SuperTextBox), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty PlaceholderProperty =
			DependencyProperty.Register("Placeholder", typeof(string), typeof(SuperTextBox), new PropertyMetadata(null));

		public static readonly DependencyProperty InvalidBorderBrushProperty =
			DependencyProperty.Register("InvalidBorderBrush", typeof(Brush), typeof(SuperTextBox), new PropertyMetadata(null));

		/// <summary>
		/// Starts visible, as a new box is empty; TextChanged keeps it in step with the text.
		/// </summary>
		public static readonly DependencyProperty PlaceholderVisibilityProperty =
			DependencyProperty.Register("PlaceholderVisibility", typeof(Visibility), typeof(SuperTextBox), new PropertyMetadata(Visibility.Visible));

		#endregion

		#region Constructors

		public SuperTextBox()
		{
			DefaultStyleKey = typeof(SuperTextBox);
			TextChanged += SuperTextBox_TextChanged;
		}

		private void SuperTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// An empty text "" makes the placeholder Visible, and typing "a" collapses it.
			PlaceholderVisibility = string.IsNullOrEmpty(Text) ? Visibility.Visible : Visibility.Collapsed;
			// The command gets the text string, not the event args; CanExecute is not consulted.
			if (TextChangedCommand != null)
				TextChangedCommand.Execute(Text);
		}

		#endregion
	}
}
