/*
 * A content control that shows its templated content in a light-dismiss Popup, either pinned to
 * the right edge at full window height or centered in the window. OnApplyTemplate finds the
 * "Popup" template part, hides it outside design mode and wires the "BackButton" part to Hide.
 * Show moves the part's content into a new Popup, repositions it whenever that content resizes,
 * and watches for window deactivation. Hide raises OnClosing, undoes those subscriptions, closes
 * the popup and can remove the control from its parent Panel. InternalContent must be available by
 * the time Show runs, and Hide works on the Popup that the last Show created.
 */
namespace Windows8Accelerator.Core.Xaml.Controls
{
    using Windows8Accelerator.Core.Xaml.Helpers;
    using System;
    using Windows.ApplicationModel;
    using Windows.UI.Core;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Controls.Primitives;
    using Windows.UI.Xaml.Data;
    using Windows.UI.Xaml.Media;

    /// <summary>
    /// Raises OnClosing with the reason the flyout closed: back button, light dismissal, or window
    /// deactivation reported as Other.
    /// </summary>
    public class SuperFlyout : ContentControl
    {
        public delegate void AddOnClosingDelegate(object sender, SuperFlyoutCloseReason reason);

        /// <summary>
        /// Registered on SuperFlyout with a null default; the constructor binds BorderBrush to it
        /// through a converter.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty
            .Register("Background", typeof(Brush), typeof(SuperFlyout), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTextBlockStyleProperty = DependencyProperty
            .Register("HeaderTextBlockStyle", typeof(Style), typeof(SuperFlyout), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty
            .Register("HeaderText", typeof(string), typeof(SuperFlyout), new PropertyMetadata(null));

        public static readonly DependencyProperty BackButtonStyleProperty = DependencyProperty
            .Register("BackButtonStyle", typeof(Style), typeof(SuperFlyout), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty
            .Register("HeaderForeground", typeof(Brush), typeof(SuperFlyout), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty
            .Register("HeaderBackground", typeof(Brush), typeof(SuperFlyout), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to Right; UpdatePopupPosition places the popup for Right and Center and leaves
        /// it unplaced for any other value.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty
            .Register("Position", typeof(SuperFlyoutPosition), typeof(SuperFlyout), new PropertyMetadata(SuperFlyoutPosition.Right));

        /// <summary>
        /// Backing field for OnClosing, updated only through the compare-exchange loops in the
        /// event accessors.
        /// </summary>
        private AddOnClosingDelegate _OnClosingDelegate;

        /// <summary>
        /// Replaced by a new Popup on every Show; Hide always acts on the most recent one.
        /// </summary>
        private Popup Popup;

        /// <summary>
        /// Keeps Window.Current.Activated subscribed at most once, however many times Show runs
        /// before Hide.
        /// </summary>
        private bool ListeningToOnWindowActivated;

        private ContentControl TemplatePopup;

        /// <summary>
        /// Public so callers can supply the content directly; when it is still null, Show takes the
        /// template part's content instead.
        /// </summary>
        public FrameworkElement InternalContent;

        private bool myRemoveFromParentOnHide;

        /// <summary>
        /// Calls the parameterless constructor first so DefaultStyleKey and the border binding are
        /// set, then replaces Style with the one for the position, which is null for an unknown
        /// position.
        /// </summary>
        public SuperFlyout(bool removeFromParentOnHide, SuperFlyoutPosition position)
            : this()
        {
            this.RemoveFromParentOnHide = removeFromParentOnHide;
            this.Position = position;
            this.Style = SuperFlyout.GetStyle(position);
        }

        private static Style GetStyle(SuperFlyoutPosition position)
        {
            // A new dictionary is loaded from Generic.xaml on every call.
            var resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("ms-appx:///Windows8Accelerator.Core.Xaml/Themes/Generic.xaml");

            switch (position)
            {
                case SuperFlyoutPosition.Right:
                    return resourceDictionary["RightSuperFlyoutStyle"] as Style;
                case SuperFlyoutPosition.Center:
                    return resourceDictionary["CenteredSuperFlyoutStyle"] as Style;
            }

            return null;
        }

        public SuperFlyout()
        {
            this.DefaultStyleKey = typeof(SuperFlyout);

            // Keeps BorderBrush following Background: each Background change is passed through the
            // converter into BorderBrush.
            var bindingObject = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Background"),
                Converter = new BackgroundColorToBorderColorConverter()
            };

            this.SetBinding(Control.BorderBrushProperty, bindingObject);
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { this.SetValue(BackgroundProperty, value); }
        }

        public event AddOnClosingDelegate OnClosing
        {
            add
            {
                AddOnClosingDelegate oldHandler;
                AddOnClosingDelegate newHandler;
                // Reads the current list, builds the combined list, and stores it only if the
                // field still holds what was read; otherwise it retries with the value
                // CompareExchange returned, so concurrent adds are not lost.
                AddOnClosingDelegate currentHandler = this._OnClosingDelegate;
                do
                {
                    oldHandler = currentHandler;
                    newHandler = (AddOnClosingDelegate)System.Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this._OnClosingDelegate, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
            remove
            {
                AddOnClosingDelegate oldHandler;
                AddOnClosingDelegate newHandler;
                AddOnClosingDelegate currentHandler = this._OnClosingDelegate;
                do
                {
                    oldHandler = currentHandler;
                    // Same loop as add; removing a handler that is not in the list leaves the list
                    // unchanged.
                    newHandler = (AddOnClosingDelegate)System.Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this._OnClosingDelegate, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
        }

        public void OnClosingEvent(object sender, SuperFlyoutCloseReason reason)
        {
            if (this._OnClosingDelegate != null)
                this._OnClosingDelegate(sender, reason);
        }

        protected override void OnApplyTemplate()
        {
            // The "as" casts yield null when a template part is missing, and each use below checks
            // for that.
            this.TemplatePopup = this.GetTemplateChild("Popup") as ContentControl;

            Button backButton = this.GetTemplateChild("BackButton") as Button;
            if (backButton != null)
                backButton.Click += (sender, e) => this.Hide(SuperFlyoutCloseReason.BackButton);

            // hide the "default" content
            if (this.TemplatePopup != null)
            {
                // In the designer the part stays visible so its content can be seen and edited.
                if (DesignMode.DesignModeEnabled == false)
                {
                    this.TemplatePopup.Visibility = Visibility.Collapsed;
                }
            }
        }

        public virtual void Show()
        {
            // Only the first Show takes the content; it stays in InternalContent for later calls.
            if (this.InternalContent == null && this.TemplatePopup != null)
            {
                this.InternalContent = this.TemplatePopup.Content as FrameworkElement;
                // Detached from the template part because an element can have only one parent, and
                // it becomes the popup's Child next.
                this.TemplatePopup.Content = null;
            }

            this.Popup = new Popup();
            // Light dismissal closes the popup, which runs PopupClosed and so Hide with
            // LightDismissal.
            this.Popup.IsLightDismissEnabled = true;
            this.Popup.Child = InternalContent;
            this.Popup.Closed += this.PopupClosed;
            // Hide takes the handler off again, so each Show has only one.
            this.InternalContent.SizeChanged += this.InternalContent_SizeChanged;
            // Placed before opening so the popup does not first appear at the wrong spot.
            this.UpdatePopupPosition();
            this.Popup.IsOpen = true;

            if (!this.ListeningToOnWindowActivated)
            {
                Window.Current.Activated += this.OnWindowActivated;
                this.ListeningToOnWindowActivated = true;
            }
        }

        /// <summary>
        /// Copies the content's size onto this control when that axis is not stretched, so the
        /// position maths has a real Width or Height instead of NaN, then re-places the popup.
        /// </summary>
        private void InternalContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.VerticalContentAlignment != VerticalAlignment.Stretch)
                this.Height = e.NewSize.Height;

            if (this.HorizontalContentAlignment != HorizontalAlignment.Stretch)
                this.Width = e.NewSize.Width;

            this.UpdatePopupPosition();
        }

        private void UpdatePopupPosition()
        {
            switch (this.Position)
            {
                case SuperFlyoutPosition.Right:
                    // Right fills the window height; with a Width of 346 in a 1366-wide window,
                    // Left is 1366 − 346 = 1020.
                    this.Height = Window.Current.Bounds.Height;

                    // Width is NaN until set; NaN.Equals(NaN) is true where NaN == NaN is false,
                    // so this check works.
                    if (!this.Width.Equals(double.NaN))
                        Canvas.SetLeft(this.Popup, Window.Current.Bounds.Width - this.Width);
                    break;

                case SuperFlyoutPosition.Center:
                    // Centers on each axis that has a size: a 600-wide flyout in a 1366-wide
                    // window gets Left (1366 − 600) / 2 = 383.
                    if (!this.Width.Equals(double.NaN))
                        Canvas.SetLeft(this.Popup, (Window.Current.Bounds.Width - this.Width) / 2);

                    if (!this.Height.Equals(double.NaN))
                        Canvas.SetTop(this.Popup, (Window.Current.Bounds.Height - this.Height) / 2);
                    break;
            }
        }

        public void Hide(SuperFlyoutCloseReason reason)
        {
            // Handlers run before any teardown, while the popup is still open and attached.
            OnClosingEvent(this, reason);

            if (this.ListeningToOnWindowActivated)
            {
                Window.Current.Activated -= this.OnWindowActivated;
                this.ListeningToOnWindowActivated = false;
            }

            // Moves the popup past the right edge of the window before it closes.
            Canvas.SetLeft(this.Popup, Window.Current.Bounds.Width);
            this.InternalContent.SizeChanged -= this.InternalContent_SizeChanged;
            // Frees the content so the next Show can make it the Child of a new Popup.
            this.Popup.Child = null;
            // The popup is closed too, without its Closed handler, so it cannot hide a later one.
            this.Popup.Closed -= this.PopupClosed;
            this.Popup.IsOpen = false;

            if (this.RemoveFromParentOnHide)
            {
                // The control is removed only when ControlHelper returns a Panel ancestor.
                var parent = ControlHelper.GetParentOf<Panel>(this);
                if (parent != null)
                    parent.Children.Remove(this);
            }
        }

        private void OnWindowActivated(object sender, WindowActivatedEventArgs e)
        {
            // Losing window focus closes the flyout with the reason Other.
            if (e.WindowActivationState == CoreWindowActivationState.Deactivated)
            {
                this.Hide(SuperFlyoutCloseReason.Other);
            }
        }

        private void PopupClosed(object sender, object e)
        {
            // Reached when light dismissal closes the popup.
            this.Hide(SuperFlyoutCloseReason.LightDismissal);
        }

        public Style HeaderTextBlockStyle
        {
            get { return (Style)GetValue(HeaderTextBlockStyleProperty); }
            set { this.SetValue(HeaderTextBlockStyleProperty, value); }
        }

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { this.SetValue(HeaderTextProperty, value); }
        }

        public Style BackButtonStyle
        {
            get { return (Style)GetValue(BackButtonStyleProperty); }
            set { this.SetValue(BackButtonStyleProperty, value); }
        }

        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { this.SetValue(HeaderForegroundProperty, value); }
        }

        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { this.SetValue(HeaderBackgroundProperty, value); }
        }

        public SuperFlyoutPosition Position
        {
            get { return (SuperFlyoutPosition)GetValue(PositionProperty); }
            set { this.SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// A plain field rather than a dependency property, so it cannot be bound; Hide reads it.
        /// </summary>
        public bool RemoveFromParentOnHide
        {
            get { return myRemoveFromParentOnHide; }
            set { myRemoveFromParentOnHide = value; }
        }
    }
}
