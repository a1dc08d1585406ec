/*
 * Turns a Level fraction into three Visibility properties that the control template can bind to
 * the low, medium and high signal bars. Each change of Level clamps the value to 0 to 1 and sets
 * all three properties together. The bars therefore always show a cumulative step: none, low, low
 * plus medium, or all three. Nothing else writes these properties, so a template that binds them
 * stays in step with Level.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    public class WifiIndicator : Control
    {
        public static readonly DependencyProperty LevelProperty;
        public static readonly DependencyProperty LowLevelVisibilityProperty;
        public static readonly DependencyProperty MediumLevelVisibilityProperty;
        public static readonly DependencyProperty HighLevelVisibilityProperty;

        public double Level
        {
            get => (double)GetValue(LevelProperty);
            set => SetValue(LevelProperty, value);
        }

        public Visibility LowLevelVisibility
        {
            get => (Visibility)GetValue(LowLevelVisibilityProperty);
            set => SetValue(LowLevelVisibilityProperty, value);
        }

        public Visibility MediumLevelVisibility
        {
            get => (Visibility)GetValue(MediumLevelVisibilityProperty);
            set => SetValue(MediumLevelVisibilityProperty, value);
        }

        public Visibility HighLevelVisibility
        {
            get => (Visibility)GetValue(HighLevelVisibilityProperty);
            set => SetValue(HighLevelVisibilityProperty, value);
        }

        static WifiIndicator()
        {
            LevelProperty = DependencyProperty.Register(
                nameof(Level), typeof(double), typeof(WifiIndicator),
                new PropertyMetadata(0d, OnLevelChanged));

            // All bars start collapsed, which matches the default Level of 0, because the change
            // callback runs only when the value actually changes.
            LowLevelVisibilityProperty = DependencyProperty.Register(
                nameof(LowLevelVisibility), typeof(Visibility), typeof(WifiIndicator),
                new PropertyMetadata(Visibility.Collapsed));

            MediumLevelVisibilityProperty = DependencyProperty.Register(
                nameof(MediumLevelVisibility), typeof(Visibility), typeof(WifiIndicator),
                new PropertyMetadata(Visibility.Collapsed));

            HighLevelVisibilityProperty = DependencyProperty.Register(
                nameof(HighLevelVisibility), typeof(Visibility), typeof(WifiIndicator),
                new PropertyMetadata(Visibility.Collapsed));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WifiIndicator),
                new FrameworkPropertyMetadata(typeof(WifiIndicator)));
        }

        private static void OnLevelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
            => ((WifiIndicator)o).SetLevel((double)e.NewValue);

        /// <summary>
        /// Clamping means a negative Level behaves like 0 and anything above 1 behaves like 1, so
        /// every value falls into one of the four branches below.
        /// </summary>
        private void SetLevel(double level)
        {
            if (level < 0)
            {
                level = 0;
            }

            if (level > 1)
            {
                level = 1;
            }

            // The thresholds are quarters, with an inclusive lower bound. For example, 0.2 shows
            // no bars, 0.25 shows low, 0.5 shows low and medium, and 0.75 or more, including
            // clamped values above 1, shows all three.
            if (level < 0.25)
            {
                LowLevelVisibility = Visibility.Collapsed;
                MediumLevelVisibility = Visibility.Collapsed;
                HighLevelVisibility = Visibility.Collapsed;
            }
            else if (level < 0.5)
            {
                LowLevelVisibility = Visibility.Visible;
                MediumLevelVisibility = Visibility.Collapsed;
                HighLevelVisibility = Visibility.Collapsed;
            }
            else if (level < 0.75)
            {
                LowLevelVisibility = Visibility.Visible;
                MediumLevelVisibility = Visibility.Visible;
                HighLevelVisibility = Visibility.Collapsed;
            }
            else
            {
                LowLevelVisibility = Visibility.Visible;
                MediumLevelVisibility = Visibility.Visible;
                HighLevelVisibility = Visibility.Visible;
            }
        }
    }
}
