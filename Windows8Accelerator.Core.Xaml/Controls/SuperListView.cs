/*
 * Builds a list control whose look and item sizes follow the current application view state:
 * Snapped, Filled, FullScreenLandscape or FullScreenPortrait. Each state can have its own styles,
 * templates, panel templates, item lengths and margins. UpdateViewState runs from OnApplyTemplate
 * and whenever a window resize changes the view state; it calls UpdateViewStyle and then
 * UpdateItemSize. Those two methods write their results into the Dynamic* and Actual* dependency
 * properties. Control resizes and the typed item-size and group-margin setters call UpdateItemSize
 * on its own. Selection is mirrored both ways between SelectedItem/SelectedItems and the
 * ListViewBaseContentControl template part, and the shared _SelfUpdating flag stops each side from
 * echoing the other. Item and group-header clicks can navigate the enclosing page's Frame and then
 * raise events, and the ISemanticZoomInformation members let the control serve as one view of a
 * SemanticZoom.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows8Accelerator.Core.Xaml.Helpers;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// The template is expected to contain a ListViewBaseContentControl with this name.
    /// OnApplyTemplate looks it up with GetTemplateChild. If it is absent, no selection syncing,
    /// click handling or scrolling is wired up, but view-state updates still run.
    /// </summary>
    [TemplatePart(Name = "ListViewBaseContentControl", Type = typeof(ListViewBaseContentControl))]
    public sealed class SuperListView : Control, ISemanticZoomInformation, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the view state applied by the last UpdateViewState call. It is null until the
        /// first call, so WindowSizeChanged treats any state as new until OnApplyTemplate or a
        /// caller has run UpdateViewState once.
        /// </summary>
        ApplicationViewState? PreviousApplicationViewState;

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// The default is null. Unlike the item templates, this selector has no per-view-state
        /// variants and UpdateViewStyle never touches it.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(SuperListView), new PropertyMetadata(null));

        public SuperListView()
        {
            // Setting DefaultStyleKey to this type makes the XAML framework apply the default
            // style registered for SuperListView, which is where the template holding the named
            // part comes from.
            this.DefaultStyleKey = typeof(SuperListView);

            // Created here, before any template or selection change, as the sync code needs it.
            SelectedItems = new ObservableCollection<object>();
            // This subscription lets changes made to SelectedItems from outside flow into the
            // inner control's selection in Multiple and Extended modes.
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;

            // A change in the control's own size only recomputes item sizes and margins. A change
            // in view state is handled separately through the window's SizeChanged event, so
            // styles and templates are reselected only when the state actually changes.
            SizeChanged += SuperListView_SizeChanged;
            // Window.Current.SizeChanged is subscribed in Loaded and dropped in Unloaded, so the
            // window only holds a reference to this control while it is in the visual tree.
            Loaded += SuperListView_Loaded;
            Unloaded += SuperListView_Unloaded;

            // The command is exposed as a read-only dependency property so that group header
            // content can bind to it. Its parameter ends up as the navigation parameter and as the
            // Item of the GroupHeaderClick event.
            GroupHeaderCommand = new DelegateCommand(OnGroupHeaderCommand);
        }


        private void SuperListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only item sizes and margins depend on the control's dimensions, so only
            // UpdateItemSize is needed here.
            UpdateItemSize();
        }

        /// <summary>
        /// Determina el tamaño de lista/panel de la grilla
        /// </summary>
        void UpdateItemSize()
        {
            // These fallbacks survive only when ApplicationView.Value matches none of the four
            // cases below. Every listed case overwrites them with a per-state value or the
            // landscape value.
            var itemWidth = new ItemLength("1/8");
            var itemHeight = new ItemLength("1/8");

            // SuperMargin.Zero is the last fallback when neither the state-specific margin nor the
            // landscape margin is set, since both margin kinds default to null.
            SuperMargin groupMargin = SuperMargin.Zero;
            SuperMargin panelMargin = SuperMargin.Zero;

            // In each non-landscape state, a null state-specific value falls back to the
            // FullScreenLandscape value. The Snapped item lengths have non-null defaults, so for
            // them the fallback only applies when they are explicitly set to null. The Filled and
            // FullScreenPortrait item lengths default to null and normally fall back.
            switch (ApplicationView.Value)
            {
                case ApplicationViewState.Filled:
                    itemWidth = FilledItemWidth ?? FullScreenLandscapeItemWidth;
                    itemHeight = FilledItemHeight ?? FullScreenLandscapeItemHeight;
                    groupMargin = (FilledGroupMargin ?? FullScreenLandscapeGroupMargin) ?? groupMargin;
                    panelMargin =(FilledPanelMargin ?? FullScreenLandscapePanelMargin)??panelMargin;
                    break;
                case ApplicationViewState.FullScreenLandscape:
                    itemWidth = FullScreenLandscapeItemWidth;
                    itemHeight = FullScreenLandscapeItemHeight;
                    groupMargin = FullScreenLandscapeGroupMargin ?? groupMargin;
                    panelMargin =FullScreenLandscapePanelMargin??panelMargin;
                    break;
                case ApplicationViewState.FullScreenPortrait:
                    itemWidth = FullScreenPortraitItemWidth ?? FullScreenLandscapeItemWidth;
                    itemHeight = FullScreenPortraitItemHeight ?? FullScreenLandscapeItemHeight;
                    groupMargin = (FullScreenPortraitGroupMargin ?? FullScreenLandscapeGroupMargin) ?? groupMargin;
                    panelMargin = FullScreenPortraitPanelMargin ?? FullScreenLandscapePanelMargin ?? panelMargin;
                    break;
                case ApplicationViewState.Snapped:
                    itemWidth = SnappedItemWidth ?? FullScreenLandscapeItemWidth;
                    itemHeight = SnappedItemHeight ?? FullScreenLandscapeItemHeight;
                    groupMargin = SnappedGroupMargin ?? FullScreenLandscapeGroupMargin ?? groupMargin;
                    panelMargin = SnappedPanelMargin ?? FullScreenLandscapePanelMargin ?? panelMargin;
                    break;
                default:
                    break;
            }

            // SuperMargin values are turned into concrete Thickness values against the control's
            // current ActualWidth and ActualHeight. The same SuperMargin can therefore yield
            // different pixel margins after a resize.
            var actualGroupMargin = groupMargin.ToThickness(ActualWidth,ActualHeight);
            Thickness actualPanelMargin = panelMargin.ToThickness(ActualWidth,ActualHeight);

            // The space left for items is the control size minus the panel margin on each axis.
            // For example, ActualWidth 1366 with a resolved left margin of 120 and right margin of
            // 0 gives totalWidth 1246. Nothing clamps these values, so margins larger than the
            // control give a negative total.
            var totalHeight = ActualHeight-actualPanelMargin.Bottom-actualPanelMargin.Top;
            var totalWidth= ActualWidth -actualPanelMargin.Left-actualPanelMargin.Right;

            double actualItemWidth =0;
            double actualItemHeight = 0;
            // The order of evaluation depends on the width's unit type. With FitItems, the height
            // is resolved first, with a width argument of 0, and the width is then resolved from
            // that height. Otherwise the width is resolved first, with a height argument of 0, and
            // the height uses it. Whichever dimension is computed second sees the real value of
            // the first.
            if (itemWidth.UnitType == ItemLengthUnitTypes.FitItems)
            {
                actualItemHeight = itemHeight.ToDouble(totalHeight, actualItemWidth);
                actualItemWidth = itemWidth.ToDouble(totalWidth, actualItemHeight);
            }
            else
            {
                actualItemWidth = itemWidth.ToDouble(totalWidth, actualItemHeight);
                actualItemHeight = itemHeight.ToDouble(totalHeight, actualItemWidth);
            }

            // Without a grouped ICollectionView there are no group containers, so the group margin
            // is replaced by the panel margin. Both Actual margins then hold the same Thickness.
            if (!(ItemsSource is ICollectionView) || ((ICollectionView)ItemsSource).CollectionGroups == null)
            {
                actualGroupMargin = actualPanelMargin;
            }

            // Each output is written only when the newly computed value differs from the current
            // one. A resize that produces the same numbers therefore leaves these properties
            // untouched.
            if (ActualPanelMargin != actualPanelMargin)
                ActualPanelMargin = actualPanelMargin;

            if (ActualItemWidth != actualItemWidth)
                ActualItemWidth = actualItemWidth;

            if (ActualItemHeight != actualItemHeight)
                ActualItemHeight = actualItemHeight;

            if (ActualGroupMargin != actualGroupMargin)
                ActualGroupMargin = actualGroupMargin;
        }

        /// <summary>
        /// Obtiene o establece el padding del panel en el estado pantalla completa en orientación horizontal
        /// </summary>
        public SuperMargin FullScreenLandscapePanelMargin
        {
            get { return (SuperMargin)GetValue(FullScreenLandscapePanelMarginProperty); }
            set { SetValue(FullScreenLandscapePanelMarginProperty, value); }
        }

        /// <summary>
        /// The default is null, so in FullScreenLandscape an unset panel margin resolves to
        /// SuperMargin.Zero in UpdateItemSize. Other states fall back to this value first. This
        /// setter does not call UpdateItemSize, so a new value takes effect on the next resize or
        /// view-state update.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapePanelMarginProperty =
            DependencyProperty.Register("FullScreenLandscapePanelMargin", typeof (SuperMargin), typeof (SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// This is a string bridge for XAML. The getter returns null when no margin is set. The
        /// setter parses the text with the SuperMargin constructor and writes the typed dependency
        /// property directly.
        /// </summary>
        public string FullScreenLandscapePanelMarginString
        {
            get { return FullScreenLandscapePanelMargin?.ToString(); }
            set { SetValue(FullScreenLandscapePanelMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// Obtiene o establece el padding del panel en el estado pantalla completa en orientación vertical
        /// </summary>
        public SuperMargin FullScreenPortraitPanelMargin
        {
            get { return (SuperMargin)GetValue(FullScreenPortraitPanelMarginProperty); }
            set { SetValue(FullScreenPortraitPanelMarginProperty, value); }
        }

        /// <summary>
        /// Defaults to null, in which case FullScreenPortrait falls back to the landscape panel
        /// margin and then to zero.
        /// </summary>
        public static readonly DependencyProperty FullScreenPortraitPanelMarginProperty =
            DependencyProperty.Register("FullScreenPortraitPanelMargin", typeof(SuperMargin), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// The setter writes the parsed SuperMargin straight into the dependency property, which
        /// triggers no size recalculation by itself.
        /// </summary>
        public string FullScreenPortraitPanelMarginString
        {
            get { return FullScreenPortraitPanelMargin?.ToString(); }
            set { SetValue(FullScreenPortraitPanelMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// Obtiene o establece el padding del panel en el estado vista de aplicación
        /// </summary>
        public SuperMargin SnappedPanelMargin
        {
            get { return (SuperMargin)GetValue(SnappedPanelMarginProperty); }
            set { SetValue(SnappedPanelMarginProperty, value); }
        }

        /// <summary>
        /// Defaults to null, in which case Snapped falls back to the landscape panel margin and
        /// then to zero.
        /// </summary>
        public static readonly DependencyProperty SnappedPanelMarginProperty =
            DependencyProperty.Register("SnappedPanelMargin", typeof(SuperMargin), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// The setter works like the other margin string bridges: the text goes through the
        /// SuperMargin constructor into the typed property.
        /// </summary>
        public string SnappedPanelMarginString
        {
            get { return SnappedPanelMargin?.ToString(); }
            set { SetValue(SnappedPanelMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// Obtiene o establece el padding del panel en el estado rellenado
        /// </summary>
        public SuperMargin FilledPanelMargin
        {
            get { return (SuperMargin)GetValue(FilledPanelMarginProperty); }
            set { SetValue(FilledPanelMarginProperty, value); }
        }

        /// <summary>
        /// Defaults to null, in which case Filled falls back to the landscape panel margin and then
        /// to zero.
        /// </summary>
        public static readonly DependencyProperty FilledPanelMarginProperty =
            DependencyProperty.Register("FilledPanelMargin", typeof(SuperMargin), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// The setter parses the text into a SuperMargin and stores it without running
        /// UpdateItemSize.
        /// </summary>
        public string FilledPanelMarginString
        {
            get { return FilledPanelMargin?.ToString(); }
            set { SetValue(FilledPanelMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// Margen actual del panel
        /// </summary>
        public Thickness ActualPanelMargin
        {
            get { return (Thickness)GetValue(ActualPanelMarginProperty); }
            set { SetValue(ActualPanelMarginProperty, value); }
        }

        /// <summary>
        /// This holds the resolved panel margin in pixels, written only by UpdateItemSize. It
        /// starts at zero until the first size update.
        /// </summary>
        public static readonly DependencyProperty ActualPanelMarginProperty =
            DependencyProperty.Register("ActualPanelMargin", typeof(Thickness), typeof(SuperListView),
                new PropertyMetadata(new Thickness(0)));


        /// <summary>
        /// Obtiene o establece el modo de selección de elementos
        /// </summary>
        public ListViewSelectionMode SelectionMode
        {
            get { return (ListViewSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// The mode controls whether the SelectedItems collection is kept in sync at all. Every
        /// syncing path acts on SelectedItems only in Multiple or Extended mode. In Single or None
        /// mode, only SelectedItem is mirrored.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(ListViewSelectionMode), typeof(SuperListView),
                new PropertyMetadata(ListViewSelectionMode.Single)); // default single

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Nothing is pushed before the template part exists, because OnApplyTemplate
            // reconciles the whole collection once the part is found. The _SelfUpdating check
            // skips changes that this class made itself while syncing from the inner control,
            // which stops them from echoing back.
            if (_ListViewBaseContentControl != null && !_SelfUpdating)
            {
                _SelfUpdating = true;

                if (SelectionMode == ListViewSelectionMode.Multiple || SelectionMode == ListViewSelectionMode.Extended)
                {
                    // Adds and removals are applied item by item to the inner control's
                    // SelectedItems. A Replace event carries both NewItems and OldItems, so it
                    // becomes an add followed by a remove.
                    if (e.NewItems != null)
                        foreach (var item in e.NewItems)
                            _ListViewBaseContentControl.SelectedItems.Add(item);

                    if (e.OldItems != null)
                        foreach (var item in e.OldItems)
                            _ListViewBaseContentControl.SelectedItems.Remove(item);

                    // A Reset carries no item lists, so the inner selection is rebuilt from
                    // scratch: it is cleared and then refilled with every item currently in
                    // SelectedItems. An empty SelectedItems after Clear() therefore leaves the
                    // inner control with no selection.
                    if (e.Action == NotifyCollectionChangedAction.Reset)
                    {
                        _ListViewBaseContentControl.SelectedItems.Clear();

                        foreach (var item in SelectedItems)
                            _ListViewBaseContentControl.SelectedItems.Add(item);
                    }
                }

                _SelfUpdating = false;
            }
        }
        /// <summary>
        /// A reentrancy flag shared by the SelectedItems handler, the SelectedItem setter,
        /// OnApplyTemplate and the inner SelectionChanged handler. While it is set, each of these
        /// skips its sync step, so a change pushed one way is not pushed back the other way.
        /// </summary>
        private bool _SelfUpdating = false;

        /// <summary>
        /// Obtiene o establece el elemento seleccionado
        /// </summary>
        public object SelectedItem
        {
            // The getter returns the stored dependency property value, which may differ from the
            // inner control's selection while the template is not yet applied.
            get { return GetValue(SelectedItemProperty); }
            set
            {
                // The value is stored first so the getter is current before syncing. Only
                // assignments through this CLR setter push to the inner control; a binding or
                // SetValue that writes SelectedItemProperty directly stores the value without
                // running the code below.
                SetValue(SelectedItemProperty, value);

                if (_ListViewBaseContentControl != null && !_SelfUpdating)
                {
                    _SelfUpdating = true;
                    // Pushing the item into the inner control may make that control raise
                    // SelectionChanged. With _SelfUpdating set, the handler then skips its sync
                    // step but still forwards the event.
                    _ListViewBaseContentControl.SelectedItem = value;

                    if (SelectionMode == ListViewSelectionMode.Multiple ||
                        SelectionMode == ListViewSelectionMode.Extended)
                    {
                        // In the multi-select modes, a non-null single selection is also added to
                        // SelectedItems, at most once. The CollectionChanged handler does not
                        // forward that addition, because _SelfUpdating is still true and the inner
                        // control already received the item through SelectedItem.
                        if (value != null && !SelectedItems.Contains(value))
                            SelectedItems.Add(value);
                    }
                    _SelfUpdating = false;
                }
            }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SuperListView), new PropertyMetadata(null));

        /// <summary>
        /// Collección de elementos seleccionados
        /// </summary>
        private ObservableCollection<object> _selectedItems;
        /// <summary>
        /// The private setter is used only by the constructor. Callers change the selection by
        /// mutating this collection, not by replacing it, which keeps the CollectionChanged
        /// subscription valid.
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
            private set { _selectedItems = value; }
        }

        /// <summary>
        /// ColumnSpan y RowSpan correspondiente a este elemento
        /// </summary>
        private Func<object, Tuple<int, int>, Tuple<int, int>> _itemColumnAndRowSpanSelector;
        /// <summary>
        /// This is a plain CLR property, not a dependency property, so it cannot be set by binding.
        /// The function receives the item and the default span tuple and returns the span to use.
        /// </summary>
        public Func<object, Tuple<int, int>, Tuple<int, int>> ItemColumnAndRowSpanSelector
        {
            get { return _itemColumnAndRowSpanSelector; }
            set { _itemColumnAndRowSpanSelector = value;}
        }
        /// <summary>
        /// Returns a new (1, 1) tuple when no selector is set. Otherwise it returns whatever the
        /// selector returns for the item, including null if the selector returns null.
        /// </summary>
        public Tuple<int,int> GetItemColumnAndRowSpanSelector(object item)
        {
            var defaultValue = new Tuple<int, int>(1, 1);
            if (ItemColumnAndRowSpanSelector != null)
                return ItemColumnAndRowSpanSelector(item, defaultValue);
            else
                return defaultValue;
        }

        /// <summary>
        /// Define el tipo de página de destino al hacer clic en un elemento
        /// </summary>
        public Type PageDestinationTypeOnItemClick
        {
            get { return (Type)GetValue(PageDestinationTypeOnItemClickProperty); }
            set { SetValue(PageDestinationTypeOnItemClickProperty, value); }
        }

        /// <summary>
        /// When set, an item click navigates the enclosing Page's Frame to this type, passing the
        /// clicked item as the navigation parameter.
        /// </summary>
        public static readonly DependencyProperty PageDestinationTypeOnItemClickProperty =
            DependencyProperty.Register("PageDestinationTypeOnItemClick", typeof(Type), typeof(SuperListView), new PropertyMetadata(null));

        /// <summary>
        /// Define el tipo de página de destino al hacer clic en el encabezado de un grupo
        /// </summary>
        public Type PageDestinationTypeOnGroupHeaderClick
        {
            get { return (Type)GetValue(PageDestinationTypeOnGroupHeaderClickProperty); }
            set { SetValue(PageDestinationTypeOnGroupHeaderClickProperty, value); }
        }

        /// <summary>
        /// When set, invoking GroupHeaderCommand navigates the enclosing Page's Frame to this type,
        /// passing the command parameter along.
        /// </summary>
        public static readonly DependencyProperty PageDestinationTypeOnGroupHeaderClickProperty =
            DependencyProperty.Register("PageDestinationTypeOnGroupHeaderClick", typeof(Type), typeof(SuperListView), new PropertyMetadata(null));


        /// <summary>
        /// Llamado cuando el elemento se carga
        /// Escuchamos el evento cambio de tamaño de la ventana de la apliación en este momento
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SuperListView_Loaded(object sender, RoutedEventArgs e)
        {
            // The window-level event is what reveals view-state changes, since the control's own
            // SizeChanged event does not say whether the application view state switched.
            Window.Current.SizeChanged += WindowSizeChanged;
        }

        private void SuperListView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler pairs with the subscription in Loaded, so a control that is
            // loaded repeatedly keeps a single subscription.
            Window.Current.SizeChanged -= WindowSizeChanged;
        }

        /// <summary>
        /// Llamado cuando la ventana de la aplicación cambia de tamaño.
        /// provocar la redimencion del item y recalculcar la margen global
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowSizeChanged(object sender, WindowSizeChangedEventArgs e)
        {
            // Window resizes within one view state are ignored here, since
            // SuperListView_SizeChanged already recomputes sizes for those. Only a change in
            // ApplicationView.Value triggers a full style-and-size update.
            var currentViewState = ApplicationView.Value;
            if (PreviousApplicationViewState != currentViewState)
            {
                UpdateViewState();
            }
        }

        /// <summary>
        /// Método llamado para actualizar el estado de la lista
        /// </summary>
        public void UpdateViewState()
        {
            // The state is recorded before the work is done, so WindowSizeChanged compares later
            // resizes against the state that was just applied. Styles are chosen before sizes;
            // UpdateItemSize does not read anything UpdateViewStyle writes, so the order only
            // affects which properties notify first.
            PreviousApplicationViewState = ApplicationView.Value;
            UpdateViewStyle();
            UpdateItemSize();
        }

        /// <summary>
        /// This resolves each visual setting for the current view state and writes it into the
        /// matching Dynamic* property. It reads ItemsSource to decide how to arrange the two panel
        /// templates, so it should run again when the source switches between grouped and flat
        /// data.
        /// </summary>
        private void UpdateViewStyle()
        {
            Style viewStyle = null;
            Style itemStyle = null;
            DataTemplate itemTemplate = null;
            DataTemplate groupHeaderTemplate = null;
            ItemsPanelTemplate itemsPanelTemplate = null;
            ItemsPanelTemplate groupedItemsPanelTemplate = null;

            switch (ApplicationView.Value)
            {
                // Filled has no panel-template properties of its own and always uses the landscape
                // panels. Its view style, item container style, item template and group header
                // template fall back to the landscape ones when null.
                case ApplicationViewState.Filled:
                    viewStyle = FilledViewStyle ?? FullScreenLandscapeViewStyle;
                    itemStyle = FilledItemContainerStyle ?? FullScreenLandscapeItemContainerStyle;
                    itemTemplate = FilledItemTemplate ?? FullScreenLandscapeItemTemplate;
                    groupHeaderTemplate = FilledGroupHeaderTemplate ?? FullScreenLandscapeGroupHeaderTemplate;
                    itemsPanelTemplate = FullScreenLandscapeItemsPanelTemplate;
                    groupedItemsPanelTemplate = FullScreenLandscapeGroupedItemsPanelTemplate;
                    break;
                case ApplicationViewState.FullScreenLandscape:
                    itemStyle = FullScreenLandscapeItemContainerStyle;
                    viewStyle = FullScreenLandscapeViewStyle;
                    itemTemplate = FullScreenLandscapeItemTemplate;
                    groupHeaderTemplate = FullScreenLandscapeGroupHeaderTemplate;
                    itemsPanelTemplate = FullScreenLandscapeItemsPanelTemplate;
                    groupedItemsPanelTemplate = FullScreenLandscapeGroupedItemsPanelTemplate;
                    break;
                // FullScreenPortrait also always uses the landscape panels. Its other four
                // settings fall back to landscape when their portrait values are null.
                case ApplicationViewState.FullScreenPortrait:
                    viewStyle = FullScreenPortraitViewStyle ?? FullScreenLandscapeViewStyle;
                    itemStyle = FullScreenPortraitItemContainerStyle ?? FullScreenLandscapeItemContainerStyle;
                    itemTemplate = FullScreenPortraitItemTemplate ?? FullScreenLandscapeItemTemplate;
                    groupHeaderTemplate = FullScreenPortraitGroupHeaderTemplate ?? FullScreenLandscapeGroupHeaderTemplate;
                    itemsPanelTemplate = FullScreenLandscapeItemsPanelTemplate;
                    groupedItemsPanelTemplate = FullScreenLandscapeGroupedItemsPanelTemplate;
                    break;
                // Snapped is the only non-landscape state with its own panel templates, and each
                // of them falls back to the matching landscape template when null.
                case ApplicationViewState.Snapped:
                    viewStyle = SnappedViewStyle ?? FullScreenLandscapeViewStyle;
                    itemStyle = SnappedItemContainerStyle ?? FullScreenLandscapeItemContainerStyle;
                    itemTemplate = SnappedItemTemplate ?? FullScreenLandscapeItemTemplate;
                    groupHeaderTemplate = SnappedGroupHeaderTemplate ?? FullScreenLandscapeGroupHeaderTemplate;
                    itemsPanelTemplate = SnappedItemsPanelTemplate ?? FullScreenLandscapeItemsPanelTemplate;
                    groupedItemsPanelTemplate = SnappedGroupedItemsPanelTemplate ?? FullScreenLandscapeGroupedItemsPanelTemplate;
                    break;
                default:
                    break;
            }

            // For a grouped ICollectionView the two panel templates trade places. The template
            // chosen as the grouped-items panel is written to DynamicItemsPanelTemplate, and the
            // items panel is written to DynamicGroupedItemsPanelTemplate. With flat data they keep
            // the positions chosen above.
            if (ItemsSource is ICollectionView && ((ICollectionView)ItemsSource).CollectionGroups != null)
            {
                var tempPanelTemplate = itemsPanelTemplate;
                itemsPanelTemplate = groupedItemsPanelTemplate;
                groupedItemsPanelTemplate = tempPanelTemplate;
            }

            // Each Dynamic* property is written only when the newly chosen value differs,
            // comparing by reference. Reapplying the same state therefore leaves the current
            // templates in place.
            if (DynamicViewStyle != viewStyle)
                DynamicViewStyle = viewStyle;

            if (DynamicItemContainerStyle != itemStyle)
                DynamicItemContainerStyle = itemStyle;

            if (DynamicItemTemplate != itemTemplate)
                DynamicItemTemplate = itemTemplate;

            if (DynamicGroupHeaderTemplate != groupHeaderTemplate)
                DynamicGroupHeaderTemplate = groupHeaderTemplate;

            if (DynamicItemsPanelTemplate != itemsPanelTemplate)
                DynamicItemsPanelTemplate = itemsPanelTemplate;

            if (DynamicGroupedItemsPanelTemplate != groupedItemsPanelTemplate)
                DynamicGroupedItemsPanelTemplate = groupedItemsPanelTemplate;
        }

        /// <summary>
        /// Fuente de datos con la que se renderiza la lista
        /// </summary>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The type is object, so any source can be assigned. UpdateItemSize and UpdateViewStyle
        /// only treat it specially when it is an ICollectionView with non-null CollectionGroups.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(SuperListView), new PropertyMetadata(null));

        /// <summary>
        /// Estilo cuando está en estado vista de aplicación
        /// </summary>
        public Style SnappedViewStyle
        {
            get { return (Style)GetValue(SnappedViewStyleProperty); }
            set { SetValue(SnappedViewStyleProperty, value); }
        }

        public static readonly DependencyProperty SnappedViewStyleProperty =
            DependencyProperty.Register("SnappedViewStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo cuando está en estado pantalla completa en orientación horizontal
        /// </summary>
        public Style FullScreenLandscapeViewStyle
        {
            get { return (Style)GetValue(FullScreenLandscapeViewStyleProperty); }
            set { SetValue(FullScreenLandscapeViewStyleProperty, value); }
        }

        public static readonly DependencyProperty FullScreenLandscapeViewStyleProperty =
            DependencyProperty.Register("FullScreenLandscapeViewStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo cuando está en estado rellenado
        /// </summary>
        public Style FilledViewStyle
        {
            get { return (Style)GetValue(FilledViewStyleProperty); }
            set { SetValue(FilledViewStyleProperty, value); }
        }

        public static readonly DependencyProperty FilledViewStyleProperty =
            DependencyProperty.Register("FilledViewStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo cuando está en estado pantalla completa en orientación vertical
        /// </summary>
        public Style FullScreenPortraitViewStyle
        {
            get { return (Style)GetValue(FullScreenPortraitViewStyleProperty); }
            set { SetValue(FullScreenPortraitViewStyleProperty, value); }
        }

        public static readonly DependencyProperty FullScreenPortraitViewStyleProperty =
            DependencyProperty.Register("FullScreenPortraitViewStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo actual
        /// </summary>
        public Style DynamicViewStyle
        {
            get { return (Style)GetValue(DynamicViewStyleProperty); }
            private set { SetValue(DynamicViewStyleProperty, value); }
        }

        /// <summary>
        /// This is the view style resolved for the current state. It is private to set and written
        /// only by UpdateViewStyle.
        /// </summary>
        public static readonly DependencyProperty DynamicViewStyleProperty =
            DependencyProperty.Register("DynamicViewStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de item cuando está en vista de aplicación
        /// </summary>
        public DataTemplate SnappedItemTemplate
        {
            get { return (DataTemplate)GetValue(SnappedItemTemplateProperty); }
            set { SetValue(SnappedItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty SnappedItemTemplateProperty =
            DependencyProperty.Register("SnappedItemTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de item cuando está en estado rellenado
        /// </summary>
        public DataTemplate FilledItemTemplate
        {
            get { return (DataTemplate)GetValue(FilledItemTemplateProperty); }
            set { SetValue(FilledItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty FilledItemTemplateProperty =
            DependencyProperty.Register("FilledItemTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de item cuando está en estado pantalla completa en orientación horizontal
        /// </summary>
        public DataTemplate FullScreenLandscapeItemTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenLandscapeItemTemplateProperty); }
            set { SetValue(FullScreenLandscapeItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty FullScreenLandscapeItemTemplateProperty =
            DependencyProperty.Register("FullScreenLandscapeItemTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de item cuando está en estado pantalla completa en orientación vertical
        /// </summary>
        public DataTemplate FullScreenPortraitItemTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenPortraitItemTemplateProperty); }
            set { SetValue(FullScreenPortraitItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty FullScreenPortraitItemTemplateProperty =
            DependencyProperty.Register("FullScreenPortraitItemTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de item actual con la que se renderiza la lista
        /// </summary>
        public DataTemplate DynamicItemTemplate
        {
            get { return (DataTemplate)GetValue(DynamicItemTemplateProperty); }
            private set { SetValue(DynamicItemTemplateProperty, value); }
        }

        /// <summary>
        /// This is the item template resolved for the current state, written only by
        /// UpdateViewStyle when it changes.
        /// </summary>
        public static readonly DependencyProperty DynamicItemTemplateProperty =
            DependencyProperty.Register("DynamicItemTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de encabezado de grupo cuando está en estado vista de aplicación
        /// </summary>
        public DataTemplate SnappedGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(SnappedGroupHeaderTemplateProperty); }
            set { SetValue(SnappedGroupHeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty SnappedGroupHeaderTemplateProperty =
            DependencyProperty.Register("SnappedGroupHeaderTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de encabezado de grupo cuando está en estado rellenado
        /// </summary>
        public DataTemplate FilledGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(FilledGroupHeaderTemplateProperty); }
            set { SetValue(FilledGroupHeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty FilledGroupHeaderTemplateProperty =
            DependencyProperty.Register("FilledGroupHeaderTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de encabezado de grupo cuando está en estado pantalla completa en orientación horizontal
        /// </summary>
        public DataTemplate FullScreenLandscapeGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenLandscapeGroupHeaderTemplateProperty); }
            set { SetValue(FullScreenLandscapeGroupHeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty FullScreenLandscapeGroupHeaderTemplateProperty =
            DependencyProperty.Register("FullScreenLandscapeGroupHeaderTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla de encabezado de grupo cuando está en estado pantalla completa en orientación vertical
        /// </summary>
        public DataTemplate FullScreenPortraitGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(FullScreenPortraitGroupHeaderTemplateProperty); }
            set { SetValue(FullScreenPortraitGroupHeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty FullScreenPortraitGroupHeaderTemplateProperty =
            DependencyProperty.Register("FullScreenPortraitGroupHeaderTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Plantilla actual de encabezado de grupo
        /// </summary>
        public DataTemplate DynamicGroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(DynamicGroupHeaderTemplateProperty); }
            private set { SetValue(DynamicGroupHeaderTemplateProperty, value); }
        }

        /// <summary>
        /// This is the group header template resolved for the current state, written only by
        /// UpdateViewStyle.
        /// </summary>
        public static readonly DependencyProperty DynamicGroupHeaderTemplateProperty =
            DependencyProperty.Register("DynamicGroupHeaderTemplate", typeof(DataTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        // Referencia parte ContentControl
        private ListViewBaseContentControl _ListViewBaseContentControl;
        /// <summary>
        /// The template may be applied after SelectedItem or SelectedItems were already set in code
        /// or XAML. This method copies that state into the new part before listening to it.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();



            // The part is looked up by name, and a missing part or one of another type leaves the
            // reference null. All later uses either check for null or, in MakeVisible, rely on the
            // part being present.
            _ListViewBaseContentControl = GetTemplateChild("ListViewBaseContentControl") as ListViewBaseContentControl;

            if (_ListViewBaseContentControl != null)
            {
                // The flag is raised for the whole initial sync, so any SelectionChanged the part
                // raises during it is only forwarded and not copied back into this control.
                _SelfUpdating = true;
                _ListViewBaseContentControl.SelectedItem = this.SelectedItem;
                if (SelectionMode == ListViewSelectionMode.Multiple ||
                       SelectionMode == ListViewSelectionMode.Extended)
                {
                    // In the multi-select modes, the single SelectedItem is added to the part's
                    // selection even if it is missing from SelectedItems.
                    if (SelectedItem != null && !_ListViewBaseContentControl.SelectedItems.Contains(SelectedItem))
                        _ListViewBaseContentControl.SelectedItems.Add(SelectedItem);

                   
                    // The part gains every item from SelectedItems that it does not already hold.
                    // Only the part's collection is modified, so enumerating SelectedItems here is
                    // not disturbed.
                    foreach (var item in SelectedItems.Where(o => !_ListViewBaseContentControl.SelectedItems.Contains(o)))
                        _ListViewBaseContentControl.SelectedItems.Add(item);

                    // Items the part has selected but this control does not track are removed. The
                    // exception is the current SelectedItem, which is kept even when SelectedItems
                    // lacks it. ToList takes a snapshot first because the loop removes from the
                    // same collection it filters.
                    foreach (var item in _ListViewBaseContentControl.SelectedItems.Where(o => !SelectedItems.Contains(o) && o != SelectedItem).ToList())
                        _ListViewBaseContentControl.SelectedItems.Remove(item);
                }

                // The handlers are attached only after the initial sync, so the copying above
                // cannot reach them through these subscriptions. Reapplying the template attaches
                // them to the newly found part.
                _ListViewBaseContentControl.SelectionChanged += _ListViewBaseContentControl_SelectionChanged;
                _ListViewBaseContentControl.ItemClick += _ListViewBaseContentControl_ItemClick;
                _SelfUpdating = false;
            }

            // UpdateViewState runs whether or not the part was found, so the Dynamic* and Actual*
            // properties are filled as soon as a template exists.
            UpdateViewState();
        }

        public ICommand GroupHeaderCommand
        {
            get { return (ICommand)GetValue(GroupHeaderCommandProperty); }
            private set { SetValue(GroupHeaderCommandProperty, value); }
        }

        /// <summary>
        /// This is registered as a dependency property with a private setter. The constructor
        /// assigns the only value it ever gets.
        /// </summary>
        public static readonly DependencyProperty GroupHeaderCommandProperty =
            DependencyProperty.Register("GroupHeaderCommand", typeof(ICommand), typeof(SuperListView), new PropertyMetadata(null));

        /// <summary>
        /// When a destination page type is set, the control finds its enclosing Page with
        /// GetParentOf and navigates that page's Frame, passing the clicked item. If no Page is
        /// found, navigation is skipped but ItemClick is still raised. The event's sender is the
        /// inner control, not this SuperListView.
        /// </summary>
        private void _ListViewBaseContentControl_ItemClick(object sender, ItemClickEventArgs e)
        {
            // si se define una página de destino
            if (PageDestinationTypeOnItemClick != null)
            {
                var page = this.GetParentOf<Page>();
                if (page != null)
                    page.Frame.Navigate(PageDestinationTypeOnItemClick, e.ClickedItem);
            }

            // disparar evento
            if (ItemClick != null)
                ItemClick(sender, new SuperItemClickEventArgs { Item = e.ClickedItem });
        }

        /// <summary>
        /// This runs when GroupHeaderCommand is executed. It follows the same order as item clicks:
        /// navigate first if a page type is set and a Page is found, then raise GroupHeaderClick
        /// with this control as sender and the command parameter as the item.
        /// </summary>
        private void OnGroupHeaderCommand(object parameter)
        {
            // si se define una página de destino
            if (PageDestinationTypeOnGroupHeaderClick != null)
            {
                var page = this.GetParentOf<Page>();
                if (page != null)
                    page.Frame.Navigate(PageDestinationTypeOnGroupHeaderClick, parameter);
            }

            // disparar evento
            if (GroupHeaderClick != null)
                GroupHeaderClick(this, new SuperItemClickEventArgs { Item = parameter });
        }


        /// <summary>
        /// Evento de click sobre el encabezado del grupo
        /// </summary>
        public event EventHandler<SuperItemClickEventArgs> GroupHeaderClick;

        /// <summary>
        /// Evento de click sobre un elemento
        /// </summary>
        public event EventHandler<SuperItemClickEventArgs> ItemClick;

        /// <summary>
        /// Ancho de item cuando está en estado pantalla completa en orientación horieontal
        /// </summary>
        public ItemLength FullScreenLandscapeItemWidth
        {
            // The typed setters for item lengths recompute sizes immediately, so a new length
            // shows up without waiting for a resize. That only happens when the value is assigned
            // through this CLR setter.
            get { return (ItemLength)GetValue(FullScreenLandscapeItemWidthProperty); }
            set
            {
                SetValue(FullScreenLandscapeItemWidthProperty, value);
                UpdateItemSize();
            }
        }

        /// <summary>
        /// Ancho dinámico calculado por SupoerListView
        /// </summary>
        public double ActualItemWidth
        {
            get { return (double)GetValue(ActualItemWidthProperty); }
            private set { SetValue(ActualItemWidthProperty, value); }
        }

        /// <summary>
        /// The default ItemLength instance in this metadata is one object shared as the default by
        /// every SuperListView. Since the other states fall back to these landscape lengths, this
        /// default also governs the Filled and FullScreenPortrait states when their own lengths
        /// stay unset.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemWidthProperty =
            DependencyProperty.Register("FullScreenLandscapeItemWidth", typeof(ItemLength), typeof(SuperListView),
                new PropertyMetadata(new ItemLength("1/8")));

        /// <summary>
        /// This holds the resolved item width in pixels, written only by UpdateItemSize. It stays
        /// at 0.0 until the first size update.
        /// </summary>
        public static readonly DependencyProperty ActualItemWidthProperty =
            DependencyProperty.Register("ActualItemWidth", typeof(double), typeof(SuperListView),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Alto de item cuando está en estado pantalla completa horizontal
        /// </summary>
        public ItemLength FullScreenLandscapeItemHeight
        {
            get { return (ItemLength)GetValue(FullScreenLandscapeItemHeightProperty); }
            set
            {
                SetValue(FullScreenLandscapeItemHeightProperty, value);
                UpdateItemSize();
            }
        }

        /// <summary>
        /// Unlike the portrait and filled string bridges, this one has its own dependency property.
        /// The getter reads the typed width rather than the stored string, and it calls ToString on
        /// it without a null check.
        /// </summary>
        public string FullScreenLandscapeItemWidthString
        {
            get { return FullScreenLandscapeItemWidth.ToString(); }
            set
            {
                SetValue(FullScreenLandscapeItemWidthStringProperty, value);
            }
        }

        /// <summary>
        /// When the string property changes, the text is parsed into an ItemLength and assigned
        /// through the typed setter, which also runs UpdateItemSize. Because dependency properties
        /// only report real changes, assigning the same string twice parses it once.
        /// </summary>
        private static void FullScreenLandscapeItemWidthStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperListView)d).FullScreenLandscapeItemWidth = new ItemLength((string)e.NewValue);
        }

        /// <summary>
        /// Alto de item cuando está en estado pantalla completa horizontal
        /// </summary>
        public string FullScreenLandscapeItemHeightString
        {
            get { return FullScreenLandscapeItemHeight.ToString(); }
            set
            {
                SetValue(FullScreenLandscapeItemHeightStringProperty, value);
            }
        }

        /// <summary>
        /// Parses the new height text and assigns it through the typed setter, which also
        /// recalculates sizes.
        /// </summary>
        private static void FullScreenLandscapeItemHeightStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperListView)d).FullScreenLandscapeItemHeight = new ItemLength((string)e.NewValue);
        }

        /// <summary>
        /// Defaults to a shared ItemLength with the same text as the width default. It is the
        /// fallback height for every non-landscape state whose own height is null.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemHeightProperty =
            DependencyProperty.Register("FullScreenLandscapeItemHeight", typeof(ItemLength), typeof(SuperListView),
                new PropertyMetadata(new ItemLength("1/8")));

        /// <summary>
        /// The change callback is what turns XAML text into a typed width. The null default means
        /// the callback runs only once text is actually assigned.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemWidthStringProperty =
            DependencyProperty.Register("FullScreenLandscapeItemWidthString", typeof(string), typeof(SuperListView), new PropertyMetadata(null, FullScreenLandscapeItemWidthStringPropertyChanged));

        public static readonly DependencyProperty FullScreenLandscapeItemHeightStringProperty =
             DependencyProperty.Register("FullScreenLandscapeItemHeightString", typeof(string), typeof(SuperListView), new PropertyMetadata(null, FullScreenLandscapeItemHeightStringPropertyChanged));

        /// <summary>
        /// Alto dinámico calculado por SuverListView
        /// </summary>
        public double ActualItemHeight
        {
            get { return (double)GetValue(ActualItemHeightProperty); }
            private set { SetValue(ActualItemHeightProperty, value); }
        }

        /// <summary>
        /// This holds the resolved item height in pixels, written only by UpdateItemSize and
        /// starting at 0.0.
        /// </summary>
        public static readonly DependencyProperty ActualItemHeightProperty =
            DependencyProperty.Register("ActualItemHeight", typeof(double), typeof(SuperListView),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Margen de grupo cuando está en estado pantalla completa en modo horizontal
        /// </summary>
        public SuperMargin FullScreenLandscapeGroupMargin
        {
            get { return (SuperMargin)GetValue(FullScreenLandscapeGroupMarginProperty); }
            set
            {
                // The setter stores the margin and then runs UpdateItemSize. The string bridge
                // below writes the dependency property directly and so does not run that
                // recalculation.
                SetValue(FullScreenLandscapeGroupMarginProperty, value);
                UpdateItemSize();
            }
        }

        public string FullScreenLandscapeGroupMarginString
        {
            get { return FullScreenLandscapeGroupMargin?.ToString(); }
            set { SetValue(FullScreenLandscapeGroupMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// Defaults to null, so with no state-specific margin the group margin resolves to
        /// SuperMargin.Zero. It is then replaced by the panel margin whenever the source is not
        /// grouped.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeGroupMarginProperty =
            DependencyProperty.Register("FullScreenLandscapeGroupMargin", typeof(SuperMargin), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Margen de grupo actualizado con base en el tamaño de la ventana
        /// </summary>
        public Thickness ActualGroupMargin
        {
            get { return (Thickness)GetValue(ActualGroupMarginProperty); }
            private set { SetValue(ActualGroupMarginProperty, value); }
        }

        /// <summary>
        /// This holds the resolved group margin in pixels. It equals ActualPanelMargin whenever
        /// ItemsSource is not a grouped ICollectionView.
        /// </summary>
        public static readonly DependencyProperty ActualGroupMarginProperty =
            DependencyProperty.Register("ActualGroupMargin", typeof(Thickness), typeof(SuperListView),
                new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Ancho de item cuando está en estado vista de aplicación
        /// </summary>
        public ItemLength SnappedItemWidth
        {
            get { return (ItemLength)GetValue(SnappedItemWidthProperty); }
            set
            {
                SetValue(SnappedItemWidthProperty, value);
                UpdateItemSize();
            }
        }

        /// <summary>
        /// Alto de item cuando está en estado vista de aplicación
        /// </summary>
        public ItemLength SnappedItemHeight
        {
            get { return (ItemLength)GetValue(SnappedItemHeightProperty); }
            set
            {
                SetValue(SnappedItemHeightProperty, value);
                UpdateItemSize();
            }
        }

        public string SnappedItemWidthString
        {
            get { return SnappedItemWidth.ToString(); }
            set
            {
                // Writing the string dependency property triggers
                // SnappedItemWidthStringPropertyChanged, which parses the text and goes through
                // the typed setter.
                SetValue(SnappedItemWidthStringProperty, value);
            }
        }

        /// <summary>
        /// Parses the new text into an ItemLength and assigns it through the typed setter, which
        /// also reruns UpdateItemSize.
        /// </summary>
        private static void SnappedItemWidthStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperListView)d).SnappedItemWidth = new ItemLength((string)e.NewValue);
        }

        public string SnappedItemHeightString
        {
            get { return SnappedItemHeight.ToString(); }
            set
            {
                SetValue(SnappedItemHeightStringProperty, value);
            }
        }

        /// <summary>
        /// Parses the new text into the snapped height through the typed setter, so sizes are
        /// recomputed immediately.
        /// </summary>
        private static void SnappedItemHeightStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SuperListView)d).SnappedItemHeight = new ItemLength((string)e.NewValue);
        }

        /// <summary>
        /// Margen de grupo cuando está en estado vista de aplicación
        /// </summary>
        public SuperMargin SnappedGroupMargin
        {
            get { return (SuperMargin)GetValue(SnappedGroupMarginProperty); }
            set
            {
                SetValue(SnappedGroupMarginProperty, value);
                UpdateItemSize();
            }
        }

        public string SnappedGroupMarginString
        {
            get { return SnappedGroupMargin?.ToString(); }
            // Parses the text into a SuperMargin and stores it directly, without the
            // UpdateItemSize call made by the typed setter.
            set { SetValue(SnappedGroupMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// The Snapped lengths have their own non-null defaults, unlike the Filled and Portrait
        /// lengths, which default to null.
        /// </summary>
        public static readonly DependencyProperty SnappedItemWidthProperty =
            DependencyProperty.Register("SnappedItemWidth", typeof(ItemLength), typeof(SuperListView), new PropertyMetadata(new ItemLength("1/1")));

        public static readonly DependencyProperty SnappedItemHeightProperty =
            DependencyProperty.Register("SnappedItemHeight", typeof(ItemLength), typeof(SuperListView), new PropertyMetadata(new ItemLength("1/20")));

        public static readonly DependencyProperty SnappedItemWidthStringProperty =
            DependencyProperty.Register("SnappedItemWidthString", typeof(string), typeof(SuperListView), 
                new PropertyMetadata(null, SnappedItemWidthStringPropertyChanged)); 

        public static readonly DependencyProperty SnappedItemHeightStringProperty =
            DependencyProperty.Register("SnappedItemHeightString", typeof(string), typeof(SuperListView), 
                new PropertyMetadata(null, SnappedItemHeightStringPropertyChanged));

        public static readonly DependencyProperty SnappedGroupMarginProperty =
            DependencyProperty.Register("SnappedGroupMargin", typeof(SuperMargin), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Ancho de item cuando está en estado pantalla completa en orientación vertical
        /// </summary>
        public ItemLength FullScreenPortraitItemWidth
        {
            get { return (ItemLength)GetValue(FullScreenPortraitItemWidthProperty); }
            set
            {
                SetValue(FullScreenPortraitItemWidthProperty, value);
                UpdateItemSize();
            }
        }

        /// <summary>
        /// This bridge writes the parsed ItemLength straight to the dependency property. The typed
        /// setter's UpdateItemSize call does not run, so the new width appears on the next resize
        /// or view-state update.
        /// </summary>
        public string FullScreenPortraitItemWidthString
        {
            get { return FullScreenPortraitItemWidth?.ToString(); }
            set { SetValue(FullScreenPortraitItemWidthProperty, new ItemLength(value)); }
        }

        /// <summary>
        /// Alto de item cuando está en estado pantalla completa en orientación vertical
        /// </summary>
        public ItemLength FullScreenPortraitItemHeight
        {
            get { return (ItemLength)GetValue(FullScreenPortraitItemHeightProperty); }
            set
            {
                SetValue(FullScreenPortraitItemHeightProperty, value);
                UpdateItemSize();
            }
        }

        /// <summary>
        /// Like the width bridge, this stores the parsed height without recalculating sizes.
        /// </summary>
        public string FullScreenPortraitItemHeightString
        {
            get { return FullScreenPortraitItemHeight?.ToString(); }
            set { SetValue(FullScreenPortraitItemHeightProperty, new ItemLength(value)); }
        }

        /// <summary>
        /// Margen de grupo cuando está en estado pantalla completa en orientación vertical
        /// </summary>
        public SuperMargin FullScreenPortraitGroupMargin
        {
            get { return (SuperMargin)GetValue(FullScreenPortraitGroupMarginProperty); }
            set
            {
                SetValue(FullScreenPortraitGroupMarginProperty, value);
                UpdateItemSize();
            }
        }

        public string FullScreenPortraitGroupMarginString
        {
            get { return FullScreenPortraitGroupMargin?.ToString(); }
            set { SetValue(FullScreenPortraitGroupMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// The Portrait item lengths and group margin default to null, so FullScreenPortrait uses
        /// the landscape values until these are set.
        /// </summary>
        public static readonly DependencyProperty FullScreenPortraitItemWidthProperty =
            DependencyProperty.Register("FullScreenPortraitItemWidth", typeof(ItemLength), typeof(SuperListView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitItemHeightProperty =
            DependencyProperty.Register("FullScreenPortraitItemHeight", typeof(ItemLength), typeof(SuperListView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FullScreenPortraitGroupMarginProperty =
            DependencyProperty.Register("FullScreenPortraitGroupMargin", typeof(SuperMargin), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Ancho de item cuando está en estado rellenado
        /// </summary>
        public ItemLength FilledItemWidth
        {
            get { return (ItemLength)GetValue(FilledItemWidthProperty); }
            set
            {
                SetValue(FilledItemWidthProperty, value);
                UpdateItemSize();
            }
        }

        /// <summary>
        /// Writes the parsed ItemLength directly, skipping the UpdateItemSize call made by the
        /// typed setter.
        /// </summary>
        public string FilledItemWidthString
        {
            get { return FilledItemWidth?.ToString(); }
            set { SetValue(FilledItemWidthProperty, new ItemLength(value)); }
        }

        /// <summary>
        /// Alto de item cuando está en estado rellenado
        /// </summary>
        public ItemLength FilledItemHeight
        {
            get { return (ItemLength)GetValue(FilledItemHeightProperty); }
            set
            {
                SetValue(FilledItemHeightProperty, value);
                UpdateItemSize();
            }
        }

        /// <summary>
        /// Stores the parsed height directly, with no immediate size recalculation.
        /// </summary>
        public string FilledItemHeightString
        {
            get { return FilledItemHeight?.ToString(); }
            set { SetValue(FilledItemHeightProperty, new ItemLength(value)); }
        }

        /// <summary>
        /// Margen de grupo cuando está en estado rellenado
        /// </summary>
        public SuperMargin FilledGroupMargin
        {
            get { return (SuperMargin)GetValue(FilledGroupMarginProperty); }
            set
            {
                SetValue(FilledGroupMarginProperty, value);
                UpdateItemSize();
            }
        }

        public string FilledGroupMarginString
        {
            get { return FilledGroupMargin?.ToString(); }
            set { SetValue(FilledGroupMarginProperty, new SuperMargin(value)); }
        }

        /// <summary>
        /// The Filled item lengths and group margin default to null, so Filled falls back to the
        /// landscape values until these are set.
        /// </summary>
        public static readonly DependencyProperty FilledItemWidthProperty =
            DependencyProperty.Register("FilledItemWidth", typeof(ItemLength), typeof(SuperListView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FilledItemHeightProperty =
            DependencyProperty.Register("FilledItemHeight", typeof(ItemLength), typeof(SuperListView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FilledGroupMarginProperty =
            DependencyProperty.Register("FilledGroupMargin", typeof(SuperMargin), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Panel actual que se usa para distribuir los elementos
        /// </summary>
        public ItemsPanelTemplate DynamicItemsPanelTemplate
        {
            // Unlike the other Dynamic* properties, this one has a public setter. A value written
            // from outside stays only until UpdateViewStyle computes a different template, which
            // then overwrites it.
            get { return (ItemsPanelTemplate)GetValue(DynamicItemsPanelTemplateProperty); }
            set { SetValue(DynamicItemsPanelTemplateProperty, value); }
        }

        public static readonly DependencyProperty DynamicItemsPanelTemplateProperty =
            DependencyProperty.Register("DynamicItemsPanelTemplate", typeof(ItemsPanelTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Panel actual con el que se distribuyen los grupos
        /// </summary>
        public ItemsPanelTemplate DynamicGroupedItemsPanelTemplate
        {
            get { return (ItemsPanelTemplate)GetValue(DynamicGroupedItemsPanelTemplateProperty); }
            set { SetValue(DynamicGroupedItemsPanelTemplateProperty, value); }
        }

        /// <summary>
        /// This is the only dependency property here registered with PropertyChangedCallback. It is
        /// the only change this class reports through INotifyPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DynamicGroupedItemsPanelTemplateProperty =
            DependencyProperty.Register("DynamicGroupedItemsPanelTemplate", 
                typeof(ItemsPanelTemplate),
                typeof(SuperListView),
                new PropertyMetadata(null, PropertyChangedCallback));


        public event PropertyChangedEventHandler PropertyChanged;

        private static void PropertyChangedCallback(DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            // The static callback receives the owning instance as a DependencyObject and forwards
            // the changed property to the instance method that raises PropertyChanged.
            var listview = (SuperListView)d;
            listview.OnPropertyChanged(e.Property);
        }

        /// <summary>
        /// raise
        /// </summary>
        /// <param name="dependencyProperty"></param>
        private void OnPropertyChanged(DependencyProperty dependencyProperty)
        {
            // Only DynamicGroupedItemsPanelTemplateProperty maps to a name. For any other property
            // the event would carry an empty name, which INotifyPropertyChanged listeners
            // conventionally treat as meaning that all properties changed.
            var propertyName = "";
            if (dependencyProperty == DynamicGroupedItemsPanelTemplateProperty)
                propertyName = "DynamicGroupedItemsPanelTemplate";
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Panel cuando está en orientación pantalla completa en modo horizontal para grupos
        /// </summary>
        public ItemsPanelTemplate FullScreenLandscapeGroupedItemsPanelTemplate
        {
            get { return (ItemsPanelTemplate)GetValue(FullScreenLandscapeGroupedItemsPanelTemplateProperty); }
            set { SetValue(FullScreenLandscapeGroupedItemsPanelTemplateProperty, value); }
        }

        /// <summary>
        /// This is the panel template used in every state except Snapped, where it is only a
        /// fallback. With grouped data, UpdateViewStyle writes it to DynamicItemsPanelTemplate.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeGroupedItemsPanelTemplateProperty =
            DependencyProperty.Register("FullScreenLandscapeGroupedItemsPanelTemplate", typeof(ItemsPanelTemplate),
                typeof(SuperListView), new PropertyMetadata(null));

        /// <summary>
        /// Panel cuando está en orientación pantalla completa en modo horizontal para items
        /// </summary>
        public ItemsPanelTemplate FullScreenLandscapeItemsPanelTemplate
        {
            get { return (ItemsPanelTemplate)GetValue(FullScreenLandscapeItemsPanelTemplateProperty); }
            set { SetValue(FullScreenLandscapeItemsPanelTemplateProperty, value); }
        }

        /// <summary>
        /// This is the items panel used in every state except Snapped, where it is only a fallback.
        /// With grouped data it moves to DynamicGroupedItemsPanelTemplate.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemsPanelTemplateProperty =
            DependencyProperty.Register("FullScreenLandscapeItemsPanelTemplate", typeof(ItemsPanelTemplate),
                typeof(SuperListView), new PropertyMetadata(null));

        /// <summary>
        /// Panel cuando está en modo de vista de aplicación para items
        /// </summary>
        public ItemsPanelTemplate SnappedItemsPanelTemplate
        {
            get { return (ItemsPanelTemplate)GetValue(SnappedItemsPanelTemplateProperty); }
            set { SetValue(SnappedItemsPanelTemplateProperty, value); }
        }

        /// <summary>
        /// This is consulted only in the Snapped state. When it is null, the landscape items panel
        /// is used instead.
        /// </summary>
        public static readonly DependencyProperty SnappedItemsPanelTemplateProperty =
            DependencyProperty.Register("SnappedItemsPanelTemplate", typeof(ItemsPanelTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Panel cuando está en modo de vista de aplicación para grupos
        /// </summary>
        public ItemsPanelTemplate SnappedGroupedItemsPanelTemplate
        {
            get { return (ItemsPanelTemplate)GetValue(SnappedGroupedItemsPanelTemplateProperty); }
            set { SetValue(SnappedGroupedItemsPanelTemplateProperty, value); }
        }

        public static readonly DependencyProperty SnappedGroupedItemsPanelTemplateProperty =
            DependencyProperty.Register("SnappedGroupedItemsPanelTemplate", typeof(ItemsPanelTemplate), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo de contenedor de item cuando está en estado pantalla completa en orientación horizontal
        /// </summary>
        public Style FullScreenLandscapeItemContainerStyle
        {
            get { return (Style)GetValue(FullScreenLandscapeItemContainerStyleProperty); }
            set { SetValue(FullScreenLandscapeItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// This is the item container style for FullScreenLandscape and the fallback for the other
        /// three states.
        /// </summary>
        public static readonly DependencyProperty FullScreenLandscapeItemContainerStyleProperty =
            DependencyProperty.Register("FullScreenLandscapeItemContainerStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo de contenedor de item cuando está en estado rellenado
        /// </summary>
        public Style FilledItemContainerStyle
        {
            get { return (Style)GetValue(FilledItemContainerStyleProperty); }
            set { SetValue(FilledItemContainerStyleProperty, value); }
        }

        public static readonly DependencyProperty FilledItemContainerStyleProperty =
            DependencyProperty.Register("FilledItemContainerStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo de contenedor de item cuando está en estado pantalla completa en orientación vertical
        /// </summary>
        public Style FullScreenPortraitItemContainerStyle
        {
            get { return (Style)GetValue(FullScreenPortraitPropertyItemContainerStyle); }
            set { SetValue(FullScreenPortraitPropertyItemContainerStyle, value); }
        }

        public static readonly DependencyProperty FullScreenPortraitPropertyItemContainerStyle =
            DependencyProperty.Register("FullScreenPortraitItemContainerStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo de contenedor de item cuando está en estado vista de aplicación
        /// </summary>
        public Style SnappedItemContainerStyle
        {
            get { return (Style)GetValue(SnappedItemContainerStyleProperty); }
            set { SetValue(SnappedItemContainerStyleProperty, value); }
        }

        public static readonly DependencyProperty SnappedItemContainerStyleProperty =
            DependencyProperty.Register("SnappedItemContainerStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// Estilo actual de contenedor del item
        /// </summary>
        public Style DynamicItemContainerStyle
        {
            get { return (Style)GetValue(DynamicItemContainerStyleProperty); }
            private set { SetValue(DynamicItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// This is the resolved item container style, written only by UpdateViewStyle when the
        /// chosen style changes.
        /// </summary>
        public static readonly DependencyProperty DynamicItemContainerStyleProperty =
            DependencyProperty.Register("DynamicItemContainerStyle", typeof(Style), typeof(SuperListView),
                new PropertyMetadata(null));

        /// <summary>
        /// This re-raises the inner control's SelectionChanged with the same sender and arguments,
        /// including changes this control pushed into it.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        private bool _IsActiveView = false;
        /// <summary>
        /// This handles selection changes the user makes in the inner control and copies them into
        /// SelectedItem and SelectedItems. It sets _SelfUpdating first so that the SelectedItem
        /// setter and the SelectedItems handler do not push the change back.
        /// </summary>
        private void _ListViewBaseContentControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_SelfUpdating)
            {
                _SelfUpdating = true;

                // The first added item becomes SelectedItem. When nothing was added, SelectedItem
                // becomes null even if other items stay selected. For example, in Multiple mode
                // with A and B selected, deselecting B gives no added items, so SelectedItem
                // becomes null while SelectedItems still holds A.
                if (e.AddedItems.Count > 0)
                    this.SelectedItem = e.AddedItems[0];
                else
                    SelectedItem = null;

                if (SelectionMode == ListViewSelectionMode.Multiple ||
                    SelectionMode == ListViewSelectionMode.Extended)
                {
                    // Added items are appended without a Contains check, and removed items are
                    // removed one occurrence at a time. SelectedItems follows the inner control
                    // only as far as the inner control reports each item once.
                    foreach (var item in e.AddedItems)
                        SelectedItems.Add(item);

                    foreach (var item in e.RemovedItems)
                        SelectedItems.Remove(item);
                }

                _SelfUpdating = false;
            }

            // This line sits outside the _SelfUpdating guard, so subscribers get every selection
            // change, whether it came from the user or from this control's own syncing.
            if (SelectionChanged != null) SelectionChanged(sender, e);
        }

        /// <summary>
        /// This ISemanticZoomInformation member has an empty body, so calls from the SemanticZoom
        /// have no effect on this control.
        /// </summary>
        public void CompleteViewChange()
        {
        }

        /// <summary>
        /// Backs IsZoomedInView, which IsActiveView checks before asking the zoomed-out view to
        /// show the current group.
        /// </summary>
        private bool _IsZoomedInView = false;
        public void CompleteViewChangeFrom(Windows.UI.Xaml.Controls.SemanticZoomLocation source, Windows.UI.Xaml.Controls.SemanticZoomLocation destination)
        {
            
        }

        public void CompleteViewChangeTo(Windows.UI.Xaml.Controls.SemanticZoomLocation source, Windows.UI.Xaml.Controls.SemanticZoomLocation destination)
        {

        }

        public void InitializeViewChange()
        {

        }

        /// <summary>
        /// When the view becomes active or inactive while it is the zoomed-in view and has its
        /// part, the zoomed-out view of SemanticZoomOwner is scrolled to the first group visible in
        /// the inner control. This runs on every assignment, whether the value is true or false.
        /// </summary>
        public bool IsActiveView
        {
            get { return _IsActiveView; }
            set
            {
                _IsActiveView = value;
                if (_ListViewBaseContentControl != null)
                    if (IsZoomedInView)
                        SemanticZoomOwner.ZoomedOutView.MakeVisible(new SemanticZoomLocation { Item = _ListViewBaseContentControl.GetFirstVisibleGroup() });
            }
        }

        public bool IsZoomedInView
        {
            get { return _IsZoomedInView; }
            set
            {
                _IsZoomedInView = value;
            }
        }

        /// <summary>
        /// A location with a null Item is ignored. Otherwise the item is handed to the part's
        /// ScrollIntoView, so this needs the template to have been applied.
        /// </summary>
        public void MakeVisible(SemanticZoomLocation item)
        {
            if (item.Item != null)
                _ListViewBaseContentControl.ScrollIntoView(item.Item);

        }

        /// <summary>
        /// This is a plain auto-property. IsActiveView reads its ZoomedOutView when the zoomed-in
        /// view's activity changes.
        /// </summary>
        public SemanticZoom SemanticZoomOwner { get; set; }

        /// <summary>
        /// Left empty, so starting a view change away from this view needs no preparation here.
        /// </summary>
        public void StartViewChangeFrom(Windows.UI.Xaml.Controls.SemanticZoomLocation source, Windows.UI.Xaml.Controls.SemanticZoomLocation destination)
        {

        }

        /// <summary>
        /// Left empty, so starting a view change toward this view needs no preparation here.
        /// Scrolling to the target item goes through MakeVisible.
        /// </summary>
        public void StartViewChangeTo(Windows.UI.Xaml.Controls.SemanticZoomLocation source, Windows.UI.Xaml.Controls.SemanticZoomLocation destination)
        {

        }
    }
}
