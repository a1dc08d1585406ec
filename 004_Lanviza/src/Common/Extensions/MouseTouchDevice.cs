using System.Windows;
using System.Windows.Input;

namespace Lanviza.Common.Extensions
{
    /// <summary>
    /// Turns a mouse drag on an element into a touch, so the element's manipulation events (pan
    /// and zoom) also follow the mouse. Either the left or the right button drives the touch; the
    /// manipulation handlers decide which one they accept.
    /// </summary>
    public class MouseTouchDevice : TouchDevice
    {
        private static MouseTouchDevice _device;

        private TouchAction _action;

        private MouseTouchDevice(int id) : base(id)
        {
        }

        public static void Subscribe(UIElement element)
        {
            element.IsManipulationEnabled = true;
            // The manipulation is measured in the element's logical parent (such as the ScrollViewer
            // that zooms and scrolls it), whose coordinates stay put while the element moves.
            element.ManipulationStarting += (s, e) => e.ManipulationContainer = (IInputElement)LogicalTreeHelper.GetParent(element);
            element.MouseDown += OnMouseDown;
            element.MouseMove += OnMouseMove;
            element.MouseUp += OnMouseUp;
            element.LostMouseCapture += (s, e) => Release((UIElement)s);
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_device != null || (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right))
                return;

            var element = (UIElement)sender;
            _device = new MouseTouchDevice(e.MouseDevice.GetHashCode());
            _device.SetActiveSource(PresentationSource.FromVisual(element));
            _device._action = TouchAction.Down;
            _device.Activate();
            _device.ReportDown();
            element.CaptureMouse();
            e.Handled = true;
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_device == null)
                return;

            _device._action = TouchAction.Move;
            _device.ReportMove();
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs e) => Release((UIElement)sender);

        private static void Release(UIElement element)
        {
            var device = _device;
            if (device == null)
                return;

            _device = null;
            device._action = TouchAction.Up;
            device.ReportUp();
            device.Deactivate();
            element.ReleaseMouseCapture();
        }

        public override TouchPoint GetTouchPoint(IInputElement relativeTo)
        {
            var position = Mouse.GetPosition(relativeTo);
            return new TouchPoint(this, position, new Rect(position, new Size(1, 1)), _action);
        }

        public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
        {
            return new TouchPointCollection { GetTouchPoint(relativeTo) };
        }
    }
}
