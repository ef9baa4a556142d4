// Stand-in for the Windows Runtime (Windows.UI.Xaml): element tree, Loaded/Unloaded, a plain size rule,
// styles, templates, resources, the window and the application. No rendering.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;

namespace Windows.UI.Xaml
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap = 1, Wrap = 2 }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;
        public static bool operator ==(Thickness a, Thickness b) { return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom; }
        public static bool operator !=(Thickness a, Thickness b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Thickness && this == (Thickness)obj; }
        public override int GetHashCode() { return Left.GetHashCode() ^ Top.GetHashCode() ^ Right.GetHashCode() ^ Bottom.GetHashCode(); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    public class RoutedEventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
    public delegate void WindowSizeChangedEventHandler(object sender, WindowSizeChangedEventArgs e);
    public delegate void WindowActivatedEventHandler(object sender, WindowActivatedEventArgs e);
    public delegate void SuspendingEventHandler(object sender, SuspendingEventArgs e);

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public event TappedEventHandler Tapped;

        /// <summary>Stand-in's own: the user taps this element.</summary>
        public void SimulateTap()
        {
            if (Tapped != null) Tapped(this, new TappedRoutedEventArgs());
        }

        /// <summary>In the window's tree (or in an open popup): templates applied, Loaded raised.</summary>
        internal bool IsLive { get; private set; }

        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        internal virtual bool ChildrenLive { get { return IsLive; } }

        internal virtual Size SizeForChildren { get { return new Size(); } }

        /// <summary>Makes <paramref name="parent"/> the parent of <paramref name="child"/>, loading or unloading it as needed.</summary>
        internal static void SetParent(UIElement child, DependencyObject parent)
        {
            if (child == null) return;
            child.TreeParent = parent;
            var parentElement = parent as UIElement;
            bool live = parentElement != null && parentElement.ChildrenLive;
            if (child.IsLive && !live) child.LeaveTree();
            else if (!child.IsLive && live) child.EnterTree();
            else if (live) child.UpdateActualSize(true);
            child.RefreshDataContextSubtree();
        }

        /// <summary>Takes <paramref name="child"/> out of the tree if <paramref name="parent"/> holds it.</summary>
        internal static void ClearParent(UIElement child, DependencyObject parent)
        {
            if (child != null && child.TreeParent == parent) SetParent(child, null);
        }

        internal void EnterTree()
        {
            IsLive = true;
            UpdateActualSize(false);
            OnEnterTree();
            foreach (var child in VisualChildren.ToList())
                if (child.TreeParent == this && !child.IsLive && ChildrenLive) child.EnterTree();
            if (IsLive) OnLoaded();
        }

        internal void LeaveTree()
        {
            foreach (var child in VisualChildren.ToList())
                if (child.IsLive) child.LeaveTree();
            IsLive = false;
            OnUnloaded();
        }

        internal virtual void OnEnterTree() { }
        internal virtual void OnLoaded() { }
        internal virtual void OnUnloaded() { }
        internal virtual void UpdateActualSize(bool recurse) { }

        internal void RefreshDataContextSubtree()
        {
            RefreshDataContextBindings();
            foreach (var child in VisualChildren)
                if (child.TreeParent == this) child.RefreshDataContextSubtree();
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ActualWidthProperty =
            DependencyProperty.Register("ActualWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ActualHeightProperty =
            DependencyProperty.Register("ActualHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty HorizontalAlignmentProperty =
            DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty =
            DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));

        static FrameworkElement() { DataContextProperty.Inherits = true; }

        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double ActualWidth { get { return (double)GetValue(ActualWidthProperty); } }
        public double ActualHeight { get { return (double)GetValue(ActualHeightProperty); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public DependencyObject Parent { get { return TreeParent; } }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;

        public void SetBinding(DependencyProperty dp, BindingBase binding)
        {
            SetBindingCore(dp, binding, null);
        }

        internal override void OnLoaded() { if (Loaded != null) Loaded(this, new RoutedEventArgs()); }
        internal override void OnUnloaded() { if (Unloaded != null) Unloaded(this, new RoutedEventArgs()); }

        internal override Size SizeForChildren { get { return new Size(ActualWidth, ActualHeight); } }

        /// <summary>The size rule: Width/Height when set, else the parent's size, the window's at the root.</summary>
        internal override void UpdateActualSize(bool recurse)
        {
            // Margin and alignment play no part, and the size is set and SizeChanged raised at
            // once inside this call; the Windows Runtime layout subtracts margins, sizes
            // non-stretched elements to their content and raises SizeChanged after a layout pass.
            if (!IsLive) return;
            var parent = TreeParent as UIElement;
            var room = parent != null ? parent.SizeForChildren
                : Window.Current.Content == this ? new Size(Window.Current.Bounds.Width, Window.Current.Bounds.Height) : new Size();
            var size = new Size(double.IsNaN(Width) ? room.Width : Width, double.IsNaN(Height) ? room.Height : Height);
            var previous = new Size(ActualWidth, ActualHeight);
            if (previous.Width != size.Width || previous.Height != size.Height)
            {
                SetValue(ActualWidthProperty, size.Width);
                SetValue(ActualHeightProperty, size.Height);
                if (SizeChanged != null) SizeChanged(this, new SizeChangedEventArgs(previous, size));
                recurse = true;
            }
            if (recurse)
                foreach (var child in VisualChildren.ToList())
                    if (child.TreeParent == this && child.IsLive) child.UpdateActualSize(true);
        }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == WidthProperty || dp == HeightProperty) UpdateActualSize(false);
            else if (dp == StyleProperty) ApplyStyle((Style)newValue, false);
            else if (dp == DataContextProperty) RefreshDataContextSubtree();
        }

        internal void ApplyStyle(Style style, bool defaultStyle)
        {
            ClearStyleValues(defaultStyle);
            var chain = new List<Style>();
            for (var s = style; s != null; s = s.BasedOn) chain.Insert(0, s);
            foreach (var setter in chain.SelectMany(s => s.Setters).OfType<Setter>())
                SetStyleValue(setter.Property, setter.Value, defaultStyle);
        }
    }

    public class SetterBase : DependencyObject { }

    public sealed class Setter : SetterBase
    {
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class SetterBaseCollection : Collection<SetterBase> { }

    [ContentProperty(Name = "Setters")]
    public sealed class Style : DependencyObject
    {
        public Style() { Setters = new SetterBaseCollection(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; private set; }
    }

    /// <summary>Keeps its content as XAML and builds it anew for each use.</summary>
    public class FrameworkTemplate : DependencyObject
    {
        internal global::System.Xml.Linq.XElement Content { get; set; }
        internal ResourceDictionary Resources { get; set; }

        internal UIElement Build(DependencyObject templatedParent, Dictionary<string, object> names)
        {
            return Content == null ? null : (UIElement)XamlReader.Build(Content, Resources, templatedParent, names);
        }
    }

    public sealed class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() { return Build(null, new Dictionary<string, object>()); }
    }

    public class ResourceDictionary : DependencyObject
    {
        readonly Dictionary<object, object> _Items = new Dictionary<object, object>();
        Uri _Source;

        /// <summary>Loads the dictionary's XAML file: ms-appx:/// is the program's folder.</summary>
        public Uri Source
        {
            get { return _Source; }
            set
            {
                _Source = value;
                XamlReader.LoadInto(File.ReadAllText(AppUris.ToPath(value)), this);
            }
        }

        /// <summary>The value of <paramref name="key"/>, or null when there is none.</summary>
        public object this[object key]
        {
            get { object value; return _Items.TryGetValue(key, out value) ? value : null; }
            set { _Items[key] = value; }
        }
    }

    /// <summary>Maps the app's URI schemes to files: ms-appx:/// the program's folder, ms-appdata:///local/ the local folder.</summary>
    internal static class AppUris
    {
        internal static string ToPath(Uri uri)
        {
            var relative = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            if (uri.Scheme == "ms-appdata" && relative.StartsWith("local/"))
                return Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, relative.Substring("local/".Length));
            return uri.Scheme == "ms-appx" ? Path.Combine(AppContext.BaseDirectory, relative) : uri.LocalPath;
        }
    }

    public sealed class Window
    {
        static readonly Lazy<Window> _Current = new Lazy<Window>(() => new Window());
        UIElement _Content;

        Window()
        {
            // A fixed 1366 by 768 and a full-screen landscape state, where the Windows Runtime
            // reports the real window's size and view state.
            Bounds = new Rect(0, 0, 1366, 768);
            UnsnappedBounds = Bounds;
            ApplicationView.Value = ApplicationViewState.FullScreenLandscape;
        }

        public static Window Current { get { return _Current.Value; } }

        public Rect Bounds { get; private set; }
        internal Rect UnsnappedBounds { get; private set; }

        public UIElement Content
        {
            get { return _Content; }
            set
            {
                var old = _Content;
                _Content = value;
                if (old != null && old.IsLive) { old.LeaveTree(); old.TreeParent = null; }
                if (value != null) { UIElement.SetParent(value, null); value.EnterTree(); }
            }
        }

        public event WindowSizeChangedEventHandler SizeChanged;
        public event WindowActivatedEventHandler Activated;

        public void Activate()
        {
            if (Activated != null) Activated(this, new WindowActivatedEventArgs(CoreWindowActivationState.CodeActivated));
        }

        /// <summary>Stand-in's own: the user resizes or snaps the window.</summary>
        public void SimulateResize(double width, double height, ApplicationViewState viewState)
        {
            Bounds = new Rect(0, 0, width, height);
            if (viewState != ApplicationViewState.Snapped) UnsnappedBounds = Bounds;
            ApplicationView.Value = viewState;
            if (SizeChanged != null) SizeChanged(this, new WindowSizeChangedEventArgs(new Size(width, height)));
            if (_Content != null) _Content.UpdateActualSize(true);
        }

        /// <summary>Stand-in's own: the user switches to another app.</summary>
        public void SimulateDeactivate()
        {
            if (Activated != null) Activated(this, new WindowActivatedEventArgs(CoreWindowActivationState.Deactivated));
        }
    }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }

        ResourceDictionary _Resources;
        public ResourceDictionary Resources
        {
            get { return _Resources ?? (_Resources = new ResourceDictionary()); }
            set { _Resources = value; }
        }

        public event SuspendingEventHandler Suspending;

        /// <summary>Stand-in's own: the system suspends the app; completes once every deferral is completed.</summary>
        public Task SimulateSuspendAsync()
        {
            var operation = new SuspendingOperation();
            if (Suspending != null) Suspending(this, new SuspendingEventArgs(operation));
            return operation.Completion;
        }
    }
}

namespace Windows.UI.Xaml.Input
{
    public sealed class TappedRoutedEventArgs : RoutedEventArgs { }

    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);
}

namespace Windows.UI.Xaml.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

namespace Windows.UI.Xaml.Media
{
    public class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), new PropertyMetadata(null));

        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
    }

    public class ImageSource : DependencyObject { }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference) { return reference.TreeParent; }

        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count; }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference)[childIndex]; }

        static List<UIElement> Children(DependencyObject reference)
        {
            var element = reference as UIElement;
            return element == null ? new List<UIElement>() : element.VisualChildren.Where(c => c.TreeParent == element).ToList();
        }
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    /// <summary>
    /// Only keeps the URI: no image is read, and there are no PixelWidth, PixelHeight, ImageOpened
    /// or ImageFailed members as on the Windows Runtime class.
    /// </summary>
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}
