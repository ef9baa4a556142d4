/*
 * Wraps two SuperListView template parts, a zoomed-in list of items and a zoomed-out list of
 * groups, and keeps this control's own selection state in step with both of them. OnApplyTemplate
 * finds the parts, copies the stored SelectedItem, SelectedGroup and the two selection collections
 * into them, and only then subscribes to their selection and click events. Selection flows both
 * ways through one shared _SelfUpdating flag, which stops each direction from echoing back into
 * the other. ItemsSource is turned into GroupSource: the list of group keys when the source is a
 * grouped ICollectionView, rebuilt whenever that view changes, or else the source itself. Most
 * other members are dependency properties named per layout (Snapped, Filled, FullScreenLandscape,
 * FullScreenPortrait) that this class only stores, some with string forms that parse into
 * SuperMargin or ItemLength.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Helpers;
using System.ComponentModel;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// Declares the two named parts the control template supplies. OnApplyTemplate looks them up by
    /// these exact names and casts them with as, so a part of any other type is treated as absent.
    /// </summary>
    [TemplatePartAttribute(Name = "ZoomOutList", Type = typeof(SuperListView))]
    [TemplatePartAttribute(Name = "ZoomInList", Type = typeof(SuperListView))]
    public sealed class SuperSemanticZoomListView : Windows.UI.Xaml.Controls.Control
    {
        /// <summary>
        /// Template part that shows individual items. It is null until OnApplyTemplate runs, and
        /// every sync path checks it first, so selection set before then is only stored and is
        /// applied to the list later.
        /// </summary>
        SuperListView ZoomInList;

        /// <summary>
        /// Template part that shows groups. Its selection maps to SelectedGroup and SelectedGroups,
        /// and a click on one of its items either zooms in or navigates.
        /// </summary>
        SuperListView ZoomOutList;

        /// <summary>
        /// Stored for the template; nothing in this class reads it back.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));


        /// <summary>
        /// Panel margins per layout, stored as SuperMargin objects. Each has a string companion
        /// property further down that parses text into a new SuperMargin. The default is null, so
        /// the string getters return null until a value is set.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapePanelMarginProperty =
            DependencyProperty.Register("FullScreenLandscapePanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitPanelMarginProperty =
            DependencyProperty.Register("FullScreenPortraitPanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty SnappedPanelMarginProperty =
            DependencyProperty.Register("SnappedPanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledPanelMarginProperty =
            DependencyProperty.Register("FilledPanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Same arrangement as the four margins above, but for the zoomed-out (group) view.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeZoomedOutPanelMarginProperty =
            DependencyProperty.Register("FullScreenLandscapeZoomedOutPanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitZoomedOutPanelMarginProperty =
            DependencyProperty.Register("FullScreenPortraitZoomedOutPanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty SnappedZoomedOutPanelMarginProperty =
            DependencyProperty.Register("SnappedZoomedOutPanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledZoomedOutPanelMarginProperty =
            DependencyProperty.Register("FilledZoomedOutPanelMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        
        
        /// <summary>
        /// Backing store for SelectedItem. The push into ZoomInList happens in the CLR setter, not
        /// in a change callback, so a direct SetValue on this property updates the value without
        /// reaching the list.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Same arrangement as SelectedItemProperty, mapped onto ZoomOutList.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupProperty =
            DependencyProperty.Register("SelectedGroup", typeof(object), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so a click on a group switches to the zoomed-in view unless this is
        /// turned off. PageDestinationTypeOnGroupClick applies only when this is false or the list
        /// has no SemanticZoomOwner.
        /// </summary>
        public static readonly DependencyProperty ZoomInOnGroupClickProperty =
            DependencyProperty.Register("ZoomInOnGroupClick",
            typeof(bool), typeof(SuperSemanticZoomListView), new PropertyMetadata(true));

        /// <summary>
        /// Page types to navigate to on clicks. Null means the click only raises the matching
        /// event; otherwise the clicked item is passed as the navigation parameter.
        /// </summary>
        public static readonly DependencyProperty PageDestinationTypeOnItemClickProperty =
            DependencyProperty.Register("PageDestinationTypeOnItemClick",
            typeof(Type), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty PageDestinationTypeOnGroupClickProperty =
            DependencyProperty.Register("PageDestinationTypeOnGroupClick",
            typeof(Type), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty PageDestinationTypeOnGroupHeaderClickProperty =
            DependencyProperty.Register("PageDestinationTypeOnGroupHeaderClick", typeof(Type),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        
        
        /// <summary>
        /// Registered with ItemsSourceChanged, so every new source re-derives GroupSource and moves
        /// the VectorChanged subscription.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null, ItemsSourceChanged));

        public static readonly DependencyProperty ZoomedOutViewStyleProperty =
            DependencyProperty.Register("ZoomedOutViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty ZoomedInViewStyleProperty =
            DependencyProperty.Register("ZoomedInViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Both selection modes default to Single. In Single mode the sync code only mirrors
        /// SelectedItem and SelectedGroup and never touches SelectedItems or SelectedGroups;
        /// Multiple and Extended turn on collection syncing. This class does not pass these modes
        /// to the lists.
        /// </summary>
        public static readonly DependencyProperty ItemSelectionModeProperty =
            DependencyProperty.Register("ItemSelectionMode", typeof(ListViewSelectionMode),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(ListViewSelectionMode.Single));

        public static readonly DependencyProperty GroupSelectionModeProperty =
            DependencyProperty.Register("GroupSelectionMode", typeof(ListViewSelectionMode),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(ListViewSelectionMode.Single));

        /// <summary>
        /// Item templates per layout, stored only; this class never reads them.
        /// </summary>
        public static readonly DependencyProperty SnappedItemTemplateProperty =
            DependencyProperty.Register("SnappedItemTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledItemTemplateProperty =
            DependencyProperty.Register("FilledItemTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenLandscapeItemTemplateProperty =
            DependencyProperty.Register("FullScreenLandscapeItemTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitItemTemplateProperty =
            DependencyProperty.Register("FullScreenPortraitItemTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Group templates for the zoomed-out list per layout, stored only.
        /// </summary>
        public static readonly DependencyProperty SnappedZoomedOutGroupTemplateProperty =
            DependencyProperty.Register("SnappedZoomedOutGroupTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledZoomedOutGroupTemplateProperty =
            DependencyProperty.Register("FilledZoomedOutGroupTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenLandscapeZoomedOutGroupTemplateProperty =
            DependencyProperty.Register("FullScreenLandscapeZoomedOutGroupTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitZoomedOutGroupTemplateProperty =
            DependencyProperty.Register("FullScreenPortraitZoomedOutGroupTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// View styles per layout for the zoomed-in and zoomed-out lists, stored only, alongside
        /// ZoomedInViewStyle and ZoomedOutViewStyle.
        /// </summary>
        public static readonly DependencyProperty SnappedViewStyleProperty =
            DependencyProperty.Register("SnappedViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenLandscapeViewStyleProperty =
            DependencyProperty.Register("FullScreenLandscapeViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledViewStyleProperty =
            DependencyProperty.Register("FilledViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitViewStyleProperty =
            DependencyProperty.Register("FullScreenPortraitViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty SnappedZoomedOutViewStyleProperty =
            DependencyProperty.Register("SnappedZoomedOutViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenLandscapeZoomedOutViewStyleProperty =
            DependencyProperty.Register("FullScreenLandscapeZoomedOutViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledZoomedOutViewStyleProperty =
            DependencyProperty.Register("FilledZoomedOutViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitZoomedOutViewStyleProperty =
            DependencyProperty.Register("FullScreenPortraitZoomedOutViewStyle", typeof(Style),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Group header templates per layout, stored only.
        /// </summary>
        public static readonly DependencyProperty SnappedGroupHeaderTemplateProperty =
            DependencyProperty.Register("SnappedGroupHeaderTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledGroupHeaderTemplateProperty =
            DependencyProperty.Register("FilledGroupHeaderTemplate", typeof(DataTemplate),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenLandscapeGroupHeaderTemplateProperty =
            DependencyProperty.Register("FullScreenLandscapeGroupHeaderTemplate",
            typeof(DataTemplate), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitGroupHeaderTemplateProperty =
            DependencyProperty.Register("FullScreenPortraitGroupHeaderTemplate",
            typeof(DataTemplate), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));


        /// <summary>
        /// The default is one ItemLength parsed from "1/8" when the type is initialized. As with
        /// any reference-type metadata default, every instance that has not set its own value
        /// shares that one object.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemWidthProperty =
            DependencyProperty.Register("FullScreenLandscapeItemWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty FullScreenLandscapeItemHeightProperty =
            DependencyProperty.Register("FullScreenLandscapeItemHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        /// <summary>
        /// String twin of FullScreenLandscapeItemWidth, kept as its own dependency property whose
        /// change callback parses the text into a new ItemLength. The callback fires only when the
        /// string changes, so setting the same string twice does not reapply it, even if the
        /// ItemLength was replaced in between.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemWidthStringProperty =
            DependencyProperty.Register("FullScreenLandscapeItemWidthString", typeof(string),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null, FullScreenLandscapeItemWidthStringPropertyChanged));

        /// <summary>
        /// Height counterpart of FullScreenLandscapeItemWidthStringProperty, with the same callback
        /// rule.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemHeightStringProperty =
            DependencyProperty.Register("FullScreenLandscapeItemHeightString", typeof(string),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null, FullScreenLandscapeItemHeightStringPropertyChanged));

        /// <summary>
        /// Group margin for this layout. Its string form is handled in the CLR wrapper, with no
        /// separate string property.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeGroupMarginProperty =
            DependencyProperty.Register("FullScreenLandscapeGroupMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Group sizes for all four layouts default to the shared "1/8" ItemLength. Their string
        /// forms write the parsed value straight into these properties.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeGroupWidthProperty =
            DependencyProperty.Register("FullScreenLandscapeGroupWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty FullScreenLandscapeGroupHeightProperty =
            DependencyProperty.Register("FullScreenLandscapeGroupHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty FilledGroupWidthProperty =
            DependencyProperty.Register("FilledGroupWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty FilledGroupHeightProperty =
            DependencyProperty.Register("FilledGroupHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty SnappedGroupWidthProperty =
            DependencyProperty.Register("SnappedGroupWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty SnappedGroupHeightProperty =
            DependencyProperty.Register("SnappedGroupHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty FullScreenPortraitGroupWidthProperty =
            DependencyProperty.Register("FullScreenPortraitGroupWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        public static readonly DependencyProperty FullScreenPortraitGroupHeightProperty =
            DependencyProperty.Register("FullScreenPortraitGroupHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(new ItemLength("1/8")));

        /// <summary>
        /// Snapped, portrait and filled item sizes default to null, unlike the landscape item
        /// sizes. Their string getters therefore use ?. and return null until a value is set.
        /// </summary>
        public static readonly DependencyProperty SnappedItemWidthProperty =
            DependencyProperty.Register("SnappedItemWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty SnappedItemHeightProperty =
            DependencyProperty.Register("SnappedItemHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Snapped sizes follow the landscape pattern: a separate string property whose callback
        /// parses into SnappedItemWidth or SnappedItemHeight.
        /// </summary>
        public static readonly DependencyProperty SnappedItemWidthStringProperty =
            DependencyProperty.Register("SnappedItemWidthString", typeof(string),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null, SnappedItemWidthStringPropertyChanged));

        public static readonly DependencyProperty SnappedItemHeightStringProperty =
            DependencyProperty.Register("SnappedItemHeightString", typeof(string),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null, SnappedItemHeightStringPropertyChanged));

        public static readonly DependencyProperty SnappedGroupMarginProperty =
            DependencyProperty.Register("SnappedGroupMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Portrait and filled item sizes have no string dependency property; their string wrappers
        /// parse and store directly.
        /// </summary>
        public static readonly DependencyProperty FullScreenPortraitItemWidthProperty =
            DependencyProperty.Register("FullScreenPortraitItemWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitItemHeightProperty =
            DependencyProperty.Register("FullScreenPortraitItemHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitGroupMarginProperty =
            DependencyProperty.Register("FullScreenPortraitGroupMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledItemWidthProperty =
            DependencyProperty.Register("FilledItemWidth", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledItemHeightProperty =
            DependencyProperty.Register("FilledItemHeight", typeof(ItemLength),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        public static readonly DependencyProperty FilledGroupMarginProperty =
            DependencyProperty.Register("FilledGroupMargin", typeof(SuperMargin),
            typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Derived from ItemsSource and writable only through the private CLR setter. The
        /// registered default is the boxed integer 0, which is what reads back until ItemsSource
        /// first changes.
        /// </summary>
        public static readonly DependencyProperty GroupSourceProperty =
            DependencyProperty.Register("GroupSource", typeof(object), typeof(SuperSemanticZoomListView), new PropertyMetadata(0));

        /// <summary>
        /// Item container styles for the zoomed-in list per layout, stored only.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemContainerStyleProperty =
            DependencyProperty.Register("FullScreenLandscapeItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        public static readonly DependencyProperty FilledItemContainerStyleProperty =
            DependencyProperty.Register("FilledItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        /// <summary>
        /// This field name does not follow the ...Property pattern used elsewhere. Code must refer
        /// to it exactly as spelled, while XAML uses the registered name
        /// FullScreenPortraitItemContainerStyle.
        /// </summary>
        public static readonly DependencyProperty FullScreenPortraitPropertyItemContainerStyle =
            DependencyProperty.Register("FullScreenPortraitItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        public static readonly DependencyProperty SnappedItemContainerStyleProperty =
            DependencyProperty.Register("SnappedItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Container styles for the zoomed-out list per layout, stored only.
        /// FullScreenPortraitPropertyZoomOutItemContainerStyle below has the same naming as the
        /// field above.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeZoomOutItemContainerStyleProperty =
            DependencyProperty.Register("FullScreenLandscapeZoomOutItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        public static readonly DependencyProperty FilledZoomOutItemContainerStyleProperty =
            DependencyProperty.Register("FilledZoomOutItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        public static readonly DependencyProperty FullScreenPortraitPropertyZoomOutItemContainerStyle =
            DependencyProperty.Register("FullScreenPortraitZoomOutItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));
        public static readonly DependencyProperty SnappedZoomOutItemContainerStyleProperty =
            DependencyProperty.Register("SnappedZoomOutItemContainerStyle", typeof(Style), typeof(SuperSemanticZoomListView), new PropertyMetadata(null));

        /// <summary>
        /// Forwarded from ZoomInList.SelectionChanged after this control has updated its own state.
        /// The sender is the inner list, not this control. It is also raised for changes this
        /// control pushed into the list itself.
        /// </summary>
        public event SelectionChangedEventHandler ItemSelectionChanged;

        /// <summary>
        /// Zoomed-out counterpart of ItemSelectionChanged, with the same sender and timing.
        /// </summary>
        public event SelectionChangedEventHandler GroupSelectionChanged;

        /// <summary>
        /// Raised after any navigation the click triggered, with the inner list as sender.
        /// </summary>
        public event EventHandler<SuperItemClickEventArgs> ItemClick;

        /// <summary>
        /// Raised on every zoomed-out item click, whether the click zoomed in, navigated or did
        /// neither.
        /// </summary>
        public event EventHandler<SuperItemClickEventArgs> GroupClick;

        /// <summary>
        /// Raised after any navigation to PageDestinationTypeOnGroupHeaderClick.
        /// </summary>
        public event EventHandler<SuperItemClickEventArgs> GroupHeaderClick;

        /// <summary>
        /// The selection collections are created once here and their setters are private. The
        /// instances and the handlers subscribed below therefore last for the control's lifetime:
        /// callers change their contents but never replace them.
        /// </summary>
        public SuperSemanticZoomListView()
        {
            // Makes the framework look up the default template keyed by this type; that template
            // is expected to contain the ZoomInList and ZoomOutList parts.
            this.DefaultStyleKey = typeof(SuperSemanticZoomListView);

            SelectedItems = new ObservableCollection<object>();
            // This handler pushes callers' edits to SelectedItems into ZoomInList.
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;

            SelectedGroups = new ObservableCollection<object>();
            // This handler pushes callers' edits to SelectedGroups into ZoomOutList.
            SelectedGroups.CollectionChanged += SelectedGroups_CollectionChanged;
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Shared reentrancy guard for all selection sync, in both directions and for both lists.
        /// Every writer sets it, does its pushes, then clears it, and anything that fires in
        /// between sees it set and skips its own push. Because there is only one flag, an item-side
        /// update also suppresses any group-side sync that happens during it.
        /// </summary>
        private bool _SelfUpdating = false;

        /// <summary>
        /// Mirrors callers' edits to SelectedGroups into ZoomOutList.SelectedItems. It does nothing
        /// before the template is applied. It also does nothing while the control itself is writing
        /// SelectedGroups from the list's SelectionChanged, which would otherwise add the same
        /// group back to the list that reported it.
        /// </summary>
        private void SelectedGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.ZoomOutList != null && !_SelfUpdating)
            {
                _SelfUpdating = true;
                // In Single or None mode the list's SelectedItems is left alone and only
                // SelectedGroup drives the list, though the flag is still toggled.
                if (GroupSelectionMode == ListViewSelectionMode.Multiple || GroupSelectionMode == ListViewSelectionMode.Extended)
                {
                    // Additions are checked with Contains so that a group already selected in the
                    // list is not added twice. Example: SelectedGroups.Add(g) when g is already
                    // selected leaves the list unchanged.
                    if (e.NewItems != null)
                        foreach (var o in e.NewItems)
                            if (!this.ZoomOutList.SelectedItems.Contains(o)) this.ZoomOutList.SelectedItems.Add(o);

                    // Removals are applied without a check. A Clear on SelectedGroups raises a
                    // Reset whose NewItems and OldItems are null, so neither loop runs and the
                    // list keeps its current selection.
                    if (e.OldItems != null)
                        foreach (var o in e.OldItems) this.ZoomOutList.SelectedItems.Remove(o);
                }
                // Cleared by plain assignment once both loops are done.
                _SelfUpdating = false;
            }
        }

        /// <summary>
        /// Item-side twin of SelectedGroups_CollectionChanged. Callers' edits to SelectedItems go
        /// into ZoomInList.SelectedItems under the same guard and mode check, with the same
        /// Contains check on add and the same Reset behavior.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.ZoomInList != null && !_SelfUpdating)
            {
                _SelfUpdating = true;
                if (ItemSelectionMode == ListViewSelectionMode.Multiple || ItemSelectionMode == ListViewSelectionMode.Extended)
                {
                    if (e.NewItems != null)
                        foreach (var o in e.NewItems)
                            if (!this.ZoomInList.SelectedItems.Contains(o)) this.ZoomInList.SelectedItems.Add(o);

                    if (e.OldItems != null)
                        foreach (var o in e.OldItems) this.ZoomInList.SelectedItems.Remove(o);
                }
                _SelfUpdating = false;
            }
        }

        /// <summary>
        /// Each SuperMargin property has a string wrapper. The wrapper reads through the typed
        /// property and writes a freshly parsed SuperMargin, so both forms share one stored value.
        /// </summary>
        public SuperMargin FullScreenLandscapePanelMargin
        {
            get { return (SuperMargin)GetValue(FullScreenLandscapePanelMarginProperty); }
            set { SetValue(FullScreenLandscapePanelMarginProperty, value); }
        }
        /// <summary>
        /// The getter returns null when no margin is set. The setter builds a new SuperMargin from
        /// the text on every call, even when the text has not changed.
        /// </summary>
        public string FullScreenLandscapePanelMarginString
        {
            get { return FullScreenLandscapePanelMargin?.ToString(); }
            set { SetValue(FullScreenLandscapePanelMarginProperty, new SuperMargin(value)); }
        }

        public SuperMargin FullScreenPortraitPanelMargin
        {
            get { return (SuperMargin)GetValue(FullScreenPortraitPanelMarginProperty); }
            set { SetValue(FullScreenPortraitPanelMarginProperty, value); }
        }
        public string FullScreenPortraitPanelMarginString
        {
            get { return FullScreenPortraitPanelMargin?.ToString(); }
            set { SetValue(FullScreenPortraitPanelMarginProperty, new SuperMargin(value)); }
        }

        public SuperMargin SnappedPanelMargin
        {
            get { return (SuperMargin)GetValue(SnappedPanelMarginProperty); }
            set { SetValue(SnappedPanelMarginProperty, value); }
        }
        public string SnappedPanelMarginString
        {
            get { return SnappedPanelMargin?.ToString(); }
            set { SetValue(SnappedPanelMarginProperty, new SuperMargin(value)); }
        }

        public SuperMargin FilledPanelMargin
        {
            get { return (SuperMargin)GetValue(FilledPanelMarginProperty); }
            set { SetValue(FilledPanelMarginProperty, value); }
        }
        public string FilledPanelMarginString
        {
            get { return FilledPanelMargin?.ToString(); }
            set { SetValue(FilledPanelMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// Zoomed-out panel margins follow the same typed-plus-string pattern as the zoomed-in ones
        /// above.
        /// </summary>
        public SuperMargin FullScreenLandscapeZoomedOutPanelMargin
        {
            get { return (SuperMargin)GetValue(FullScreenLandscapeZoomedOutPanelMarginProperty); }
            set { SetValue(FullScreenLandscapeZoomedOutPanelMarginProperty, value); }
        }
        public string FullScreenLandscapeZoomedOutPanelMarginString
        {
            get { return FullScreenLandscapeZoomedOutPanelMargin?.ToString(); }
            set { SetValue(FullScreenLandscapeZoomedOutPanelMarginProperty, new SuperMargin(value)); }
        }

        public SuperMargin FullScreenPortraitZoomedOutPanelMargin
        {
            get { return (SuperMargin)GetValue(FullScreenPortraitZoomedOutPanelMarginProperty); }
            set { SetValue(FullScreenPortraitZoomedOutPanelMarginProperty, value); }
        }
        public string FullScreenPortraitZoomedOutPanelMarginString
        {
            get { return FullScreenPortraitZoomedOutPanelMargin?.ToString(); }
            set { SetValue(FullScreenPortraitZoomedOutPanelMarginProperty, new SuperMargin(value)); }
        }

        public SuperMargin SnappedZoomedOutPanelMargin
        {
            get { return (SuperMargin)GetValue(SnappedZoomedOutPanelMarginProperty); }
            set { SetValue(SnappedZoomedOutPanelMarginProperty, value); }
        }
        public string SnappedZoomedOutPanelMarginString
        {
            get { return SnappedZoomedOutPanelMargin?.ToString(); }
            set { SetValue(SnappedZoomedOutPanelMarginProperty, new SuperMargin(value)); }
        }

        public SuperMargin FilledZoomedOutPanelMargin
        {
            get { return (SuperMargin)GetValue(FilledZoomedOutPanelMarginProperty); }
            set { SetValue(FilledZoomedOutPanelMarginProperty, value); }
        }
        public string FilledZoomedOutPanelMarginString
        {
            get { return FilledZoomedOutPanelMargin?.ToString(); }
            set { SetValue(FilledZoomedOutPanelMarginProperty, new SuperMargin(value)); }
        }

        

        /// <summary>
        /// The setter stores the value first. Then, if the template is applied and no sync is
        /// running, it pushes the value into ZoomInList. When ZoomInList_SelectionChanged calls it
        /// with the flag set, it only stores, so the list's selection is not set back to what it
        /// just reported.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                SetValue(SelectedItemProperty, value);
                if (this.ZoomInList != null && !_SelfUpdating)
                {
                    _SelfUpdating = true;
                    // Setting the list's SelectedItem may raise the list's SelectionChanged. With
                    // the flag set, ZoomInList_SelectionChanged only forwards that event.
                    ZoomInList.SelectedItem = value;
                    // In Multiple or Extended mode the value is also added to SelectedItems, and
                    // the previous value is not removed. Example: setting A and then B leaves
                    // SelectedItems holding A and B. The flag keeps
                    // SelectedItems_CollectionChanged from adding it to the list a second time.
                    if (ItemSelectionMode == ListViewSelectionMode.Multiple || ItemSelectionMode == ListViewSelectionMode.Extended)
                    {
                        if (value != null && !SelectedItems.Contains(value)) SelectedItems.Add(value);
                    }
                    // Cleared only after both the list and the collection are updated, so the
                    // handlers that fire in between see it set.
                    _SelfUpdating = false;
                }
            }
        }

        /// <summary>
        /// Group-side twin of SelectedItem. It pushes into ZoomOutList and SelectedGroups under the
        /// same guard and mode rules.
        /// </summary>
        public object SelectedGroup
        {
            get { return GetValue(SelectedGroupProperty); }
            set
            {
                SetValue(SelectedGroupProperty, value);
                if (this.ZoomOutList != null && !_SelfUpdating)
                {
                    _SelfUpdating = true;
                    ZoomOutList.SelectedItem = value;
                    if (GroupSelectionMode == ListViewSelectionMode.Multiple || GroupSelectionMode == ListViewSelectionMode.Extended)
                    {
                        if (value != null && !SelectedGroups.Contains(value)) SelectedGroups.Add(value);
                    }
                    _SelfUpdating = false;
                }
            }
        }

        /// <summary>
        /// Used only in Multiple or Extended ItemSelectionMode; in Single mode nothing on the list
        /// side writes to it.
        /// </summary>
        public ObservableCollection<object> SelectedItems { get; private set; }

        /// <summary>
        /// Used only in Multiple or Extended GroupSelectionMode, mirrored into
        /// ZoomOutList.SelectedItems.
        /// </summary>
        public ObservableCollection<object> SelectedGroups { get; private set; }

        /// <summary>
        /// Resolves the two parts and applies the stored delegates and selection to them. The
        /// pushes of stored selection happen before the event handlers are attached.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both lookups use as, so either field stays null if the part is absent or of another
            // type.
            ZoomInList = GetTemplateChild("ZoomInList") as SuperListView;
            ZoomOutList = GetTemplateChild("ZoomOutList") as SuperListView;

            // The whole setup depends on ZoomInList alone, so it requires ZoomOutList to be
            // present whenever ZoomInList is. If neither part exists, the stored selection simply
            // waits in the properties.
            if (ZoomInList != null)
            {
                // Delegates set before the template existed were kept in the backing fields and
                // are applied here.
                ZoomInList.ItemColumnAndRowSpanSelector = _ItemColumnAndRowSpanSelector;
                ZoomOutList.ItemColumnAndRowSpanSelector = _GroupColumnAndRowSpanSelector;
                // Held across the whole setup, including both lists and the event subscriptions.
                _SelfUpdating = true;
                ZoomInList.SelectedItem = SelectedItem;
                // Reconciles the list's selection with the stored state in three steps: add
                // SelectedItem, add every SelectedItems entry the list lacks, then remove list
                // entries found in neither. Example: stored SelectedItem A, SelectedItems {B},
                // list holding {B, C}. A is added, B is kept and C is removed, which leaves {B,
                // A}.
                if (ItemSelectionMode == ListViewSelectionMode.Multiple || ItemSelectionMode == ListViewSelectionMode.Extended)
                {
                    if (SelectedItem != null && !ZoomInList.SelectedItems.Contains(SelectedItem)) ZoomInList.SelectedItems.Add(SelectedItem);
                    foreach (object o in SelectedItems.Where(o => !ZoomInList.SelectedItems.Contains(o)))
                        ZoomInList.SelectedItems.Add(o);
                    // ToList copies the matches first, because removing from the collection while
                    // enumerating it would break the enumeration.
                    foreach (object o in ZoomInList.SelectedItems.Where(o => !SelectedItems.Contains(o) && o != SelectedItem).ToList())
                        ZoomInList.SelectedItems.Remove(o);
                }
                // Item-side events are attached here: selection feeds SelectedItem and
                // SelectedItems, and clicks go to the navigation handlers.
                ZoomInList.SelectionChanged += ZoomInList_SelectionChanged;
                ZoomInList.ItemClick += ZoomInList_ItemClick;
                ZoomInList.GroupHeaderClick += ZoomInList_GroupHeaderClick;
                // Group selection is reconciled against ZoomOutList in the same three steps.
                ZoomOutList.SelectedItem = SelectedGroup;
                if (GroupSelectionMode == ListViewSelectionMode.Multiple || GroupSelectionMode == ListViewSelectionMode.Extended)
                {
                    if (SelectedGroup != null && !ZoomOutList.SelectedItems.Contains(SelectedGroup)) ZoomOutList.SelectedItems.Add(SelectedGroup);
                    foreach (object o in SelectedGroups.Where(o => !ZoomOutList.SelectedItems.Contains(o)))
                        ZoomOutList.SelectedItems.Add(o);
                    foreach (object o in ZoomOutList.SelectedItems.Where(o => !SelectedGroups.Contains(o) && o != SelectedGroup).ToList())
                        ZoomOutList.SelectedItems.Remove(o);
                }
                // Group-side events are attached after the group reconciliation, in the same order
                // as for items.
                ZoomOutList.SelectionChanged += ZoomOutList_SelectionChanged;
                ZoomOutList.ItemClick += ZoomOutList_ItemClick;
                // Cleared only after everything is set, including the handler subscriptions.
                _SelfUpdating = false;
            }
        }

        /// <summary>
        /// Navigates first and then raises GroupHeaderClick. The event fires whether or not
        /// navigation happened or a page was found.
        /// </summary>
        private void ZoomInList_GroupHeaderClick(object sender, SuperItemClickEventArgs e)
        {
            if (PageDestinationTypeOnGroupHeaderClick != null)
            {
                // Navigation needs an enclosing Page from GetParentOf. When that yields null, the
                // click only raises the event. The clicked item becomes the navigation parameter.
                var page = this.GetParentOf<Page>();
                if (page != null) page.Frame.Navigate(PageDestinationTypeOnGroupHeaderClick, e.Item);
            }
            if (GroupHeaderClick != null) GroupHeaderClick(sender, e);
        }

        /// <summary>
        /// Read on each zoomed-out click by ZoomOutList_ItemClick.
        /// </summary>
        public bool ZoomInOnGroupClick
        {
            get { return (bool)GetValue(ZoomInOnGroupClickProperty); }
            set { SetValue(ZoomInOnGroupClickProperty, value); }
        }

        /// <summary>
        /// Read on each zoomed-in item click; null disables navigation for items.
        /// </summary>
        public Type PageDestinationTypeOnItemClick
        {
            get { return (Type)GetValue(PageDestinationTypeOnItemClickProperty); }
            set { SetValue(PageDestinationTypeOnItemClickProperty, value); }
        }

        /// <summary>
        /// Used only when a group click does not zoom in.
        /// </summary>
        public Type PageDestinationTypeOnGroupClick
        {
            get { return (Type)GetValue(PageDestinationTypeOnGroupClickProperty); }
            set { SetValue(PageDestinationTypeOnGroupClickProperty, value); }
        }

        /// <summary>
        /// Used by ZoomInList_GroupHeaderClick.
        /// </summary>
        public Type PageDestinationTypeOnGroupHeaderClick
        {
            get { return (Type)GetValue(PageDestinationTypeOnGroupHeaderClickProperty); }
            set { SetValue(PageDestinationTypeOnGroupHeaderClickProperty, value); }
        }

        /// <summary>
        /// A group click either zooms in or navigates, never both. Zooming wins when
        /// ZoomInOnGroupClick is true and the list has a SemanticZoomOwner.
        /// </summary>
        private void ZoomOutList_ItemClick(object sender, SuperItemClickEventArgs e)
        {
            if (ZoomInOnGroupClick && ZoomOutList.SemanticZoomOwner != null)
            {
                // Switches the owning SemanticZoom to its other view, then asks the zoomed-in view
                // to bring the clicked group into sight by passing the group as the location's
                // Item.
                ZoomOutList.SemanticZoomOwner.ToggleActiveView();
                var currentView = ZoomOutList.SemanticZoomOwner.ZoomedInView;
                var location = new SemanticZoomLocation { Item = e.Item };
                currentView.MakeVisible(location);
            }
            else if (PageDestinationTypeOnGroupClick != null)
            {
                // Same page lookup and navigation as for items, with the clicked group as the
                // parameter.
                var page = this.GetParentOf<Page>();
                if (page != null) page.Frame.Navigate(PageDestinationTypeOnGroupClick, e.Item);
            }
            // Raised on every group click, after any zoom or navigation.
            if (GroupClick != null) GroupClick(sender, e);
        }

        /// <summary>
        /// Items have a single action: navigate if PageDestinationTypeOnItemClick is set and a page
        /// is found, then raise ItemClick in any case.
        /// </summary>
        private void ZoomInList_ItemClick(object sender, SuperItemClickEventArgs e)
        {
            if (PageDestinationTypeOnItemClick != null)
            {
                var page = this.GetParentOf<Page>();
                if (page != null) page.Frame.Navigate(PageDestinationTypeOnItemClick, e.Item);
            }
            if (ItemClick != null) ItemClick(sender, e);
        }

        private void ZoomOutList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change this control pushed into the list itself is already recorded here.
            if (_SelfUpdating) { if (GroupSelectionChanged != null) GroupSelectionChanged(sender, e); return; }
            // Set while this control copies the list's report into its own properties. The
            // SelectedGroup setter then only stores, and the SelectedGroups handler does not push
            // back.
            _SelfUpdating = true;
            // Only the first added group becomes SelectedGroup, and a change that only removes
            // groups sets it to null. Example: added {G1, G2} and removed {G0} gives SelectedGroup
            // G1, and SelectedGroups gains G1 and G2 and loses G0.
            if (e.AddedItems.Count > 0) SelectedGroup = e.AddedItems[0];
            else SelectedGroup = null;
            // In Single or None mode SelectedGroups is not updated from the list.
            if (GroupSelectionMode == ListViewSelectionMode.Multiple || GroupSelectionMode == ListViewSelectionMode.Extended)
            {
                // Adds and removes follow the event's lists in that order, with no Contains check.
                foreach (var o in e.AddedItems) SelectedGroups.Add(o);
                foreach (var o in e.RemovedItems) SelectedGroups.Remove(o);
            }
            _SelfUpdating = false;

            // Raised after state is updated, so subscribers read the new SelectedGroup and
            // SelectedGroups.
            if (GroupSelectionChanged != null) GroupSelectionChanged(sender, e);
        }

        private void ZoomInList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change this control pushed into the list itself is already recorded here.
            if (_SelfUpdating) { if (ItemSelectionChanged != null) ItemSelectionChanged(sender, e); return; }
            // Same guard as on the group side, keeping the SelectedItem setter and the
            // SelectedItems handler from pushing back.
            _SelfUpdating = true;
            // SelectedItem takes AddedItems[0], or null when nothing was added. Example:
            // deselecting one of three selected items in Multiple mode sets SelectedItem to null,
            // while SelectedItems still holds the other two.
            if (e.AddedItems.Count > 0) SelectedItem = e.AddedItems[0];
            else SelectedItem = null;
            // In Single or None mode SelectedItems is not updated from the list.
            if (ItemSelectionMode == ListViewSelectionMode.Multiple || ItemSelectionMode == ListViewSelectionMode.Extended)
            {
                foreach (var o in e.AddedItems) SelectedItems.Add(o);
                foreach (var o in e.RemovedItems) SelectedItems.Remove(o);
            }
            _SelfUpdating = false;

            // Subscribers see the updated SelectedItem and SelectedItems.
            if (ItemSelectionChanged != null) ItemSelectionChanged(sender, e);
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Static callback required by PropertyMetadata; it forwards to the instance overload
        /// below.
        /// </summary>
        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperSemanticZoomListView)d).ItemsSourceChanged(e);
        }

        /// <summary>
        /// Moves the VectorChanged subscription from the old source to the new one and recomputes
        /// GroupSource. ItemsSource already holds e.NewValue at this point.
        /// </summary>
        private void ItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribes only when the old view exposes groups, which matches the condition
            // under which it was subscribed.
            if (e.OldValue is Windows.UI.Xaml.Data.ICollectionView && ((Windows.UI.Xaml.Data.ICollectionView)e.OldValue).CollectionGroups != null)
            {
                var oldSource = (Windows.UI.Xaml.Data.ICollectionView)e.OldValue;
                oldSource.VectorChanged -= ItemsSource_VectorChanged;
            }

            if (ItemsSource is Windows.UI.Xaml.Data.ICollectionView && ((Windows.UI.Xaml.Data.ICollectionView)ItemsSource).CollectionGroups != null)
            {
                // For a grouped view, GroupSource becomes a new list of each group's Group object.
                // Example: a view grouped into two ICollectionViewGroup entries keyed X and Y
                // gives GroupSource [X, Y]. A view whose CollectionGroups is null falls to the
                // else branch.
                GroupSource = ((Windows.UI.Xaml.Data.ICollectionView)ItemsSource).CollectionGroups.Select(g => ((Windows.UI.Xaml.Data.ICollectionViewGroup)g).Group).ToList();

                var newSource = (Windows.UI.Xaml.Data.ICollectionView)ItemsSource;
                // Subscribes so that the key list is rebuilt when the view changes.
                newSource.VectorChanged += ItemsSource_VectorChanged;
            }
            else
            {
                // Any other source, including null or a plain list, is used as it is for the
                // zoomed-out side, with no change tracking.
                GroupSource = ItemsSource;
            }
        }

        /// <summary>
        /// Rebuilds the whole key list on every vector change of the current view, whatever kind of
        /// change it was. The new list instance replaces the old one in GroupSource.
        /// </summary>
        void ItemsSource_VectorChanged(Windows.Foundation.Collections.IObservableVector<object> sender, Windows.Foundation.Collections.IVectorChangedEventArgs @event)
        {
            GroupSource = ((Windows.UI.Xaml.Data.ICollectionView)ItemsSource).CollectionGroups.Select(g => ((Windows.UI.Xaml.Data.ICollectionViewGroup)g).Group).ToList();
        }

        /// <summary>
        /// Styles for the two views with no layout distinction, stored only.
        /// </summary>
        public Style ZoomedOutViewStyle
        {
            get { return (Style)GetValue(ZoomedOutViewStyleProperty); }
            set { SetValue(ZoomedOutViewStyleProperty, value); }
        }

        public Style ZoomedInViewStyle
        {
            get { return (Style)GetValue(ZoomedInViewStyleProperty); }
            set { SetValue(ZoomedInViewStyleProperty, value); }
        }

        /// <summary>
        /// Read on every sync step, so changing it at runtime changes only how later selection
        /// changes are mirrored.
        /// </summary>
        public ListViewSelectionMode ItemSelectionMode
        {
            get { return (ListViewSelectionMode)GetValue(ItemSelectionModeProperty); }
            set { SetValue(ItemSelectionModeProperty, value); }
        }

        public ListViewSelectionMode GroupSelectionMode
        {
            get { return (ListViewSelectionMode)GetValue(GroupSelectionModeProperty); }
            set { SetValue(GroupSelectionModeProperty, value); }
        }

        public DataTemplate SnappedItemTemplate
        {
            get { return (DataTemplate)GetValue(SnappedItemTemplateProperty); }
            set { SetValue(SnappedItemTemplateProperty, value); }
        }

        public DataTemplate FilledItemTemplate
        {
            get { return (DataTemplate)GetValue(FilledItemTemplateProperty); }
            set { SetValue(FilledItemTemplateProperty, value); }
        }

        public DataTemplate FullScreenLandscapeItemTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenLandscapeItemTemplateProperty); }
            set { SetValue(FullScreenLandscapeItemTemplateProperty, value); }
        }

        public DataTemplate FullScreenPortraitItemTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenPortraitItemTemplateProperty); }
            set { SetValue(FullScreenPortraitItemTemplateProperty, value); }
        }

        public DataTemplate SnappedZoomedOutGroupTemplate
        {
            get { return (DataTemplate)GetValue(SnappedZoomedOutGroupTemplateProperty); }
            set { SetValue(SnappedZoomedOutGroupTemplateProperty, value); }
        }

        public DataTemplate FilledZoomedOutGroupTemplate
        {
            get { return (DataTemplate)GetValue(FilledZoomedOutGroupTemplateProperty); }
            set { SetValue(FilledZoomedOutGroupTemplateProperty, value); }
        }

        public DataTemplate FullScreenLandscapeZoomedOutGroupTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenLandscapeZoomedOutGroupTemplateProperty); }
            set { SetValue(FullScreenLandscapeZoomedOutGroupTemplateProperty, value); }
        }

        public DataTemplate FullScreenPortraitZoomedOutGroupTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenPortraitZoomedOutGroupTemplateProperty); }
            set { SetValue(FullScreenPortraitZoomedOutGroupTemplateProperty, value); }
        }

        public Style SnappedViewStyle
        {
            get { return (Style)GetValue(SnappedViewStyleProperty); }
            set { SetValue(SnappedViewStyleProperty, value); }
        }

        public Style FullScreenLandscapeViewStyle
        {
            get { return (Style)GetValue(FullScreenLandscapeViewStyleProperty); }
            set { SetValue(FullScreenLandscapeViewStyleProperty, value); }
        }

        public Style FilledViewStyle
        {
            get { return (Style)GetValue(FilledViewStyleProperty); }
            set { SetValue(FilledViewStyleProperty, value); }
        }

        public Style FullScreenPortraitViewStyle
        {
            get { return (Style)GetValue(FullScreenPortraitViewStyleProperty); }
            set { SetValue(FullScreenPortraitViewStyleProperty, value); }
        }

        public Style SnappedZoomedOutViewStyle
        {
            get { return (Style)GetValue(SnappedZoomedOutViewStyleProperty); }
            set { SetValue(SnappedZoomedOutViewStyleProperty, value); }
        }

        public Style FullScreenLandscapeZoomedOutViewStyle
        {
            get { return (Style)GetValue(FullScreenLandscapeZoomedOutViewStyleProperty); }
            set { SetValue(FullScreenLandscapeZoomedOutViewStyleProperty, value); }
        }

        public Style FilledZoomedOutViewStyle
        {
            get { return (Style)GetValue(FilledZoomedOutViewStyleProperty); }
            set { SetValue(FilledZoomedOutViewStyleProperty, value); }
        }

        public Style FullScreenPortraitZoomedOutViewStyle
        {
            get { return (Style)GetValue(FullScreenPortraitZoomedOutViewStyleProperty); }
            set { SetValue(FullScreenPortraitZoomedOutViewStyleProperty, value); }
        }

        public DataTemplate SnappedGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(SnappedGroupHeaderTemplateProperty); }
            set { SetValue(SnappedGroupHeaderTemplateProperty, value); }
        }

        public DataTemplate FilledGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(FilledGroupHeaderTemplateProperty); }
            set { SetValue(FilledGroupHeaderTemplateProperty, value); }
        }

        public DataTemplate FullScreenLandscapeGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenLandscapeGroupHeaderTemplateProperty); }
            set { SetValue(FullScreenLandscapeGroupHeaderTemplateProperty, value); }
        }

        public DataTemplate FullScreenPortraitGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenPortraitGroupHeaderTemplateProperty); }
            set { SetValue(FullScreenPortraitGroupHeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Starts as the shared "1/8" default, not null. The string getter below relies on that.
        /// </summary>
        public ItemLength FullScreenLandscapeItemWidth
        {
            get { return (ItemLength)GetValue(FullScreenLandscapeItemWidthProperty); }
            set { SetValue(FullScreenLandscapeItemWidthProperty, value); }
        }

        public ItemLength FullScreenLandscapeItemHeight
        {
            get { return (ItemLength)GetValue(FullScreenLandscapeItemHeightProperty); }
            set { SetValue(FullScreenLandscapeItemHeightProperty, value); }
        }

        public string FullScreenLandscapeItemWidthString
        {
            // The getter reads the typed value, not the string property. After
            // FullScreenLandscapeItemWidth is set directly, it reports that value's text while
            // FullScreenLandscapeItemWidthStringProperty still holds the old string. It has no
            // null check, so a null FullScreenLandscapeItemWidth makes it throw.
            get { return FullScreenLandscapeItemWidth.ToString(); }
            // Writes the string property, whose callback then does the parsing.
            set { SetValue(FullScreenLandscapeItemWidthStringProperty, value); }
        }
        /// <summary>
        /// Parses the new string into a fresh ItemLength and assigns it through the typed property.
        /// </summary>
        private static void FullScreenLandscapeItemWidthStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperSemanticZoomListView)d).FullScreenLandscapeItemWidth = new ItemLength((string)e.NewValue);
        }

        public string FullScreenLandscapeItemHeightString
        {
            // Same typed-value read and null rule as the width getter above.
            get { return FullScreenLandscapeItemHeight.ToString(); }
            set { SetValue(FullScreenLandscapeItemHeightStringProperty, value); }
        }
        private static void FullScreenLandscapeItemHeightStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperSemanticZoomListView)d).FullScreenLandscapeItemHeight = new ItemLength((string)e.NewValue);
        }

        public SuperMargin FullScreenLandscapeGroupMargin
        {
            get { return (SuperMargin)GetValue(FullScreenLandscapeGroupMarginProperty); }
            set { SetValue(FullScreenLandscapeGroupMarginProperty, value); }
        }
        /// <summary>
        /// Same margin pattern: a null-safe read and a freshly parsed write.
        /// </summary>
        public string FullScreenLandscapeGroupMarginString
        {
            get { return FullScreenLandscapeGroupMargin?.ToString(); }
            set { SetValue(FullScreenLandscapeGroupMarginProperty, new SuperMargin(value)); }
        }

        public ItemLength FullScreenLandscapeGroupWidth
        {
            get { return (ItemLength)GetValue(FullScreenLandscapeGroupWidthProperty); }
            set { SetValue(FullScreenLandscapeGroupWidthProperty, value); }
        }
        /// <summary>
        /// Group widths and heights parse straight into the typed property in the CLR setter, so
        /// there is no separate string state to drift from the typed value.
        /// </summary>
        public string FullScreenLandscapeGroupWidthString
        {
            get { return FullScreenLandscapeGroupWidth.ToString(); }
            set { SetValue(FullScreenLandscapeGroupWidthProperty, new ItemLength(value)); }
        }


        public ItemLength FullScreenLandscapeGroupHeight
        {
            get { return (ItemLength)GetValue(FullScreenLandscapeGroupHeightProperty); }
            set { SetValue(FullScreenLandscapeGroupHeightProperty, value); }
        }
        public string FullScreenLandscapeGroupHeightString
        {
            get { return FullScreenLandscapeGroupHeight.ToString(); }
            set { SetValue(FullScreenLandscapeGroupHeightProperty, new ItemLength(value)); }
        }

        public ItemLength FilledGroupWidth
        {
            get { return (ItemLength)GetValue(FilledGroupWidthProperty); }
            set { SetValue(FilledGroupWidthProperty, value); }
        }
        public string FilledGroupWidthString
        {
            get { return FilledGroupWidth.ToString(); }
            set { SetValue(FilledGroupWidthProperty, new ItemLength(value)); }
        }

        public ItemLength FilledGroupHeight
        {
            get { return (ItemLength)GetValue(FilledGroupHeightProperty); }
            set { SetValue(FilledGroupHeightProperty, value); }
        }
        public string FilledGroupHeightString
        {
            get { return FilledGroupHeight.ToString(); }
            set { SetValue(FilledGroupHeightProperty, new ItemLength(value)); }
        }

        public ItemLength SnappedGroupWidth
        {
            get { return (ItemLength)GetValue(SnappedGroupWidthProperty); }
            set { SetValue(SnappedGroupWidthProperty, value); }
        }
        public string SnappedGroupWidthString
        {
            get { return SnappedGroupWidth.ToString(); }
            set { SetValue(SnappedGroupWidthProperty, new ItemLength(value)); }
        }

        public ItemLength SnappedGroupHeight
        {
            get { return (ItemLength)GetValue(SnappedGroupHeightProperty); }
            set { SetValue(SnappedGroupHeightProperty, value); }
        }
        public string SnappedGroupHeightString
        {
            get { return SnappedGroupHeight.ToString(); }
            set { SetValue(SnappedGroupHeightProperty, new ItemLength(value)); }
        }

        public ItemLength FullScreenPortraitGroupWidth
        {
            get { return (ItemLength)GetValue(FullScreenPortraitGroupWidthProperty); }
            set { SetValue(FullScreenPortraitGroupWidthProperty, value); }
        }
        public string FullScreenPortraitGroupWidthString
        {
            get { return FullScreenPortraitGroupWidth.ToString(); }
            set { SetValue(FullScreenPortraitGroupWidthProperty, new ItemLength(value)); }
        }

        public ItemLength FullScreenPortraitGroupHeight
        {
            get { return (ItemLength)GetValue(FullScreenPortraitGroupHeightProperty); }
            set { SetValue(FullScreenPortraitGroupHeightProperty, value); }
        }
        public string FullScreenPortraitGroupHeightString
        {
            get { return FullScreenPortraitGroupHeight.ToString(); }
            set { SetValue(FullScreenPortraitGroupHeightProperty, new ItemLength(value)); }
        }


        

        /// <summary>
        /// Snapped item sizes start as null.
        /// </summary>
        public ItemLength SnappedItemWidth
        {
            get { return (ItemLength)GetValue(SnappedItemWidthProperty); }
            set { SetValue(SnappedItemWidthProperty, value); }
        }

        public ItemLength SnappedItemHeight
        {
            get { return (ItemLength)GetValue(SnappedItemHeightProperty); }
            set { SetValue(SnappedItemHeightProperty, value); }
        }
        public string SnappedItemWidthString
        {
            // ?. returns null while SnappedItemWidth is unset.
            get { return SnappedItemWidth?.ToString(); }
            set { SetValue(SnappedItemWidthStringProperty, value); }
        }
        /// <summary>
        /// Parses the new string into a fresh ItemLength and assigns it to SnappedItemWidth.
        /// </summary>
        private static void SnappedItemWidthStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperSemanticZoomListView)d).SnappedItemWidth = new ItemLength((string)e.NewValue);
        }

        public string SnappedItemHeightString
        {
            get { return SnappedItemHeight?.ToString(); }
            set { SetValue(SnappedItemHeightStringProperty, value); }
        }
        private static void SnappedItemHeightStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperSemanticZoomListView)d).SnappedItemHeight = new ItemLength((string)e.NewValue);
        }


        /// <summary>
        /// Snapped group margin, with the same string pattern as the other margins.
        /// </summary>
        public SuperMargin SnappedGroupMargin
        {
            get { return (SuperMargin)GetValue(SnappedGroupMarginProperty); }
            set { SetValue(SnappedGroupMarginProperty, value); }
        }
        public string SnappedGroupMarginString
        {
            get { return SnappedGroupMargin?.ToString(); }
            set { SetValue(SnappedGroupMarginProperty, new SuperMargin(value)); }
        }


        /// <summary>
        /// Portrait and filled item sizes take the direct parse route, like the group sizes.
        /// </summary>
        public ItemLength FullScreenPortraitItemWidth
        {
            get { return (ItemLength)GetValue(FullScreenPortraitItemWidthProperty); }
            set { SetValue(FullScreenPortraitItemWidthProperty, value); }
        }
        public string FullScreenPortraitItemWidthString
        {
            get { return FullScreenPortraitItemWidth?.ToString(); }
            set { SetValue(FullScreenPortraitItemWidthProperty, new ItemLength(value)); }
        }

        public ItemLength FullScreenPortraitItemHeight
        {
            get { return (ItemLength)GetValue(FullScreenPortraitItemHeightProperty); }
            set { SetValue(FullScreenPortraitItemHeightProperty, value); }
        }
        public string FullScreenPortraitItemHeightString
        {
            get { return FullScreenPortraitItemHeight?.ToString(); }
            set { SetValue(FullScreenPortraitItemHeightProperty, new ItemLength(value)); }
        }

        public SuperMargin FullScreenPortraitGroupMargin
        {
            get { return (SuperMargin)GetValue(FullScreenPortraitGroupMarginProperty); }
            set { SetValue(FullScreenPortraitGroupMarginProperty, value); }
        }
        public string FullScreenPortraitGroupMarginString
        {
            get { return FullScreenPortraitGroupMargin?.ToString(); }
            set { SetValue(FullScreenPortraitGroupMarginProperty, new SuperMargin(value)); }
        }


        /// <summary>
        /// Filled item sizes start as null and parse directly in their string setters.
        /// </summary>
        public ItemLength FilledItemWidth
        {
            get { return (ItemLength)GetValue(FilledItemWidthProperty); }
            set { SetValue(FilledItemWidthProperty, value); }
        }
        public string FilledItemWidthString
        {
            get { return FilledItemWidth?.ToString(); }
            set { SetValue(FilledItemWidthProperty, new ItemLength(value)); }
        }


        public ItemLength FilledItemHeight
        {
            get { return (ItemLength)GetValue(FilledItemHeightProperty); }
            set { SetValue(FilledItemHeightProperty, value); }
        }
        public string FilledItemHeightString
        {
            get { return FilledItemHeight?.ToString(); }
            set { SetValue(FilledItemHeightProperty, new ItemLength(value)); }
        }

        public SuperMargin FilledGroupMargin
        {
            get { return (SuperMargin)GetValue(FilledGroupMarginProperty); }
            set { SetValue(FilledGroupMarginProperty, value); }
        }
        public string FilledGroupMarginString
        {
            get { return FilledGroupMargin?.ToString(); }
            set { SetValue(FilledGroupMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// Public to read. Only ItemsSourceChanged and ItemsSource_VectorChanged write it through
        /// the private setter.
        /// </summary>
        public object GroupSource
        {
            get { return GetValue(GroupSourceProperty); }
            private set { SetValue(GroupSourceProperty, value); }
        }

        /// <summary>
        /// Span selector for zoomed-in items. The setter always updates the backing field, and also
        /// the list when the part exists. Once the list exists the getter reads from it, so a value
        /// assigned directly on ZoomInList is what this returns.
        /// </summary>
        public Func<object, Tuple<int, int>, Tuple<int, int>> ItemColumnAndRowSpanSelector
        {
            get
            {
                if (ZoomInList != null) return ZoomInList.ItemColumnAndRowSpanSelector;
                else return _ItemColumnAndRowSpanSelector;
            }
            set
            {
                _ItemColumnAndRowSpanSelector = value;
                if (ZoomInList != null) ZoomInList.ItemColumnAndRowSpanSelector = value;
            }
        }

        /// <summary>
        /// Group counterpart that targets ZoomOutList's ItemColumnAndRowSpanSelector, with the same
        /// store-then-forward rule.
        /// </summary>
        public Func<object, Tuple<int, int>, Tuple<int, int>> GroupColumnAndRowSpanSelector
        {
            get
            {
                if (ZoomOutList != null) return ZoomOutList.ItemColumnAndRowSpanSelector;
                else return _GroupColumnAndRowSpanSelector;
            }
            set
            {
                _GroupColumnAndRowSpanSelector = value;
                if (ZoomOutList != null) ZoomOutList.ItemColumnAndRowSpanSelector = value;
            }
        }

        /// <summary>
        /// Hold delegates set before OnApplyTemplate; null unless set.
        /// </summary>
        private Func<object, Tuple<int, int>, Tuple<int, int>> _ItemColumnAndRowSpanSelector;
        private Func<object, Tuple<int, int>, Tuple<int, int>> _GroupColumnAndRowSpanSelector;

        /// <summary>
        /// Container styles are stored only; this class never applies them.
        /// </summary>
        public Style FullScreenLandscapeItemContainerStyle
        {
            get { return (Style)GetValue(FullScreenLandscapeItemContainerStyleProperty); }
            set { SetValue(FullScreenLandscapeItemContainerStyleProperty, value); }
        }

        public Style FilledItemContainerStyle
        {
            get { return (Style)GetValue(FilledItemContainerStyleProperty); }
            set { SetValue(FilledItemContainerStyleProperty, value); }
        }


        /// <summary>
        /// Reads and writes through FullScreenPortraitPropertyItemContainerStyle, whose field name
        /// does not end in Property.
        /// </summary>
        public Style FullScreenPortraitItemContainerStyle
        {
            get { return (Style)GetValue(FullScreenPortraitPropertyItemContainerStyle); }
            set { SetValue(FullScreenPortraitPropertyItemContainerStyle, value); }
        }

        public Style SnappedItemContainerStyle
        {
            get { return (Style)GetValue(SnappedItemContainerStyleProperty); }
            set { SetValue(SnappedItemContainerStyleProperty, value); }
        }

        public Style FullScreenLandscapeZoomOutItemContainerStyle
        {
            get { return (Style)GetValue(FullScreenLandscapeZoomOutItemContainerStyleProperty); }
            set { SetValue(FullScreenLandscapeZoomOutItemContainerStyleProperty, value); }
        }

        public Style FilledZoomOutItemContainerStyle
        {
            get { return (Style)GetValue(FilledZoomOutItemContainerStyleProperty); }
            set { SetValue(FilledZoomOutItemContainerStyleProperty, value); }
        }


        /// <summary>
        /// Reads and writes through FullScreenPortraitPropertyZoomOutItemContainerStyle, named like
        /// its zoomed-in counterpart.
        /// </summary>
        public Style FullScreenPortraitZoomOutItemContainerStyle
        {
            get { return (Style)GetValue(FullScreenPortraitPropertyZoomOutItemContainerStyle); }
            set { SetValue(FullScreenPortraitPropertyZoomOutItemContainerStyle, value); }
        }

        /// <summary>
        /// Snapped container style for the zoomed-out list, stored only.
        /// </summary>
        public Style SnappedZoomOutItemContainerStyle
        {
            get { return (Style)GetValue(SnappedZoomOutItemContainerStyleProperty); }
            set { SetValue(SnappedZoomOutItemContainerStyleProperty, value); }
        }
    }
}
