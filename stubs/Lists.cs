// Stand-in for the Windows Runtime (list controls, semantic zoom, CollectionViewSource): items, selection with
// SelectionChanged, item clicks, scrolling into view and grouped collection views, with no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;

namespace Windows.UI.Xaml.Controls
{
    public enum ListViewSelectionMode { None, Single, Multiple, Extended }

    /// <summary>
    /// Empty in this stub; the Windows Runtime class has SelectTemplate and SelectTemplateCore,
    /// which choose a template for each item.
    /// </summary>
    public class DataTemplateSelector { }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList<object> removedItems, IList<object> addedItems)
        {
            RemovedItems = removedItems; AddedItems = addedItems;
        }
        public IList<object> AddedItems { get; private set; }
        public IList<object> RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public sealed class ItemClickEventArgs : RoutedEventArgs
    {
        internal ItemClickEventArgs(object clickedItem) { ClickedItem = clickedItem; }
        public object ClickedItem { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class GroupStyle : DependencyObject
    {
        public DataTemplate HeaderTemplate { get; set; }
        public ItemsPanelTemplate Panel { get; set; }
    }

    /// <summary>
    /// ItemsSource is only stored here and no Items collection is filled from it, unlike the
    /// Windows Runtime ItemsControl, whose Items reflect the source.
    /// </summary>
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(ItemsControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(ItemsControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ItemsPanelProperty =
            DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), new PropertyMetadata(null));

        public ItemsControl() { GroupStyle = new ObservableCollection<GroupStyle>(); }

        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public Style ItemContainerStyle { get { return (Style)GetValue(ItemContainerStyleProperty); } set { SetValue(ItemContainerStyleProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }
        public IList<GroupStyle> GroupStyle { get; private set; }
    }

    /// <summary>
    /// SelectedItem and SelectedItems stay in step: Single mode holds one item; in Multiple and Extended modes
    /// setting SelectedItem adds it. Every change raises SelectionChanged with the added and removed items.
    /// </summary>
    public class ListViewBase : Selector
    {
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(ListViewSelectionMode), typeof(ListViewBase), new PropertyMetadata(ListViewSelectionMode.Single));
        public static readonly DependencyProperty IsItemClickEnabledProperty =
            DependencyProperty.Register("IsItemClickEnabled", typeof(bool), typeof(ListViewBase), new PropertyMetadata(false));

        readonly SelectedItemCollection _SelectedItems;
        bool _Syncing;

        public ListViewBase() { _SelectedItems = new SelectedItemCollection(this); }

        public ListViewSelectionMode SelectionMode { get { return (ListViewSelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public bool IsItemClickEnabled { get { return (bool)GetValue(IsItemClickEnabledProperty); } set { SetValue(IsItemClickEnabledProperty, value); } }
        public IList<object> SelectedItems { get { return _SelectedItems; } }

        public event ItemClickEventHandler ItemClick;

        /// <summary>
        /// Only records the item and nothing scrolls, unlike the Windows Runtime, which brings the
        /// item's container into the viewport.
        /// </summary>
        public void ScrollIntoView(object item) { ScrolledIntoViewItem = item; }

        /// <summary>Stand-in's own: the item last scrolled into view.</summary>
        public object ScrolledIntoViewItem { get; private set; }

        /// <summary>Stand-in's own: the user taps an item: a click when item clicks are on, else a selection.</summary>
        public void SimulateItemTap(object item)
        {
            if (IsItemClickEnabled)
            {
                if (ItemClick != null) ItemClick(this, new ItemClickEventArgs(item));
            }
            else if (SelectionMode == ListViewSelectionMode.Single)
                SelectedItem = item;
            else if (SelectionMode != ListViewSelectionMode.None)
            {
                if (SelectedItems.Contains(item)) SelectedItems.Remove(item); else SelectedItems.Add(item);
            }
        }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            if (dp != SelectedItemProperty || _Syncing) return;
            var removed = new List<object>();
            var added = new List<object>();
            bool single = SelectionMode == ListViewSelectionMode.Single || SelectionMode == ListViewSelectionMode.None;
            if (single || newValue == null)
                removed.AddRange(_SelectedItems.Where(i => !Equals(i, newValue)));
            if (newValue != null && !_SelectedItems.Contains(newValue))
                added.Add(newValue);
            _SelectedItems.Replace(_SelectedItems.Except(removed).Concat(added).ToList());
            RaiseSelectionChanged(removed, added);
        }

        internal void OnSelectedItemsChanged(IList<object> removed, IList<object> added)
        {
            _Syncing = true;
            SelectedItem = _SelectedItems.FirstOrDefault();
            _Syncing = false;
            RaiseSelectionChanged(removed, added);
        }

        sealed class SelectedItemCollection : Collection<object>
        {
            readonly ListViewBase _Owner;
            bool _Quiet;

            internal SelectedItemCollection(ListViewBase owner) { _Owner = owner; }

            internal void Replace(IList<object> items)
            {
                _Quiet = true;
                Clear();
                foreach (var item in items) Add(item);
                _Quiet = false;
            }

            void Changed(IList<object> removed, IList<object> added)
            {
                if (!_Quiet && (removed.Count > 0 || added.Count > 0)) _Owner.OnSelectedItemsChanged(removed, added);
            }

            protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Changed(new object[0], new[] { item }); }
            protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); Changed(new[] { item }, new object[0]); }
            protected override void SetItem(int index, object item) { var old = this[index]; base.SetItem(index, item); Changed(new[] { old }, new[] { item }); }
            protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); Changed(items, new object[0]); }
        }
    }

    public class GridView : ListViewBase { }

    public class ListView : ListViewBase { }

    public sealed class SemanticZoomLocation
    {
        public object Item { get; set; }
    }

    /// <summary>
    /// Holds four members; the Windows Runtime interface also has InitializeViewChange,
    /// StartViewChangeFrom, StartViewChangeTo, CompleteViewChangeFrom, CompleteViewChangeTo and
    /// CompleteViewChange, which a SemanticZoom calls while it switches views.
    /// </summary>
    public interface ISemanticZoomInformation
    {
        bool IsActiveView { get; set; }
        bool IsZoomedInView { get; set; }
        SemanticZoom SemanticZoomOwner { get; set; }
        void MakeVisible(SemanticZoomLocation item);
    }

    /// <summary>Owns a zoomed-in and a zoomed-out view and switches which one is active.</summary>
    public sealed class SemanticZoom : Control
    {
        public static readonly DependencyProperty ZoomedInViewProperty =
            DependencyProperty.Register("ZoomedInView", typeof(ISemanticZoomInformation), typeof(SemanticZoom), new PropertyMetadata(null));
        public static readonly DependencyProperty ZoomedOutViewProperty =
            DependencyProperty.Register("ZoomedOutView", typeof(ISemanticZoomInformation), typeof(SemanticZoom), new PropertyMetadata(null));
        public static readonly DependencyProperty IsZoomedInViewActiveProperty =
            DependencyProperty.Register("IsZoomedInViewActive", typeof(bool), typeof(SemanticZoom), new PropertyMetadata(true));

        public ISemanticZoomInformation ZoomedInView { get { return (ISemanticZoomInformation)GetValue(ZoomedInViewProperty); } set { SetValue(ZoomedInViewProperty, value); } }
        public ISemanticZoomInformation ZoomedOutView { get { return (ISemanticZoomInformation)GetValue(ZoomedOutViewProperty); } set { SetValue(ZoomedOutViewProperty, value); } }
        public bool IsZoomedInViewActive { get { return (bool)GetValue(IsZoomedInViewActiveProperty); } set { SetValue(IsZoomedInViewActiveProperty, value); } }

        public void ToggleActiveView() { IsZoomedInViewActive = !IsZoomedInViewActive; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return new[] { ZoomedInView, ZoomedOutView }.OfType<UIElement>(); }
        }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChangedInternal(dp, oldValue, newValue);
            var view = newValue as ISemanticZoomInformation;
            if (dp == ZoomedInViewProperty || dp == ZoomedOutViewProperty)
            {
                ClearParent(oldValue as UIElement, this);
                if (view == null) return;
                view.SemanticZoomOwner = this;
                view.IsZoomedInView = dp == ZoomedInViewProperty;
                view.IsActiveView = view.IsZoomedInView == IsZoomedInViewActive;
                SetParent(view as UIElement, this);
            }
            else if (dp == IsZoomedInViewActiveProperty)
            {
                // A switch here only flips IsActiveView on the two views; the Windows Runtime
                // SemanticZoom also runs the view-change calls and hands the location of the
                // chosen item to MakeVisible, which nothing in this stub calls.
                var from = (bool)newValue ? ZoomedOutView : ZoomedInView;
                var to = (bool)newValue ? ZoomedInView : ZoomedOutView;
                if (from != null) from.IsActiveView = false;
                if (to != null) to.IsActiveView = true;
            }
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(null));

        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;

        internal void RaiseSelectionChanged(IList<object> removed, IList<object> added)
        {
            if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(removed, added));
        }
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface ICollectionViewGroup
    {
        object Group { get; }
        IObservableVector<object> GroupItems { get; }
    }

    /// <summary>
    /// Adds only CollectionGroups to the vector; the Windows Runtime ICollectionView also has
    /// CurrentItem, CurrentPosition, the MoveCurrentTo methods, CurrentChanged and incremental
    /// loading.
    /// </summary>
    public interface ICollectionView : IObservableVector<object>
    {
        IObservableVector<object> CollectionGroups { get; }
    }

    /// <summary>Its View lists the source's items; with IsSourceGrouped, the source holds groups (their items
    /// are the group itself or the ItemsPath member), the View lists every item and CollectionGroups the groups.</summary>
    public sealed class CollectionViewSource : DependencyObject
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(CollectionViewSource), new PropertyMetadata(null));
        public static readonly DependencyProperty IsSourceGroupedProperty =
            DependencyProperty.Register("IsSourceGrouped", typeof(bool), typeof(CollectionViewSource), new PropertyMetadata(false));
        public static readonly DependencyProperty ItemsPathProperty =
            DependencyProperty.Register("ItemsPath", typeof(PropertyPath), typeof(CollectionViewSource), new PropertyMetadata(null));
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(ICollectionView), typeof(CollectionViewSource), new PropertyMetadata(null));

        public object Source { get { return GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public bool IsSourceGrouped { get { return (bool)GetValue(IsSourceGroupedProperty); } set { SetValue(IsSourceGroupedProperty, value); } }
        public PropertyPath ItemsPath { get { return (PropertyPath)GetValue(ItemsPathProperty); } set { SetValue(ItemsPathProperty, value); } }
        public ICollectionView View { get { return (ICollectionView)GetValue(ViewProperty); } }

        internal override void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp != ViewProperty)
                SetValue(ViewProperty, Source == null ? null : new CollectionView(Source, IsSourceGrouped, ItemsPath == null ? null : ItemsPath.Path));
        }
    }

    internal class ObservableVector<T> : Collection<T>, IObservableVector<T>, IVectorChangedEventArgs
    {
        public event VectorChangedEventHandler<T> VectorChanged;
        public CollectionChange CollectionChange { get; private set; }
        public uint Index { get; private set; }

        internal void Reset(IEnumerable<T> items)
        {
            Items.Clear();
            foreach (var item in items) Items.Add(item);
            Raise(CollectionChange.Reset, 0);
        }

        void Raise(CollectionChange change, int index)
        {
            CollectionChange = change;
            Index = (uint)index;
            if (VectorChanged != null) VectorChanged(this, this);
        }

        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Raise(CollectionChange.ItemInserted, index); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Raise(CollectionChange.ItemRemoved, index); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); Raise(CollectionChange.ItemChanged, index); }
        protected override void ClearItems() { base.ClearItems(); Raise(CollectionChange.Reset, 0); }
    }

    internal sealed class CollectionViewGroup : ICollectionViewGroup
    {
        internal CollectionViewGroup(object group, IEnumerable<object> items)
        {
            Group = group;
            var groupItems = new ObservableVector<object>();
            groupItems.Reset(items);
            GroupItems = groupItems;
        }
        public object Group { get; private set; }
        public IObservableVector<object> GroupItems { get; private set; }
    }

    internal sealed class CollectionView : ObservableVector<object>, ICollectionView
    {
        readonly IEnumerable _Source;
        readonly string _ItemsPath;
        readonly List<INotifyCollectionChanged> _Watched = new List<INotifyCollectionChanged>();

        internal CollectionView(object source, bool grouped, string itemsPath)
        {
            _Source = (IEnumerable)source;
            _ItemsPath = itemsPath;
            if (grouped) CollectionGroups = new ObservableVector<object>();
            Build();
        }

        public IObservableVector<object> CollectionGroups { get; private set; }

        IEnumerable<object> ItemsOf(object group)
        {
            // A group that holds no collection (yet: ItemsPath may come after IsSourceGrouped) has no items.
            var items = _ItemsPath == null ? group : BindingExpression.ReadMember(group, _ItemsPath);
            return items is IEnumerable ? ((IEnumerable)items).Cast<object>() : Enumerable.Empty<object>();
        }

        void Build()
        {
            foreach (var watched in _Watched) watched.CollectionChanged -= SourceChanged;
            _Watched.Clear();
            var groups = _Source.Cast<object>().ToList();
            Watch(_Source);
            if (CollectionGroups == null)
            {
                Reset(groups);
                return;
            }
            foreach (var group in groups) Watch(_ItemsPath == null ? group : BindingExpression.ReadMember(group, _ItemsPath));
            ((ObservableVector<object>)CollectionGroups).Reset(groups.Select(g => (object)new CollectionViewGroup(g, ItemsOf(g))));
            Reset(groups.SelectMany(ItemsOf));
        }

        void Watch(object collection)
        {
            var notifying = collection as INotifyCollectionChanged;
            if (notifying == null) return;
            notifying.CollectionChanged += SourceChanged;
            _Watched.Add(notifying);
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) { Build(); }
    }
}
