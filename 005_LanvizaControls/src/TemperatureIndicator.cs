/*
 * Turns Temperature, a fraction between 0 and 1, into IndicatorRectangle, which the control
 * template can bind to draw the filled column of the thermometer. Each change of Temperature
 * clamps the value and recomputes the rectangle; nothing else sets it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    public class TemperatureIndicator : Control
    {
        public static readonly DependencyProperty TemperatureProperty;
        public static readonly DependencyProperty IndicatorRectangleProperty;

        public double Temperature
        {
            get => (double)GetValue(TemperatureProperty);
            set => SetValue(TemperatureProperty, value);
        }

        public Rect IndicatorRectangle
        {
            get => (Rect)GetValue(IndicatorRectangleProperty);
            set => SetValue(IndicatorRectangleProperty, value);
        }

        static TemperatureIndicator()
        {
            TemperatureProperty = DependencyProperty.Register(
                nameof(Temperature), typeof(double), typeof(TemperatureIndicator),
                new PropertyMetadata(0d, OnTemperatureChanged));

            // The default is the empty column: x 18, width 8 and zero height, with its top at 55,
            // the bottom of the fill area. This matches Temperature 0, because the change callback
            // does not run for the default value.
            IndicatorRectangleProperty = DependencyProperty.Register(
                nameof(IndicatorRectangle), typeof(Rect), typeof(TemperatureIndicator),
                new PropertyMetadata(new Rect(18, 55, 8, 0)));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TemperatureIndicator),
                new FrameworkPropertyMetadata(typeof(TemperatureIndicator)));
        }

        private static void OnTemperatureChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
            => ((TemperatureIndicator)o).SetTemperature((double)e.NewValue);

        /// <summary>
        /// Values outside 0 to 1 are clamped. The column grows upward and its bottom stays at 55.
        /// For example, 0.3 gives a top of 5 + 0.7 × 50 = 40 and a height of 15, and 1 fills from 5
        /// to 55.
        /// </summary>
        private void SetTemperature(double temperature)
        {
            if (temperature < 0)
            {
                temperature = 0;
            }

            if (temperature > 1)
            {
                temperature = 1;
            }

            IndicatorRectangle = new Rect(
                18,
                5 + (1 - temperature) * 50,
                8,
                temperature * 50);
        }
    }
}
