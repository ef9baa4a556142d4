// Stand-in for the Windows Runtime (Windows.UI.Xaml.Controls, Primitives, Documents, Navigation): templated
// controls, content, panels, frame navigation, popups and rich text, with plain behaviour and no rendering.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Windows.Foundation;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Controls
{
    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public sealed class ItemsPanelTemplate : FrameworkTemplate { }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty PaddingProperty =
            DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), new PropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty VerticalContentAlignmentProperty =
            DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), new PropertyMetadata(VerticalAlignment.Top));

        static readonly Dictionary<Assembly, ResourceDictionary> _Themes = new Dictionary<Assembly, ResourceDictionary>();

        object _DefaultStyleKey;
        Dictionary<string, object> _TemplateNames = new Dictionary<string, object>();

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); } set { SetValue(HorizontalContentAlignmentProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }

        /// <summary>Picks the default style keyed by this value in Themes/Generic.xaml of the key type's assembly.</summary>
        protected object DefaultStyleKey
        {
            get { return _DefaultStyleKey; }
            set
            {
                _DefaultStyleKey = value;
                var type = value as Type;
                ApplyStyle(type == null ? null : Theme(type.GetTypeInfo().Assembly)[type] as Style, true);
            }
        }

        static ResourceDictionary Theme(Assembly assembly)
        {
            lock (_Themes)
            {
                ResourceDictionary theme;
                if (!_Themes.TryGetValue(assembly, out theme))
                {
                    theme = new ResourceDictionary();
                    var uri = new Uri("ms-appx:///" + assembly.GetName().Name + "/Themes/Generic.xaml");
                    if (File.Exists(AppUris.ToPath(uri))) theme.Source = uri;
                    _Themes[assembly] = theme;
                }
                return theme;
            }
        }

        internal UIElement TemplateRoot { get; private set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return TemplateRoot == null ? Enumerable.Empty<UIElement>() : new[] { TemplateRoot }; }
        }

        /// <summary>Builds the template of the style (or default style), then calls OnApplyTemplate.</summary>
        public bool ApplyTemplate()
        {
            if (TemplateRoot != null || Template == null) return false;
            _TemplateNames = new Dictionary<string, object>();
            TemplateRoot = Template.Build(this, _TemplateNames);
            if (TemplateRoot != null) TemplateRoot.TreeParent = this;
            OnApplyTemplate();
            SetParent(TemplateRoot, this);
            return true;
        }

        protected virtual void OnApplyTemplate() { }

        protected DependencyObject GetTemplateChild(string childName)
        {
            object child;
            return _TemplateNames.TryGetValue(childName, out child) ? child as DependencyObject : null;
        }

        internal override void OnEnterTree() { ApplyTemplate(); }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            if (dp == TemplateProperty && TemplateRoot != null)
            {
                var old = TemplateRoot;
                TemplateRoot = null;
                ClearParent(old, this);
                if (IsLive) ApplyTemplate();
            }
        }
    }

    [ContentProperty(Name = "Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), new PropertyMetadata(null));

        UIElement _ContentRoot;

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        /// <summary>Without a template the content itself is the child, or the content template built over it;
        /// with one, a ContentPresenter shows it.</summary>
        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return TemplateRoot != null || _ContentRoot == null ? base.VisualChildren : new[] { _ContentRoot }; }
        }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            if (dp != ContentProperty && dp != ContentTemplateProperty) return;
            if (TemplateRoot == null)
                _ContentRoot = ContentPresenter.ShowContent(this, _ContentRoot, Content, Template == null ? ContentTemplate : null);
            else if (dp == ContentProperty)
                ClearParent(oldValue as UIElement, this);
        }
    }

    public class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(null));
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), new PropertyMetadata(null));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        UIElement _ContentRoot;

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return _ContentRoot == null ? Enumerable.Empty<UIElement>() : new[] { _ContentRoot }; }
        }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            if (dp == ContentProperty || dp == ContentTemplateProperty)
                _ContentRoot = ShowContent(this, _ContentRoot, Content, ContentTemplate);
        }

        /// <summary>The child that shows the content: the content itself when it is an element, else the content
        /// template built with the content as its DataContext, as the runtime does.</summary>
        internal static UIElement ShowContent(UIElement owner, UIElement shown, object content, DataTemplate template)
        {
            var root = content as UIElement;
            // In this stub, content that is not an element and has no template shows nothing,
            // whereas the runtime's ContentPresenter displays such content as text from its
            // ToString.
            if (root == null && content != null && template != null)
            {
                root = template.LoadContent() as UIElement;
                var element = root as FrameworkElement;
                if (element != null) element.DataContext = content;
            }
            if (root != shown) ClearParent(shown, owner);
            SetParent(root, owner);
            return root;
        }
    }

    [ContentProperty(Name = "Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(null));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return TemplateRoot != null || Content == null ? base.VisualChildren : new[] { Content }; }
        }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            if (dp == ContentProperty)
            {
                ClearParent(oldValue as UIElement, this);
                SetParent(newValue as UIElement, this);
            }
        }
    }

    public class Page : UserControl
    {
        public Frame Frame { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }

        internal void RaiseNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
    }

    /// <summary>Creates pages, shows them as its content and keeps a back stack.</summary>
    public class Frame : ContentControl
    {
        readonly Stack<KeyValuePair<Type, object>> _BackStack = new Stack<KeyValuePair<Type, object>>();
        KeyValuePair<Type, object>? _Current;
        bool _Navigating;

        public event NavigatedEventHandler Navigated;

        public bool CanGoBack { get { return _BackStack.Count > 0; } }
        public Type SourcePageType { get { return _Current.HasValue ? _Current.Value.Key : null; } }

        public bool Navigate(Type sourcePageType) { return Navigate(sourcePageType, null); }

        /// <summary>False when the page cannot be created.</summary>
        public bool Navigate(Type sourcePageType, object parameter)
        {
            var page = CreatePage(sourcePageType);
            if (page == null) return false;
            if (_Current.HasValue) _BackStack.Push(_Current.Value);
            // This stub raises only Navigated and OnNavigatedTo and cannot cancel a navigation,
            // whereas the runtime's Frame also raises Navigating, which can cancel, and calls
            // OnNavigatedFrom on the page being left.
            Show(page, sourcePageType, parameter, NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("The back stack is empty.");
            var entry = _BackStack.Pop();
            // Going back always creates a fresh page and keeps no forward stack in this stub,
            // whereas the runtime's Frame can reuse a cached page according to its
            // NavigationCacheMode and offers GoForward.
            Show(CreatePage(entry.Key), entry.Key, entry.Value, NavigationMode.Back);
        }

        static Page CreatePage(Type type)
        {
            try { return Activator.CreateInstance(type) as Page; }
            catch (Exception) { return null; }
        }

        /// <summary>The new page is the content at once, but loads only after Navigated and OnNavigatedTo, as in the runtime.</summary>
        internal override bool ChildrenLive { get { return base.ChildrenLive && !_Navigating; } }

        void Show(Page page, Type type, object parameter, NavigationMode mode)
        {
            _Current = new KeyValuePair<Type, object>(type, parameter);
            page.Frame = this;
            _Navigating = true;
            try
            {
                Content = page;
                var args = new NavigationEventArgs(page, parameter, mode, type);
                if (Navigated != null) Navigated(this, args);
                page.RaiseNavigatedTo(args);
            }
            finally { _Navigating = false; }
            if (Content == page && TemplateRoot == null) SetParent(page, this);
        }
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement _Owner;
        internal UIElementCollection(UIElement owner) { _Owner = owner; }

        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); UIElement.SetParent(item, _Owner); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); UIElement.ClearParent(item, _Owner); }
        protected override void SetItem(int index, UIElement item) { UIElement.ClearParent(this[index], _Owner); base.SetItem(index, item); UIElement.SetParent(item, _Owner); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); foreach (var item in items) UIElement.ClearParent(item, _Owner); }
    }

    [ContentProperty(Name = "Children")]
    public class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), new PropertyMetadata(null));

        public Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    /// <summary>
    /// This stub's Grid is a bare Panel with no RowDefinitions, ColumnDefinitions or Grid.Row and
    /// Grid.Column attached properties, all of which the runtime's Grid has.
    /// </summary>
    public class Grid : Panel { }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty =
            DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static double GetTop(UIElement element) { return (double)element.GetValue(TopProperty); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
    }

    [ContentProperty(Name = "Child")]
    public sealed class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty =
            DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata(null));
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Border), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), new PropertyMetadata(new Thickness()));

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren { get { return Child == null ? Enumerable.Empty<UIElement>() : new[] { Child }; } }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            if (dp == ChildProperty) { ClearParent(oldValue as UIElement, this); SetParent(newValue as UIElement, this); }
        }
    }

    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), new PropertyMetadata(null));
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlock), new PropertyMetadata(TextWrapping.NoWrap));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
    }

    public sealed class TextChangedEventArgs : RoutedEventArgs { }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    /// <summary>Setting Text (by code or by the user typing) raises TextChanged.</summary>
    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(""));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public event TextChangedEventHandler TextChanged;

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            // Here TextChanged fires synchronously inside the property change on each set, whereas
            // the runtime raises TextChanged asynchronously.
            if (dp == TextProperty && TextChanged != null) TextChanged(this, new TextChangedEventArgs());
        }
    }

    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
    }

    /// <summary>
    /// This stub's ScrollViewer is a plain content control with no offsets and no scrolling
    /// members, unlike the runtime's, which scrolls its content and reports its offsets.
    /// </summary>
    public sealed class ScrollViewer : ContentControl { }

    public sealed class Button : ButtonBase { }

    public sealed class HyperlinkButton : ButtonBase { }

    [ContentProperty(Name = "Blocks")]
    public sealed class RichTextBlock : FrameworkElement
    {
        public RichTextBlock() { Blocks = new BlockCollection(); }
        public BlockCollection Blocks { get; private set; }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>Stand-in's own: the user clicks the button.</summary>
        public void SimulateClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    /// <summary>Its child is loaded while it is open, sized by the popup's Width/Height, else the window.</summary>
    [ContentProperty(Name = "Child")]
    public sealed class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty =
            DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), new PropertyMetadata(null));
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLightDismissEnabledProperty =
            DependencyProperty.Register("IsLightDismissEnabled", typeof(bool), typeof(Popup), new PropertyMetadata(false));

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        /// <summary>
        /// The flag is only stored in this stub, so nothing ever light-dismisses the popup, whereas
        /// the runtime closes a light-dismiss popup when the user taps outside it; the stub also
        /// has no Opened event, which the runtime's Popup raises.
        /// </summary>
        public bool IsLightDismissEnabled { get { return (bool)GetValue(IsLightDismissEnabledProperty); } set { SetValue(IsLightDismissEnabledProperty, value); } }

        public event EventHandler<object> Closed;

        internal override IEnumerable<UIElement> VisualChildren { get { return Child == null ? Enumerable.Empty<UIElement>() : new[] { Child }; } }
        internal override bool ChildrenLive { get { return IsOpen; } }

        internal override Size SizeForChildren
        {
            get
            {
                var bounds = Window.Current.Bounds;
                return new Size(double.IsNaN(Width) ? bounds.Width : Width, double.IsNaN(Height) ? bounds.Height : Height);
            }
        }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            if (dp == ChildProperty) { ClearParent(oldValue as UIElement, this); SetParent(newValue as UIElement, this); }
            if (dp == IsOpenProperty)
            {
                if (Child != null) SetParent(Child, this);
                if (!(bool)newValue && Closed != null) Closed(this, null);
            }
        }
    }
}

