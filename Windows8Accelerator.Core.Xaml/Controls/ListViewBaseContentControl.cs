/*
 * Hosts a GridView or ListView as this control's content and keeps it in step with eight
 * dependency properties. Construction and every property change run UpdateListViewBase, which
 * replaces the inner list only when the wanted type changes and then copies all values onto it.
 * Selection changes and item clicks are forwarded from whichever list is current. ScrollIntoView
 * records its item so GetFirstVisibleGroup can later report that item's group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// SuperListView's template part: hosts the GridView or ListView that ViewStyle targets (a GridView
    /// without one) and hands it the items, templates, styles and panels that SuperListView picked.
    /// A new view style that targets the other list type replaces the list, keeping its selection.
    /// </summary>
    public sealed class ListViewBaseContentControl : ContentControl
    {
        /// <summary>
        /// Every property goes through Register, so any change refreshes the inner list or swaps
        /// it.
        /// </summary>
        public static readonly DependencyProperty ViewStyleProperty = Register("ViewStyle", typeof(Style), null);
        public static readonly DependencyProperty ItemsSourceProperty = Register("ItemsSource", typeof(object), null);
        public static readonly DependencyProperty ItemTemplateProperty = Register("ItemTemplate", typeof(DataTemplate), null);
        public static readonly DependencyProperty ItemContainerStyleProperty = Register("ItemContainerStyle", typeof(Style), null);
        public static readonly DependencyProperty GroupHeaderTemplateProperty = Register("GroupHeaderTemplate", typeof(DataTemplate), null);
        public static readonly DependencyProperty ItemsPanelProperty = Register("ItemsPanel", typeof(ItemsPanelTemplate), null);
        public static readonly DependencyProperty GroupedItemsPanelProperty = Register("GroupedItemsPanel", typeof(ItemsPanelTemplate), null);
        /// <summary>
        /// Single selection unless set; the mode is applied both when a list is created and on each
        /// update.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = Register("SelectionMode", typeof(ListViewSelectionMode), ListViewSelectionMode.Single);

        /// <summary>
        /// The item given to the last ScrollIntoView call, used by GetFirstVisibleGroup; it stays
        /// null until that call, and scrolling by the user does not change it.
        /// </summary>
        private object _LastItemInView;

        /// <summary>
        /// The change callback ignores the old and new values and reapplies every property, so any
        /// single change also resets the others on the inner list, GroupStyle included.
        /// </summary>
        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(ListViewBaseContentControl),
                new PropertyMetadata(defaultValue, (d, e) => ((ListViewBaseContentControl)d).UpdateListViewBase()));
        }

        /// <summary>
        /// Runs once with the defaults so a GridView exists before any property is set;
        /// ListViewBase, SelectedItem, SelectedItems and ScrollIntoView all depend on it.
        /// </summary>
        public ListViewBaseContentControl()
        {
            UpdateListViewBase();
        }

        public Style ViewStyle
        {
            get { return (Style)GetValue(ViewStyleProperty); }
            set { SetValue(ViewStyleProperty, value); }
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }

        public ItemsPanelTemplate GroupedItemsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(GroupedItemsPanelProperty); }
            set { SetValue(GroupedItemsPanelProperty, value); }
        }

        public ListViewSelectionMode SelectionMode
        {
            get { return (ListViewSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// A plain cast of Content, so it throws if Content is set to something that is not a
        /// ListViewBase.
        /// </summary>
        public ListViewBase ListViewBase
        {
            get { return (ListViewBase)Content; }
        }

        /// <summary>
        /// Reads and writes go straight to the current inner list; a list swap keeps the selection
        /// only through the copy made in UpdateListViewBase.
        /// </summary>
        public object SelectedItem
        {
            get { return ListViewBase.SelectedItem; }
            set { ListViewBase.SelectedItem = value; }
        }

        public IList<object> SelectedItems
        {
            get { return ListViewBase.SelectedItems; }
        }

        /// <summary>
        /// Raised with the inner list as sender.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raised with the inner list as sender, the same as SelectionChanged.
        /// </summary>
        public event ItemClickEventHandler ItemClick;

        /// <summary>
        /// The item is recorded before scrolling so GetFirstVisibleGroup can find it later.
        /// </summary>
        public void ScrollIntoView(object item)
        {
            _LastItemInView = item;
            ListViewBase.ScrollIntoView(item);
        }

        /// <summary>
        /// The group (its Group value) holding the item last brought into view, or that is that group;
        /// the first group when none was; null for an ungrouped source.
        /// </summary>
        public object GetFirstVisibleGroup()
        {
            // Only grouped collection views count; a plain list, or a view without
            // CollectionGroups, yields null.
            var view = ItemsSource as ICollectionView;
            if (view == null || view.CollectionGroups == null)
                return null;

            var groups = view.CollectionGroups.Cast<ICollectionViewGroup>().ToList();
            // A group matches if its Group value is the item or its items contain it. When none
            // matches, the first group is used, and an empty group list gives null.
            var group = groups.FirstOrDefault(g => Equals(g.Group, _LastItemInView) || g.GroupItems.Contains(_LastItemInView)) ?? groups.FirstOrDefault();
            return group == null ? null : group.Group;
        }

        private void UpdateListViewBase()
        {
            // No ViewStyle, or one without a TargetType, falls back to GridView. The target type
            // must be a ListViewBase with a public parameterless constructor, or the creation or
            // the cast below throws.
            var type = ViewStyle != null && ViewStyle.TargetType != null ? ViewStyle.TargetType : typeof(GridView);
            var listViewBase = Content as ListViewBase;

            // The list is replaced only when its type differs; otherwise the existing list just
            // gets the property values again.
            if (listViewBase == null || listViewBase.GetType() != type)
            {
                var old = listViewBase;
                listViewBase = (ListViewBase)Activator.CreateInstance(type);
                // A local value takes precedence over a setter in ViewStyle, so item clicks stay
                // enabled and ItemClick can always be forwarded.
                listViewBase.IsItemClickEnabled = true;
                // The mode is set before the old selection is copied, so the copied items are
                // added under the current mode.
                listViewBase.SelectionMode = SelectionMode;
                if (old != null)
                {
                    // Unhooking stops the discarded list from raising events through this control.
                    old.SelectionChanged -= ListViewBase_SelectionChanged;
                    old.ItemClick -= ListViewBase_ItemClick;
                    foreach (var item in old.SelectedItems)
                        listViewBase.SelectedItems.Add(item);
                }
                // Only the list now in Content is hooked, so each event is forwarded once.
                listViewBase.SelectionChanged += ListViewBase_SelectionChanged;
                listViewBase.ItemClick += ListViewBase_ItemClick;
                Content = listViewBase;
            }

            // These run on every update, whether or not the list is new, so the inner list always
            // mirrors all eight properties.
            listViewBase.Style = ViewStyle;
            listViewBase.SelectionMode = SelectionMode;
            listViewBase.ItemsSource = ItemsSource;
            listViewBase.ItemTemplate = ItemTemplate;
            listViewBase.ItemContainerStyle = ItemContainerStyle;
            listViewBase.ItemsPanel = ItemsPanel;
            // Clearing first means repeated updates leave exactly one GroupStyle, built from the
            // current header template and grouped panel.
            listViewBase.GroupStyle.Clear();
            listViewBase.GroupStyle.Add(new GroupStyle { HeaderTemplate = GroupHeaderTemplate, Panel = GroupedItemsPanel });
        }

        /// <summary>
        /// Forwards the event with the inner list's sender unchanged.
        /// </summary>
        private void ListViewBase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(sender, e);
        }

        private void ListViewBase_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ItemClick != null)
                ItemClick(sender, e);
        }
    }
}
