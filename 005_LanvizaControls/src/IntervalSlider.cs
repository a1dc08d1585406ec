/*
 * Selects a sub-range of a horizontal track as a pair of fractions between 0 and 1, moved by three
 * draggable thumbs. Every write to Interval passes through CoerceInterval, which clamps both ends
 * and puts them in order. The change callback then turns the result into three star lengths for
 * the left gap, the selected span and the right gap. Each drag handler converts the pixel movement
 * into a fraction of ActualWidth, adjusts one or both ends and writes Interval back, so all
 * positions flow through that single property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lanviza.Controls
{
    [TemplatePart(Name = LeftThumbName, Type = typeof(Thumb))]
    [TemplatePart(Name = RightThumbName, Type = typeof(Thumb))]
    [TemplatePart(Name = SliderThumbName, Type = typeof(Thumb))]
    public class IntervalSlider : Control
    {
        private const string LeftThumbName = "PART_LeftThumb";
        private const string RightThumbName = "PART_RightThumb";
        private const string SliderThumbName = "PART_SliderThumb";

        /// <summary>
        /// Null while the applied template lacks the part; that thumb then gets no drag handler.
        /// </summary>
        private Thumb _leftThumb;
        private Thumb _rightThumb;
        private Thumb _sliderThumb;

        /// <summary>
        /// Defaults to the whole track, (0, 1), and binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register(nameof(Interval), typeof((double Left, double Right)), typeof(IntervalSlider),
                new FrameworkPropertyMetadata((0.0, 1.0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIntervalChanged, CoerceInterval));

        public (double Left, double Right) Interval
        {
            get => ((double Left, double Right))GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }

        private static void OnIntervalChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((IntervalSlider)o).UpdatePositions((ValueTuple<double, double>)e.NewValue);
        }

        private static object CoerceInterval(DependencyObject o, object value)
        {
            var (left, right) = ((double left, double right))value;

            // Clamping and ordering here mean the change callback and UpdatePositions see 0 <=
            // left <= right <= 1. Example: (1.2, 0.3) clamps to (1.0, 0.3) and is returned as
            // (0.3, 1.0).
            left = Math.Max(0.0, Math.Min(1.0, left));
            right = Math.Max(0.0, Math.Min(1.0, right));

            return left <= right ? (left, right) : (right, left);
        }

        public static readonly DependencyProperty LeftThumbStyleProperty =
            DependencyProperty.Register(nameof(LeftThumbStyle), typeof(Style), typeof(IntervalSlider),
                new PropertyMetadata(null));
        public Style LeftThumbStyle
        {
            get => (Style)GetValue(LeftThumbStyleProperty);
            set => SetValue(LeftThumbStyleProperty, value);
        }

        public static readonly DependencyProperty RightThumbStyleProperty =
            DependencyProperty.Register(nameof(RightThumbStyle), typeof(Style), typeof(IntervalSlider),
                new PropertyMetadata(null));
        public Style RightThumbStyle
        {
            get => (Style)GetValue(RightThumbStyleProperty);
            set => SetValue(RightThumbStyleProperty, value);
        }

        public static readonly DependencyProperty MiddleThumbStyleProperty =
            DependencyProperty.Register(nameof(MiddleThumbStyle), typeof(Style), typeof(IntervalSlider),
                new PropertyMetadata(null));
        public Style MiddleThumbStyle
        {
            get => (Style)GetValue(MiddleThumbStyleProperty);
            set => SetValue(MiddleThumbStyleProperty, value);
        }

        /// <summary>
        /// The three defaults, 0*, 1* and 0*, match the default interval (0, 1), since
        /// UpdatePositions only runs when Interval changes.
        /// </summary>
        public static readonly DependencyProperty ComputedLeftColumnLengthProperty =
            DependencyProperty.Register(nameof(ComputedLeftColumnLength), typeof(GridLength),
                typeof(IntervalSlider), new PropertyMetadata(new GridLength(0.0, GridUnitType.Star)));

        public GridLength ComputedLeftColumnLength
        {
            get => (GridLength)GetValue(ComputedLeftColumnLengthProperty);
            set => SetValue(ComputedLeftColumnLengthProperty, value);
        }

        public static readonly DependencyProperty ComputedRightColumnLengthProperty =
            DependencyProperty.Register(nameof(ComputedRightColumnLength), typeof(GridLength),
                typeof(IntervalSlider), new PropertyMetadata(new GridLength(0.0, GridUnitType.Star)));

        public GridLength ComputedRightColumnLength
        {
            get => (GridLength)GetValue(ComputedRightColumnLengthProperty);
            set => SetValue(ComputedRightColumnLengthProperty, value);
        }

        public static readonly DependencyProperty ComputedMiddleColumnLengthProperty =
            DependencyProperty.Register(nameof(ComputedMiddleColumnLength), typeof(GridLength),
                typeof(IntervalSlider), new PropertyMetadata(new GridLength(1.0, GridUnitType.Star)));

        public GridLength ComputedMiddleColumnLength
        {
            get => (GridLength)GetValue(ComputedMiddleColumnLengthProperty);
            set => SetValue(ComputedMiddleColumnLengthProperty, value);
        }

        static IntervalSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntervalSlider),
                new FrameworkPropertyMetadata(typeof(IntervalSlider)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed from the previous parts first, so applying a new template does
            // not leave old thumbs wired to this control.
            if (_leftThumb != null)
            {
                _leftThumb.DragDelta -= OnLeftThumbDragDelta;
            }

            if (_rightThumb != null)
            {
                _rightThumb.DragDelta -= OnRightThumbDragDelta;
            }

            if (_sliderThumb != null)
            {
                _sliderThumb.DragDelta -= OnSliderThumbDragDelta;
            }

            _leftThumb = GetTemplateChild(LeftThumbName) as Thumb;
            _rightThumb = GetTemplateChild(RightThumbName) as Thumb;
            _sliderThumb = GetTemplateChild(SliderThumbName) as Thumb;

            if (_leftThumb != null)
            {
                _leftThumb.DragDelta += OnLeftThumbDragDelta;
            }

            if (_rightThumb != null)
            {
                _rightThumb.DragDelta += OnRightThumbDragDelta;
            }

            if (_sliderThumb != null)
            {
                _sliderThumb.DragDelta += OnSliderThumbDragDelta;
            }
        }

        private void OnSliderThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var (left, right) = Interval;

            // Dividing by ActualWidth turns pixels into a fraction of the track, so a 30-pixel
            // drag on a 300-pixel control moves by 0.1.
            var horizontalChange = e.HorizontalChange / ActualWidth;

            // Both ends move by the same amount, and the change is trimmed so neither leaves 0..1
            // and the span keeps its width. Example: (0.7, 0.9) dragged by 0.2 would reach 1.1 on
            // the right, so the change becomes 0.1 and gives (0.8, 1.0).
            if (left + horizontalChange < 0)
            {
                horizontalChange = -left;
            }
            if(right + horizontalChange > 1)
            {
                horizontalChange = 1 - right;
            }

            Interval = (left + horizontalChange, right + horizontalChange);
        }

        private void OnRightThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var (left, right) = Interval;
            right += e.HorizontalChange / ActualWidth;
            // Stopping at left keeps the thumb from crossing over; without it, coercion would swap
            // the ends instead. The upper bound 1 is left to CoerceInterval.
            if (right < left)
            {
                right = left;
            }
            Interval = (left, right);
        }

        private void OnLeftThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var (left, right) = Interval;
            left += e.HorizontalChange / ActualWidth;
            // Stopping at right keeps the left thumb from passing the right one; the lower bound 0
            // is left to CoerceInterval.
            if (left > right)
            {
                left = right;
            }
            Interval = (left, right);
        }

        private void UpdatePositions((double Left, double Right) interval)
        {
            var (left, right) = interval;

            // The three star lengths add up to 1, so they split space in proportion to the left
            // gap, the span and the right gap. Example: (0.2, 0.7) gives 0.2*, 0.5* and 0.3*.
            ComputedLeftColumnLength = new GridLength(left, GridUnitType.Star);
            ComputedMiddleColumnLength = new GridLength(right - left, GridUnitType.Star);
            ComputedRightColumnLength = new GridLength(1.0 - right, GridUnitType.Star);
        }
    }
}