namespace Windows.UI.Xaml.Documents
{
    public class TextElement : DependencyObject { }

    public class Block : TextElement { }

    public sealed class BlockCollection : Collection<Block> { }

    public class Inline : TextElement { }

    public sealed class InlineCollection : Collection<Inline> { }

    [ContentProperty(Name = "Inlines")]
    public sealed class Paragraph : Block
    {
        public Paragraph() { Inlines = new InlineCollection(); }
        public InlineCollection Inlines { get; private set; }
    }

    [ContentProperty(Name = "Text")]
    public sealed class Run : Inline
    {
        public string Text { get; set; }
    }

    [ContentProperty(Name = "Inlines")]
    public class Span : Inline
    {
        public Span() { Inlines = new InlineCollection(); }
        public InlineCollection Inlines { get; private set; }
    }

    public sealed class Bold : Span { }
    public sealed class Italic : Span { }
    public sealed class Underline : Span { }
    public sealed class LineBreak : Inline { }

    [ContentProperty(Name = "Child")]
    public sealed class InlineUIContainer : Inline
    {
        UIElement _Child;
        public UIElement Child
        {
            get { return _Child; }
            set { _Child = value; if (value != null) value.TreeParent = this; }
        }
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh }

    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(object content, object parameter, NavigationMode navigationMode, Type sourcePageType)
        {
            Content = content; Parameter = parameter; NavigationMode = navigationMode; SourcePageType = sourcePageType;
        }
        public object Content { get; private set; }
        public object Parameter { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public Type SourcePageType { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
}
