/*
 * Stacks its children vertically and lets the user reorder them by pressing a child, holding for
 * 0.8 seconds, then dragging. A mouse press starts a timer. If the pointer is still over the
 * pressed child when the timer ticks, that child captures the mouse and follows it. Whenever it
 * passes a neighbour's midpoint, the neighbour moves into the slot it left, using slot arrays
 * filled by the last ArrangeOverride. When capture is lost, the move is committed: through
 * ReorderCommand if it is set, otherwise by moving the item in the owning ItemsControl's source
 * list or the child in the panel's own collection.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lanviza.Controls
{
    public class VerticalReorderingPanel : Panel
    {
        /// <summary>
        /// The command receives a value tuple (int, int) holding the starting index and the final
        /// index.
        /// </summary>
        public static readonly DependencyProperty ReorderCommandProperty = DependencyProperty.Register(
            nameof(ReorderCommand), typeof(ICommand), typeof(VerticalReorderingPanel));

        /// <summary>
        /// Press-and-hold delay before dragging starts; it runs at Background priority.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Slot snapshot from the last arrange: the top, height and element of each slot. Swaps
        /// during a drag update these so they describe the order on screen.
        /// </summary>
        private double[] _offsets;
        private double[] _heights;
        private UIElement[] _elements;

        /// <summary>
        /// Drag state: _point is the last pointer position in panel coordinates, _element is the
        /// pressed child, _offset is its current top, _index is its starting slot and _newIndex is
        /// the slot it would drop into.
        /// </summary>
        private bool _isMoving;
        private Point _point;
        private FrameworkElement _element;
        private double _offset;
        private int _index;
        private int _newIndex;

        public VerticalReorderingPanel()
        {
            _timer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromSeconds(0.8)
            };
            _timer.Tick += StartDragging;
        }

        public ICommand ReorderCommand
        {
            get => (ICommand)GetValue(ReorderCommandProperty);
            set => SetValue(ReorderCommandProperty, value);
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            // Preview events are used so that press and release are seen even when the child
            // handles them itself. The handlers are detached when a child leaves, so removed
            // children stop driving drags.
            if (visualAdded is FrameworkElement element)
            {
                element.PreviewMouseDown += OnElementMouseDown;
                element.MouseMove += OnElementMouseMove;
                element.PreviewMouseUp += OnElementMouseUp;
                element.LostMouseCapture += OnElementLostMouseCapture;
            }

            if (visualRemoved is FrameworkElement removedElement)
            {
                removedElement.PreviewMouseDown -= OnElementMouseDown;
                removedElement.MouseMove -= OnElementMouseMove;
                removedElement.PreviewMouseUp -= OnElementMouseUp;
                removedElement.LostMouseCapture -= OnElementLostMouseCapture;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var count = InternalChildren.Count;

            var totalWidth = 0.0;
            var totalHeight = 0.0;
            for (int i = 0; i < count; i++)
            {
                var child = InternalChildren[i];
                child.Measure(availableSize);

                var desiredSize = child.DesiredSize;
                totalHeight += desiredSize.Height;
                if (totalWidth < desiredSize.Width)
                {
                    totalWidth = desiredSize.Width;
                }
            }

            // Width is the widest child, or the available width when that is finite and larger.
            // Height is the sum of all child heights.
            return new Size(double.IsInfinity(availableSize.Width) ? totalWidth : Math.Max(totalWidth, availableSize.Width), totalHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var count = InternalChildren.Count;
            // The arrays are rebuilt on every arrange so their length always matches the current
            // child count used by the drag indexes.
            _offsets = new double[count];
            _heights = new double[count];
            _elements = new UIElement[count];

            var offset = 0.0;
            for (int i = 0; i < count; i++)
            {
                var child = InternalChildren[i];
                _offsets[i] = offset;
                _heights[i] = child.DesiredSize.Height;
                _elements[i] = child;

                // Each child gets the full panel width at its running offset.
                child.Arrange(new Rect(new Point(0, offset), new Size(finalSize.Width, child.DesiredSize.Height)));
                offset += child.DesiredSize.Height;
            }

            return finalSize;
        }

        private void OnElementMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button before the timer ticks cancels the press-and-hold. During a
            // drag, releasing capture raises LostMouseCapture right away, and the move is
            // committed there while _element is still set.
            _timer.Stop();
            if (_isMoving && _element != null)
            {
                _element.ReleaseMouseCapture();
            }
            _element = null;
            _isMoving = false;
        }

        private void OnElementLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Losing capture outside a drag only resets the state. Any loss of capture during a
            // drag commits the move, not only a button release.
            if (_element == null || !_isMoving)
            {
                _element = null;
                _isMoving = false;
                return;
            }

            // Restores the z-order raised when the drag started.
            Panel.SetZIndex(_element, 0);
            try
            {
                if (ReorderCommand != null)
                {
                    // With a command, the reordering is left to it. When the indexes are equal,
                    // the element is put back at its original top, because nothing else will
                    // re-arrange it.
                    ReorderCommand.Execute((_index, _newIndex));
                    if (_index == _newIndex)
                    {
                        _element.Arrange(new Rect(new Point(0, _offsets[_index]), new Size(ActualWidth, _element.ActualHeight)));
                    }
                }
                else
                {
                    if (IsItemsHost)
                    {
                        // Children generated for an ItemsControl are moved through its
                        // ItemsSource, and only when that source is a writable IList of variable
                        // size; otherwise nothing moves, and a new arrange puts the dragged child
                        // and the swapped neighbours back in their slots. For example, dragging
                        // index 0 to 2 in [A, B, C] removes A to give [B, C], then inserts it at 2
                        // to give [B, C, A].
                        if (FindItemsControl(this).ItemsSource is IList items && !items.IsReadOnly && !items.IsFixedSize)
                        {
                            var item = _element.DataContext;
                            items.RemoveAt(_index);
                            items.Insert(_newIndex, item);
                        }
                        else
                        {
                            InvalidateArrange();
                        }
                    }
                    else
                    {
                        // Moving the child in the panel's own collection triggers a new measure
                        // and arrange with the new order.
                        InternalChildren.RemoveAt(_index);
                        InternalChildren.Insert(_newIndex, _element);
                    }
                }
            }
            finally
            {
                // This runs in finally so the drag state is cleared even if the command throws.
                _element = null;
                _isMoving = false;
            }
        }

        private void OnElementMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMoving)
            {
                // Positions are in panel coordinates. The movement since the last event is added
                // to the element's top so it stays under the pointer.
                var point = e.GetPosition(this);
                var shift = point.Y - _point.Y;
                _offset += shift;
                // Only the neighbour in the direction of motion is checked, so each mouse event
                // performs at most one swap.
                if (shift < 0)
                {
                    SwapTop();
                }
                else
                {
                    SwapBottom();
                }
                // The element is arranged directly at its dragged top, outside ArrangeOverride, so
                // only it and the swapped neighbours move until the next layout pass.
                _element.Arrange(new Rect(new Point(0, _offset), new Size(ActualWidth, _element.ActualHeight)));
                _point = point;
            }
        }

        private void OnElementMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each press restarts the delay, and a press on another child replaces the pending
            // element.
            _timer.Stop();
            _element = sender as FrameworkElement;
            _timer.Start();
        }

        private void StartDragging(object sender, EventArgs e)
        {
            _timer.Stop();

            // Dragging starts only if the pointer is still over the pressed child and there is at
            // least one other child to swap with.
            if (_element == null || !_element.IsMouseOver || InternalChildren.Count < 2)
            {
                return;
            }

            if (_element.CaptureMouse() && _element != null)
            {
                // Puts the dragged element on top so it is drawn above the neighbours it passes.
                Panel.SetZIndex(_element, Int32.MaxValue);

                _point = Mouse.GetPosition(this);
                _index = InternalChildren.IndexOf(_element);
                _newIndex = _index;
                // The starting top comes from the last arrange.
                _offset = _offsets[_index];
                _isMoving = true;
            }
        }

        private void SwapTop()
        {
            if (_newIndex > 0)
            {
                var next = _newIndex - 1;
                var neighbourOffset = _offsets[next];
                var neighbourHeight = _heights[next];

                // Swaps once the dragged element's top rises above the midpoint of the slot above.
                // The neighbour moves down to sit just below the dragged element. For example,
                // with slot 0 at top 0 and height 20 and the dragged slot 1 at top 20 and height
                // 40, a top below 10 moves the neighbour to 40, leaving slot 0 at top 0 with
                // height 40 and slot 1 at top 40 with height 20.
                if (neighbourOffset + neighbourHeight * 0.5 > _offset)
                {
                    var height = _heights[_newIndex];
                    var newOffset = neighbourOffset + height;

                    _offsets[_newIndex] = newOffset;
                    _heights[_newIndex] = neighbourHeight;
                    _heights[next] = height;

                    var neighbour = _elements[next];
                    neighbour.Arrange(new Rect(new Point(0, newOffset), new Size(ActualWidth, neighbourHeight)));
                    _elements[_newIndex] = neighbour;
                    _elements[next] = _element;

                    _newIndex = next;
                }
            }
        }

        private void SwapBottom()
        {
            if (_newIndex < _elements.Length - 1)
            {
                var next = _newIndex + 1;
                var neighbourOffset = _offsets[next];
                var neighbourHeight = _heights[next];
                var height = _heights[_newIndex];

                // Swaps once the dragged element's bottom passes the midpoint of the slot below.
                // The neighbour moves up into the current slot's top, and the lower slot's top is
                // set so its bottom stays where the neighbour's bottom was. For example, with the
                // dragged slot 0 at top 0 and height 40 and slot 1 at top 40 and height 20, a top
                // past 10 moves the neighbour to top 0, and slot 1 becomes top 20 with height 40.
                if (neighbourOffset + neighbourHeight * 0.5 < _offset + height)
                {
                    _heights[_newIndex] = neighbourHeight;

                    var newOffset = neighbourOffset + neighbourHeight - height;
                    _offsets[next] = newOffset;
                    _heights[next] = height;

                    var neighbour = _elements[next];
                    neighbour.Arrange(new Rect(new Point(0, _offsets[_newIndex]), new Size(ActualWidth, neighbourHeight)));
                    _elements[_newIndex] = neighbour;
                    _elements[next] = _element;

                    _newIndex = next;
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree to the nearest ItemsControl ancestor; returns null if there is
        /// none.
        /// </summary>
        private static ItemsControl FindItemsControl(DependencyObject element)
        {
            for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is ItemsControl)
                {
                    return parent as ItemsControl;
                }
            }

            return null;
        }
    }
}
