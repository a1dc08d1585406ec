/*
 * Places each child at a point given as a fraction of the panel's size through the attached
 * Position property. The panel's Origin fraction is added to that point. The panel takes all the
 * space it is offered and measures children without limits. Each child is arranged in a rect twice
 * its desired size, centered on its point. Changing a child's Position raises a bubbling
 * PositionChanged event from that child. The panel's own handler catches the event and re-arranges
 * only that child, instead of running a full layout pass.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    public class ProportionalPanel : Panel
    {
        public ProportionalPanel()
        {
            PositionChanged += OnElementPositionChanged;
        }

        /// <summary>
        /// Position is stored in fractions of the panel's width and height, not in pixels; its
        /// default is (0,0).
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached
        (
            "Position", typeof(Point), typeof(ProportionalPanel),
            new PropertyMetadata(default(Point), OnPositionChanged)
        );

        public static Point GetPosition(DependencyObject obj) => (Point)obj.GetValue(PositionProperty);

        public static void SetPosition(DependencyObject obj, Point value) => obj.SetValue(PositionProperty, value);

        /// <summary>
        /// The object must be a FrameworkElement, or this cast throws; the event is raised from the
        /// child so it bubbles up to the containing panel.
        /// </summary>
        public static void OnPositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)o).RaiseEvent(new RoutedEventArgs(PositionChangedEvent, o));
        }

        /// <summary>
        /// Origin shifts every child by a fraction of the panel size; it has no callback, so it is
        /// applied only at the next arrange pass.
        /// </summary>
        public static readonly DependencyProperty OriginProperty = DependencyProperty.Register
        (
            "Origin", typeof(Point), typeof(ProportionalPanel), new PropertyMetadata(default(Point))
        );
        
        public static readonly RoutedEvent PositionChangedEvent = EventManager.RegisterRoutedEvent
            ("PositionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ProportionalPanel));

        public Point Origin
        {
            get => (Point)GetValue(OriginProperty);
            set => SetValue(OriginProperty, value);
        }

        public event RoutedEventHandler PositionChanged
        {
            add => AddHandler(PositionChangedEvent, value);
            remove => RemoveHandler(PositionChangedEvent, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are measured without limits, so their DesiredSize is their natural size
            // whatever the panel's size.
            var childConstraint = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childConstraint);
            }
            // On an axis with infinite space the panel asks for zero; otherwise it asks for all
            // the space offered.
            var width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
            var height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var origin = Origin;
            var horizontalOffset = origin.X * finalSize.Width;
            var verticalOffset = origin.Y * finalSize.Height;
            // Every child must be a FrameworkElement, or this cast throws.
            foreach (FrameworkElement child in InternalChildren)
            {
                ArrangeElement(child, finalSize, horizontalOffset, verticalOffset);
            }
            return finalSize;
        }

        private void ArrangeElement(FrameworkElement element, Size panelSize, double horizontalOffset, double verticalOffset)
        {
            var position = GetPosition(element);
            // The rect starts one desired size before the target point and is twice that size, so
            // it is centered on the point; with width 200, Origin.X 0.5, Position.X 0.25 and
            // desired width 20, x = 100 + 50 - 20 = 130, spanning 130..170 around 150.
            var x = horizontalOffset + position.X * panelSize.Width - element.DesiredSize.Width;
            var y = verticalOffset + position.Y * panelSize.Height - element.DesiredSize.Height;
            element.Arrange(new Rect(new Point(x, y), new Size(element.DesiredSize.Width * 2, element.DesiredSize.Height * 2)));
        }

        // We only want to reposition the element that was changed.
        private void OnElementPositionChanged(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the child whose Position changed; ActualWidth and ActualHeight are
            // used because there is no arrange size outside a layout pass.
            var element = (FrameworkElement) e.OriginalSource;
            var origin = Origin;
            var horizontalOffset = origin.X * ActualWidth;
            var verticalOffset = origin.Y * ActualHeight;
            ArrangeElement(element, new Size(ActualWidth, ActualHeight), horizontalOffset, verticalOffset);
            // Handled, so an outer ProportionalPanel does not arrange this panel's child as well.
            e.Handled = true;
        }
    }
}
