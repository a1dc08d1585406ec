/*
 * Hosts a single image in a scroll viewer and applies a zoom factor measured against the
 * fit-to-view zoom, keeping a chosen point fixed while the extent changes. Wheel, plus/minus keys
 * and manipulation gestures all route through SetZoom. SetZoom sets Zoom, which writes Scale, and
 * then scrolls so the anchor point stays put. OnScrollChanged records the viewport centre as a
 * fraction of the extent, and OnSizeChanged uses that fraction to restore the centre after a
 * refit. Every change raises PropertyChanged for the derived bounds, and handler exceptions are
 * forwarded to ErrorOccured rather than thrown.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lanviza.UI.Controls
{
    public partial class ImageViewerControl: ScrollViewer, INotifyPropertyChanged
    {
        #region Dependency Properties
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source",
            typeof (ImageSource), typeof (ImageViewerControl), new PropertyMetadata(null, OnSourceChanged));

        public ImageSource Source
        {
            get { return (ImageSource) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty PanMouseButtonProperty = DependencyProperty.Register("PanMouseButton",
            typeof(MouseButton), typeof(ImageViewerControl), new PropertyMetadata(MouseButton.Left));

        public MouseButton PanMouseButton
        {
            get { return (MouseButton)GetValue(PanMouseButtonProperty); }
            set { SetValue(PanMouseButtonProperty, value); }
        }

        public static readonly DependencyProperty MaxZoomProperty = DependencyProperty.Register("MaxZoom",
            typeof(double), typeof(ImageViewerControl), new PropertyMetadata(5.0));

        public double MaxZoom
        {
            get { return (double)GetValue(MaxZoomProperty); }
            set { SetValue(MaxZoomProperty, value); }
        }

        /// <summary>
        /// Scale receives every value written to Zoom.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale",
            typeof(double), typeof(ImageViewerControl), new PropertyMetadata(1.0));

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        #endregion Dependency Properties

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action BeforeManipulationStarted;
        public event Action<string, Exception> ErrorOccured;

        /// <summary>
        /// Multiplier on top of the fit-to-view zoom; 1 means the whole image fits, and SetZoom
        /// never lets it go below 1 unless MaxZoom is below the fit zoom itself.
        /// </summary>
        public double RelativeZoom { get; private set; } = 1;

        /// <summary>
        /// Absolute scale factor of the image; before an image has a size it reads as 1 and writes
        /// are ignored.
        /// </summary>
        public double Zoom {
            get { return IsImageLoaded ? _zoom : 1; }
            set
            {
                if (!IsImageLoaded)
                    return;

                _zoom = value;
                RaisePropertyChanged(nameof(Zoom));

                Scale = value;
                NotifyImageBounds();
            }
        }

        public bool IsImageLoaded =>
            ImageHeight > 0 && ImageWidth > 0;

        private double _startZoom;

        /// <summary>
        /// Viewport centre as a fraction of the extent, starting at the middle; OnSizeChanged uses
        /// it to keep the same image point centred.
        /// </summary>
        private double _relativeHScroll = 0.5;

        private double _relativeVScroll = 0.5;

        private double _zoom = 1.0;

        private double? _rotatedImageWidth = null;

        private double? _rotatedImageHeight = null;

        /// <summary>
        /// Ширина изображения, учитывающая поворот
        /// </summary>
        public double ImageWidth =>
            _rotatedImageWidth ?? Image.ActualWidth;

        /// <summary>
        /// Высота изображения, учитывающая поворот
        /// </summary>
        public double ImageHeight =>
            _rotatedImageHeight ?? Image.ActualHeight;

        /// <summary>
        /// Left edge of the image in viewport coordinates: it is minus the scroll offset when the
        /// image is at least as wide as the view, otherwise the image is centred, e.g. view 800,
        /// extent 640 gives 80.
        /// </summary>
        public double ImageX
        {
            get { return ExtentWidth >= ActualWidth ? -OffsetX : (ActualWidth - ExtentWidth) / 2; }
        }

        public double ImageY
        {
            get { return ExtentHeight >= ActualHeight ? -OffsetY : (ActualHeight - ExtentHeight) / 2; }
        }

        public double ZoomedImageWidth { get { return (_zoom) * ImageWidth; } }
        public double ZoomedImageHeight { get { return (_zoom) * ImageHeight; } }

        /// <summary>
        /// Centre of the image in viewport coordinates, following the same scrolled-or-centred
        /// split as ImageX and ImageY.
        /// </summary>
        public double CenterX { get { return ExtentWidth >= ActualWidth ? ImageWidth * Zoom / 2 - OffsetX : ActualWidth / 2; } }
        public double CenterY { get { return ExtentHeight >= ActualHeight ? ImageHeight * Zoom / 2 - OffsetY : ActualHeight / 2; } }

        public double OffsetX { get { return ContentHorizontalOffset; } }
        public double OffsetY { get { return ContentVerticalOffset; } }

        /// <summary>
        /// Делегат обновления свойства
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Exceptions from subscribers are caught here so that a failing binding cannot break
            // zoom or scroll handling.
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception e) { ErrorOccured?.Invoke("RaisePropertyChanged failed", e); }
        }

        private void OnImageSizeChanged(object sender, SizeChangedEventArgs args)
        {
            try
            {
                // Changes of 1 pixel or less are ignored, so sub-pixel layout jitter does not
                // reset a user's zoom.
                if (Math.Abs(args.PreviousSize.Width - args.NewSize.Width) > 1 || Math.Abs(args.PreviousSize.Height - args.NewSize.Height) > 1)
                {
                    // A new image size goes back to fit-to-view, and the listed properties are
                    // raised because they all depend on the image size.
                    ResetZoom();
                    RaisePropertyChanged(nameof(Zoom));
                    RaisePropertyChanged(nameof(IsImageLoaded));
                    RaisePropertyChanged(nameof(ImageWidth));
                    RaisePropertyChanged(nameof(ImageHeight));
                    NotifyImageBounds();
                }
            }
            catch (Exception e) { ErrorOccured?.Invoke("OnImageSizeChanged failed", e); }
        }

        /// <summary>
        /// Raised after any zoom or scroll change, because every listed value derives from the
        /// offsets, the extent or Zoom.
        /// </summary>
        private void NotifyImageBounds()
        {
            RaisePropertyChanged(nameof(ImageX));
            RaisePropertyChanged(nameof(ImageY));
            RaisePropertyChanged(nameof(ZoomedImageWidth));
            RaisePropertyChanged(nameof(ZoomedImageHeight));
            RaisePropertyChanged(nameof(CenterX));
            RaisePropertyChanged(nameof(CenterY));
            RaisePropertyChanged(nameof(OffsetX));
            RaisePropertyChanged(nameof(OffsetY));
            RaisePropertyChanged(nameof(ExtentWidth));
            RaisePropertyChanged(nameof(ExtentHeight));
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // The fit zoom is recomputed for the new viewport first, so that the scroll below
                // uses the updated _zoom.
                UpdateZoom();

                // Puts the remembered relative centre back into the middle of the new viewport,
                // e.g. width 1000, zoom 2, fraction 0.25 and new width 800 give offset 500 - 400 =
                // 100.
                Control.ScrollToHorizontalOffset(ImageWidth * _zoom * _relativeHScroll - e.NewSize.Width / 2);
                Control.ScrollToVerticalOffset(ImageHeight * _zoom * _relativeVScroll - e.NewSize.Height / 2);
            }
            catch (Exception ex) { ErrorOccured?.Invoke("OnSizeChanged failed", ex); }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // The guard skips the division while there is no extent yet, e.g. offset 200,
                // viewport 400, extent 1600 give (200 + 200) / 1600 = 0.25.
                if (e.ExtentWidth > 0)
                    _relativeHScroll = (e.HorizontalOffset + e.ViewportWidth / 2) / e.ExtentWidth;

                if (e.ExtentHeight > 0)
                    _relativeVScroll = (e.VerticalOffset + e.ViewportHeight / 2) / e.ExtentHeight;
                NotifyImageBounds();
            }
            catch (Exception ex) { ErrorOccured?.Invoke("OnScrollChanged failed", ex); }
        }

        /// <summary>
        /// Колебание колеса мыши: изменение масштаба с сохранением точки под курсором
        /// </summary>
        public void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                if (!IsImageLoaded)
                    return;

                var point = e.GetPosition(Control);

                // One standard notch of 120 multiplies the zoom by 1.1 and -120 by 0.9.
                var newZoom = RelativeZoom * (1.0 + e.Delta / 1200.0);

                SetZoom(point, newZoom, new Vector());

                // Marking the preview event handled stops the ScrollViewer from also scrolling on
                // the wheel.
                e.Handled = true;
            }
            catch (Exception ex) { ErrorOccured?.Invoke("OnMouseWheel failed", ex); }
        }

        public void ResetZoom()
        {
            RelativeZoom = 1;
            UpdateZoom();
        }

        /// <summary>
        /// Расчет масштаба <see cref="Zoom"/>
        /// </summary>
        private void UpdateZoom()
        {
            // Fit zoom is the smaller of the width and height ratios, using the floored view size
            // over the ceiled image size so the fitted image does not exceed the view; e.g. view
            // 800x600 and image 1000x500 give min(0.8, 1.2) = 0.8, times RelativeZoom.
            Zoom = this.ActualWidth == 0 || ImageWidth == 0 || this.ActualHeight == 0 || ImageHeight == 0 ? 1 :
                Math.Min(Math.Floor(this.ActualWidth) / Math.Ceiling(ImageWidth), Math.Floor(this.ActualHeight) / Math.Ceiling(ImageHeight)) * RelativeZoom;
        }

        private void SetZoom(Point point, double newZoom, Vector offset)
        {
            if (!IsImageLoaded)
                return;

            // Zooming out past fit-to-view is clamped to the fit.
            if (newZoom < 1)
                newZoom = 1;

            var allowableZoom = Math.Min(ActualWidth / ImageWidth, ActualHeight / ImageHeight);
            // Caps the absolute zoom at MaxZoom, e.g. fit 0.8 with MaxZoom 5 limits the multiplier
            // to 6.25.
            if (allowableZoom * newZoom > MaxZoom)
                newZoom = MaxZoom / allowableZoom;

            // RelativeZoom is stored after the MaxZoom cap, so it is the factor actually applied
            // and the next zoom step or refit starts from it.
            RelativeZoom = newZoom;

            var zoom = allowableZoom * newZoom; // extent zoom

            var oldComboZoom = Zoom;
            // Ratio of new to old absolute zoom, used to scale the anchor's content position.
            var zoomDelta = zoom / oldComboZoom;

            var xrelative = (point.X + Control.HorizontalOffset) / ImageWidth;
            var yrelative = (point.Y + Control.VerticalOffset) / ImageHeight;

            Zoom = zoom;

            // Keeps the content point under the anchor fixed: with anchor 100, offset 200 and
            // delta 2, content point 300 moves to 600, and offset 500 puts it back at 100; offset
            // shifts the result for panning, so with delta 1 only the translation moves the view.
            Control.ScrollToHorizontalOffset(xrelative * (ImageWidth * zoomDelta) - point.X - offset.X);
            Control.ScrollToVerticalOffset(yrelative * (ImageHeight * zoomDelta) - point.Y - offset.Y);
        }

        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            try
            {
                Focus();

                // Raised before the image check, so subscribers are notified even when no image is
                // shown.
                BeforeManipulationStarted?.Invoke();

                if (!IsImageLoaded)
                    return;

                // Gesture scale is cumulative from the start, so the relative zoom at the start is
                // saved as its base.
                _startZoom = RelativeZoom;
                e.Handled = true;
            }
            catch (Exception ex) { ErrorOccured?.Invoke("OnManipulationStarted failed", ex); }
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            try
            {
                if (!IsImageLoaded)
                    return;

                // If any mouse button is down, only the PanMouseButton may drive the gesture, and
                // any value other than Left is checked against the right button; with no mouse
                // button down, such as touch, the gesture always applies.
                if ((Mouse.LeftButton != MouseButtonState.Released || Mouse.RightButton != MouseButtonState.Released ?
                PanMouseButton == MouseButton.Left ? Mouse.LeftButton : Mouse.RightButton : MouseButtonState.Pressed) == MouseButtonState.Pressed)
                {
                    SetZoom(e.ManipulationOrigin, _startZoom * e.CumulativeManipulation.Scale.X, e.DeltaManipulation.Translation);
                }
            }
            catch (Exception ex) { ErrorOccured?.Invoke("OnManipulationDelta failed", ex); }
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            try
            {
                if (!IsImageLoaded)
                    return;

                // Stores the final zoom as the base for the next gesture.
                _startZoom = RelativeZoom;
                e.Handled = true;
            }
            catch (Exception ex) { ErrorOccured?.Invoke("OnManipulationCompleted failed", ex); }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsImageLoaded)
                return;

            // Only the main-keyboard plus and minus keys zoom, by 10% per press around the
            // viewport centre.
            if (e.Key != Key.OemPlus && e.Key != Key.OemMinus)
                return;

            var newZoom = RelativeZoom * (e.Key == Key.OemPlus ? 1.1 : 0.9);

            var point = new Point(ActualWidth / 2, ActualHeight / 2);

            SetZoom(point, newZoom, new Vector());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // фокус с клавитуры
            Focusable = true;
            // KeyDown is raised only while the control has keyboard focus, so it takes focus as
            // soon as it loads.
            Keyboard.Focus(this);
        }
    }
}
