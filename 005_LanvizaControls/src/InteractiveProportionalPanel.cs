/*
 * Lets the user drag any child of a proportional panel by pressing and holding on it, then moving
 * the mouse. A press only arms a short timer. If the pointer is still over the pressed child when
 * the timer fires, the child captures the mouse and dragging starts. Each mouse move then turns
 * the pixel movement into a change of the child's fractional Position, limited to the panel's
 * bounds. Mouse up releases the capture, and losing the capture clears the shared drag state
 * (_element, _isMoving, _point).
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lanviza.Controls
{
    public class InteractiveProportionalPanel : ProportionalPanel
    {
        private readonly DispatcherTimer _timer;

        public InteractiveProportionalPanel()
        {
            // Create a timer that we'll arm to press-and-hold mouse down events before we initiate a drag.
            _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(30) };
            // Dragging starts only from this tick, so a press must last one interval without a
            // mouse up before anything moves.
            _timer.Tick += StartDragging;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            // Handlers are attached to each child as it joins the panel, so every child can be
            // dragged; the preview events reach the panel before the child's own bubbling mouse
            // handlers.
            if (visualAdded is FrameworkElement elementAdded)
            {
                elementAdded.PreviewMouseDown += OnElementMouseDown;
                elementAdded.MouseMove += OnElementMouseMove;
                elementAdded.PreviewMouseUp += OnElementMouseUp;
                elementAdded.LostMouseCapture += OnElementLostMouseCapture;
            }
            // Removed children are unsubscribed, so a child that leaves the panel no longer starts
            // or continues drags.
            if (visualRemoved is FrameworkElement elementRemoved)
            {
                elementRemoved.PreviewMouseDown -= OnElementMouseDown;
                elementRemoved.MouseMove -= OnElementMouseMove;
                elementRemoved.PreviewMouseUp -= OnElementMouseUp;
                elementRemoved.LostMouseCapture -= OnElementLostMouseCapture;
            }
        }

        private void OnElementMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Stopping the timer here turns a quick click into a plain click: the pending tick
            // never fires, so no drag begins.
            _timer.Stop();
            // Capture is released only when a drag really started; the release raises
            // LostMouseCapture, which clears the drag state.
            if (_isMoving)
            {
                _element.ReleaseMouseCapture();
            }
        }

        private void OnElementLostMouseCapture(object sender, MouseEventArgs e)
        {
            // The guard makes a second capture loss, or a loss with no drag in progress, a no-op.
            if (_element == null)
            {
                return;
            }
            _element = null;
            _isMoving = false;
        }

        private bool _isMoving;
        private void OnElementMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMoving)
            {
                var pos = e.GetPosition(this);
                var dif = pos - _point;
                var elementPosition = GetPosition(_element);
                // Pixel movement is divided by the panel size to get a fraction, then added to the
                // current Position; for example, with ActualWidth 200, X 0.3 and a 20 px move
                // right, the new X is 0.3 + 0.1 = 0.4.
                var xDifPercent = elementPosition.X + (dif.X / ActualWidth);
                var yDifPercent = elementPosition.Y + (dif.Y / ActualHeight);

                var origin = Origin;
                // Origin plus Position must stay within 0..1, so the element's anchor point never
                // leaves the panel; with Origin.X 0.5, X is held within -0.5..0.5.
                if (xDifPercent < 0 - origin.X) // Snap left
                {
                    xDifPercent = 0 - origin.X;
                }
                else if (xDifPercent > (1 - origin.X)) // Snap right
                {
                    xDifPercent = 1 - origin.X;
                }
                if (yDifPercent < 0 - origin.Y)
                {
                    yDifPercent = 0 - origin.Y;
                }
                else if (yDifPercent > (1 - origin.Y)) // Snap bottom
                {
                    yDifPercent = 1 - origin.Y;
                }
                SetPosition(_element, new Point(xDifPercent, yDifPercent));

                // Storing the latest pointer makes each move add only the step since the previous
                // event, not the total since the drag began.
                _point = pos;
            }
        }

        private void OnElementMouseDown(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
            // A sender that is not a FrameworkElement leaves _element null, and StartDragging then
            // does nothing.
            _element = sender as FrameworkElement;
            _timer.Start();
        }

        private FrameworkElement _element;
        private Point _point;
        private void StartDragging(object sender, EventArgs e)
        {
            _timer.Stop();
            // If the pointer left the element during the wait, the press is treated as not held
            // and no drag begins.
            if (_element == null || !_element.IsMouseOver)
            {
                return;
            }
            // CaptureMouse can fail; in that case _isMoving stays false and mouse moves are
            // ignored.
            if (_element.CaptureMouse() && _element != null)
            {
                _point = Mouse.GetPosition(this);
                _isMoving = true;
            }
        }
    }
}
