/*
 * Builds a row of UI elements inside the templated panel from the Items collection, choosing a
 * template for each position: an optional header, then one element per item, then an optional
 * footer. Whenever Items is replaced or its collection raises a change event, UpdateItems removes
 * the item elements it made last time, swaps the header or footer for its "single" variant when
 * the strip's shape changes, and recreates every item element. The private StripSetup records what
 * is in the panel now, so the next update knows which children to remove and at which index. The
 * panel is picked up only in OnApplyTemplate, which builds the current items into it; any update
 * before that does nothing.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    /// <summary>
    /// The control template must supply a Panel with this name, or every update returns early and
    /// nothing is shown.
    /// </summary>
    [TemplatePart(Name = "PART_ItemsHost", Type = typeof(Panel))]
    public class Strip : Control
    {
        public const string ITEMS_HOST = "PART_ItemsHost";

        /// <summary>
        /// Null until OnApplyTemplate finds the items host.
        /// </summary>
        private Panel _panel;
        /// <summary>
        /// Records what the last UpdateItems left in the panel. Its default value means no header,
        /// zero items and no footer, which matches an empty panel.
        /// </summary>
        private StripSetup _setup;

        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        public DataTemplate SingleHeaderTemplate
        {
            get => (DataTemplate)GetValue(SingleHeaderTemplateProperty);
            set => SetValue(SingleHeaderTemplateProperty, value);
        }

        public DataTemplate FooterTemplate
        {
            get => (DataTemplate)GetValue(FooterTemplateProperty);
            set => SetValue(FooterTemplateProperty, value);
        }

        public DataTemplate SingleFooterTemplate
        {
            get => (DataTemplate)GetValue(SingleFooterTemplateProperty);
            set => SetValue(SingleFooterTemplateProperty, value);
        }

        public DataTemplate FirstItemTemplate
        {
            get => (DataTemplate)GetValue(FirstItemTemplateProperty);
            set => SetValue(FirstItemTemplateProperty, value);
        }

        public DataTemplate MiddleItemTemplate
        {
            get => (DataTemplate)GetValue(MiddleItemTemplateProperty);
            set => SetValue(MiddleItemTemplateProperty, value);
        }

        public DataTemplate SingleItemTemplate
        {
            get => (DataTemplate)GetValue(SingleItemTemplateProperty);
            set => SetValue(SingleItemTemplateProperty, value);
        }

        public DataTemplate LastItemTemplate
        {
            get => (DataTemplate)GetValue(LastItemTemplateProperty);
            set => SetValue(LastItemTemplateProperty, value);
        }

        public IEnumerable Items
        {
            get => (IEnumerable)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
            nameof(HeaderTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SingleHeaderTemplateProperty = DependencyProperty.Register(
            nameof(SingleHeaderTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register(
            nameof(FooterTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SingleFooterTemplateProperty = DependencyProperty.Register(
            nameof(SingleFooterTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        public static readonly DependencyProperty FirstItemTemplateProperty = DependencyProperty.Register(
            nameof(FirstItemTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        public static readonly DependencyProperty MiddleItemTemplateProperty = DependencyProperty.Register(
            nameof(MiddleItemTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SingleItemTemplateProperty = DependencyProperty.Register(
            nameof(SingleItemTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LastItemTemplateProperty = DependencyProperty.Register(
            nameof(LastItemTemplate), typeof(DataTemplate), typeof(Strip),
            new PropertyMetadata(null));

        /// <summary>
        /// Only Items has a change callback, so changing a template alone does not rebuild the
        /// children until Items changes or its collection raises an event.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            nameof(Items), typeof(IEnumerable), typeof(Strip),
            new PropertyMetadata(OnItemsChanged));

        /// <summary>
        /// Makes the control look up a default style keyed by its own type, which is where the
        /// template with the items host comes from.
        /// </summary>
        static Strip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Strip),
                new FrameworkPropertyMetadata(typeof(Strip)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast leaves null when the named part is missing or is not a Panel. The new
            // panel is empty, so the setup starts over and the current Items are built into it.
            _panel = GetTemplateChild(ITEMS_HOST) as Panel;
            _setup = default;
            UpdateItems(Items);
        }

        private static void OnItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
            => (o as Strip)?.OnItemsChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);

        private void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            // The weak event manager is used so the collection does not keep the strip alive. The
            // old collection is unsubscribed first so that a replaced collection stops rebuilding
            // the strip.
            if (oldItems is INotifyCollectionChanged removedNotifier)
            {
                CollectionChangedEventManager.RemoveHandler(removedNotifier, OnCollectionChanged);
            }

            UpdateItems(newItems);

            if (newItems is INotifyCollectionChanged addedNotifier)
            {
                CollectionChangedEventManager.AddHandler(addedNotifier, OnCollectionChanged);
            }
        }

        /// <summary>
        /// Every kind of change (add, remove, move, reset) rebuilds all item elements from the
        /// sender's current contents.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            => UpdateItems(sender as IEnumerable);

        private void UpdateItems(IEnumerable items)
        {
            if (_panel == null)
            {
                return;
            }

            var children = _panel.Children;
            var headerTemplate = HeaderTemplate;
            var singleHeaderTemplate = SingleHeaderTemplate;
            var footerTemplate = FooterTemplate;
            var singleFooterTemplate = SingleFooterTemplate;
            // An IList is used directly for Count and indexing, any other enumerable is copied to
            // an array once, and a null Items gives an empty array with Count 0.
            var itemsArray = items as IList ?? items?.Cast<object>().ToArray() ?? System.Array.Empty<object>();

            var oldSetup = _setup;
            // A header counts only when both header templates are set, and the same holds for the
            // footer. For example, HeaderTemplate set with SingleHeaderTemplate null gives
            // HasHeader false, so no header is shown at all.
            var newSetup = new StripSetup(
                headerTemplate != null && singleHeaderTemplate != null,
                itemsArray.Count,
                footerTemplate != null && singleFooterTemplate != null);

            // removing items
            children.RemoveRange(oldSetup.HasHeader ? 1 : 0, oldSetup.ItemsCount);

            // updating header and footer
            if (oldSetup.HasHeader && !newSetup.HasHeader)
            {
                // The old items were already removed, so index 0 now holds the old header.
                children.RemoveAt(0);
            }
            else if (!oldSetup.HasHeader && newSetup.HasHeader)
            {
                // The single variant is used when the header will be the only child. For example,
                // 0 items and no footer gives SingleHeaderTemplate, while 0 items with a footer
                // gives HeaderTemplate.
                var header = newSetup.ItemsCount == 0 && !newSetup.HasFooter
                    ? singleHeaderTemplate : headerTemplate;
                if (header != null)
                {
                    children.Insert(0, (UIElement)header.LoadContent());
                }
                else
                {
                    // Correcting the setup keeps it matching the panel, so the next update does
                    // not remove a header that was never inserted.
                    newSetup = newSetup.WithoutHeader();
                }
            }
            else if (oldSetup.HasHeader && newSetup.HasHeader)
            {
                // The header element is rebuilt only when its single or non-single status flips.
                // For example, going from 0 to 3 items with no footer turns it from single to
                // normal, and the element is replaced with HeaderTemplate content.
                var oldSingleHeader = !oldSetup.HasFooter && oldSetup.ItemsCount == 0;
                var newSingleHeader = !newSetup.HasFooter && newSetup.ItemsCount == 0;
                if (oldSingleHeader != newSingleHeader)
                {
                    var newHeaderTemplate = newSingleHeader ? singleHeaderTemplate : headerTemplate;
                    children.RemoveAt(0);
                    if (newHeaderTemplate != null)
                    {
                        children.Insert(0, (UIElement)newHeaderTemplate.LoadContent());
                    }
                    else
                    {
                        newSetup = newSetup.WithoutHeader();
                    }
                }
            }
            // This index is taken after the items are removed and the header is updated, so it
            // points at the old footer. It can be -1 only when the panel is empty, and then
            // oldSetup.HasFooter is false and the index is not used.
            var footerIndex = children.Count - 1;
            if (oldSetup.HasFooter && !newSetup.HasFooter)
            {
                children.RemoveAt(footerIndex);
            }
            else if (!oldSetup.HasFooter && newSetup.HasFooter)
            {
                // This uses the header state after its correction above: the footer is single only
                // when there are no items and no header.
                var footer = newSetup.ItemsCount == 0 && !newSetup.HasHeader
                    ? singleFooterTemplate : footerTemplate;
                if (footer != null)
                {
                    children.Add((UIElement)footer.LoadContent());
                }
                else
                {
                    newSetup = newSetup.WithoutFooter();
                }
            }
            else if (oldSetup.HasFooter && newSetup.HasFooter)
            {
                // This mirrors the header logic: the footer element is replaced only when its
                // single status changes.
                var oldSingleFooter = oldSetup.ItemsCount == 0 && !oldSetup.HasHeader;
                var newSingleFooter = newSetup.ItemsCount == 0 && !newSetup.HasHeader;
                if (oldSingleFooter != newSingleFooter)
                {
                    var newFooterTemplate = newSingleFooter ? singleFooterTemplate : footerTemplate;
                    children.RemoveAt(footerIndex);
                    if (newFooterTemplate != null)
                    {
                        children.Add((UIElement)newFooterTemplate.LoadContent());
                    }
                    else
                    {
                        newSetup = newSetup.WithoutFooter();
                    }
                }
            }

            // adding new items
            if (newSetup.ItemsCount > 0)
            {
                var firstItemTemplate = FirstItemTemplate;
                var middleItemTemplate = MiddleItemTemplate;
                var singleItemTemplate = SingleItemTemplate;
                var lastItemTemplate = LastItemTemplate;
                var singleItem = !newSetup.HasFooter && newSetup.ItemsCount == 1;
                // When there is a header, the first item is a middle item, or the last item if it
                // is alone with no footer. Without a header it is the first item, or the single
                // item if it is alone with no footer. For example, a header, 1 item and no footer
                // gives LastItemTemplate, and no header, 1 item and a footer gives
                // FirstItemTemplate.
                var itemTemplate = newSetup.HasHeader
                    ? (singleItem ? lastItemTemplate : middleItemTemplate)
                    : (singleItem ? singleItemTemplate : firstItemTemplate);
                // An item whose template is unset gets an empty element, so the panel still holds
                // one element per item.
                var firstItem = (FrameworkElement)itemTemplate?.LoadContent() ?? new FrameworkElement();
                // Each generated element gets its data item as DataContext, so the template's
                // bindings resolve against that item.
                firstItem.DataContext = itemsArray[0];
                // Insert, not Add, keeps the items in front of a footer that is already in the
                // panel; the first item goes right after the header if there is one.
                var index = newSetup.HasHeader ? 1 : 0;
                children.Insert(index++, firstItem);
                // Items 1 to Count-2 use the middle template. With 4 items, indexes 1 and 2 are
                // middle items and index 3 is handled below.
                for (var i = 1; i < newSetup.ItemsCount - 1; i++)
                {
                    var itemContent = (FrameworkElement)middleItemTemplate?.LoadContent() ?? new FrameworkElement();
                    itemContent.DataContext = itemsArray[i];
                    children.Insert(index++, itemContent);
                }
                if (newSetup.ItemsCount > 1)
                {
                    // When a footer follows, the last item uses the middle template, because the
                    // footer closes the strip.
                    var lastItemContent = (FrameworkElement)(newSetup.HasFooter ? middleItemTemplate : lastItemTemplate)?.LoadContent() ?? new FrameworkElement();
                    lastItemContent.DataContext = itemsArray[newSetup.ItemsCount - 1];
                    children.Insert(index, lastItemContent);
                }
            }
            // The setup is stored only after every insert, so the next update removes exactly what
            // was placed here.
            _setup = newSetup;
        }

        /// <summary>
        /// Immutable description of the panel's children, laid out as an optional header, then
        /// ItemsCount item elements, then an optional footer.
        /// </summary>
        private readonly struct StripSetup
        {
            public StripSetup(bool hasHeader, int itemsCount, bool hasFooter)
            {
                HasHeader = hasHeader;
                ItemsCount = itemsCount;
                HasFooter = hasFooter;
            }

            public bool HasHeader { get; }

            public int ItemsCount { get; }

            public bool HasFooter { get; }

            /// <summary>
            /// Returns a copy, because the struct is read-only.
            /// </summary>
            public StripSetup WithoutHeader() => new StripSetup(false, ItemsCount, HasFooter);

            public StripSetup WithoutFooter() => new StripSetup(HasHeader, ItemsCount, false);
        }
    }
}
