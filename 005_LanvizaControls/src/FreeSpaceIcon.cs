/*
 * Turns a free-space value and a threshold into the IsCritical flag. Whenever either input
 * changes, its callback recomputes the flag from the new value and the current value of the other
 * input. With the defaults, 1.0 against 0.25, the flag starts false, which matches its own
 * default, since callbacks do not run for default values.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    public class FreeSpaceIcon : Control
    {
        public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register(
                "FreeSpace",
                typeof(double),
                typeof(FreeSpaceIcon),
                new PropertyMetadata(1.0, OnFreeSpaceChanged));

        /// <summary>
        /// The comparison is strict: free space equal to the threshold is not critical, while 0.2
        /// against the default 0.25 is.
        /// </summary>
        public static readonly DependencyProperty CriticalThresholdProperty =
            DependencyProperty.Register(
                "CriticalThreshold",
                typeof(double),
                typeof(FreeSpaceIcon),
                new PropertyMetadata(0.25, OnCriticalThresholdChanged));

        /// <summary>
        /// Rewritten on every change to FreeSpace or CriticalThreshold, so a value set directly
        /// lasts only until the next such change.
        /// </summary>
        public static readonly DependencyProperty IsCriticalProperty =
            DependencyProperty.Register(
                "IsCritical",
                typeof(bool),
                typeof(FreeSpaceIcon),
                new PropertyMetadata(false));

        public double FreeSpace
        {
            get { return (double) GetValue(FreeSpaceProperty); }
            set { SetValue(FreeSpaceProperty, value); }
        }

        public double CriticalThreshold
        {
            get { return (double) GetValue(CriticalThresholdProperty); }
            set { SetValue(CriticalThresholdProperty, value); }
        }

        public bool IsCritical
        {
            get { return (bool) GetValue(IsCriticalProperty); }
            set { SetValue(IsCriticalProperty, value); }
        }

        static FreeSpaceIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FreeSpaceIcon),
                new FrameworkPropertyMetadata(typeof(FreeSpaceIcon)));
        }

        private static void OnFreeSpaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FreeSpaceIcon) d).UpdateFreeSpace((double) e.NewValue);
        }

        private static void OnCriticalThresholdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FreeSpaceIcon) d).UpdateThreshold((double) e.NewValue);
        }

        /// <summary>
        /// A NaN on either side makes the comparison false, so IsCritical becomes false.
        /// </summary>
        private void Update(double freeSpace, double threshold)
        {
            IsCritical = freeSpace < threshold;
        }

        private void UpdateFreeSpace(double freeSpace)
        {
            Update(freeSpace, CriticalThreshold);
        }

        private void UpdateThreshold(double threshold)
        {
            Update(FreeSpace, threshold);
        }
    }
}
