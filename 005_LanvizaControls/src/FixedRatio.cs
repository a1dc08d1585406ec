/*
 * Sizes its content to the largest box of the given width-to-height ratio that fits the space
 * offered, in both the measure and the arrange pass.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    public class FixedRatio : ContentControl
    {
        public static readonly DependencyProperty WidthToHeightRatioProperty =
            DependencyProperty.Register("WidthToHeightRatio",
                                        typeof(double),
                                        typeof(FixedRatio),
                                        new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double WidthToHeightRatio
        {
            get { return (double)GetValue(WidthToHeightRatioProperty); }
            set { SetValue(WidthToHeightRatioProperty, value); }
        }

        /// <summary>
        /// When either constraint is infinite, NaN or zero, no ratio box can be fitted, so the
        /// content is measured normally and its own desired size is returned.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var widthConstrain = constraint.Width;
            var heightConstrain = constraint.Height;

            var widthConstrainIsValid = !double.IsInfinity(widthConstrain) && !double.IsNaN(widthConstrain) && widthConstrain != 0;
            var heightConstrainIsValid = !double.IsInfinity(heightConstrain) && !double.IsNaN(heightConstrain) && heightConstrain != 0;

            if (widthConstrainIsValid && heightConstrainIsValid)
            {
                var newSize = GetFixedRatioSize(widthConstrain, heightConstrain, WidthToHeightRatio);
                // The content's desired size is ignored here; the control always asks for the full
                // ratio box.
                base.MeasureOverride(newSize);
                
                return newSize;
            }

            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size constraint)
        {
            var newSize = GetFixedRatioSize(constraint.Width, constraint.Height, WidthToHeightRatio);

            base.ArrangeOverride(newSize);
            return newSize;
        }

        /// <summary>
        /// Fits by the tighter side. With ratio 2 and 300 by 100 offered, 300 &lt;= 200 fails, so
        /// the result is 200 by 100; with 100 by 100 offered, the result is 100 by 50. A ratio of 0
        /// returns the offered size unchanged.
        /// </summary>
        private static Size GetFixedRatioSize(double width, double height, double widthToHeightRatio)
        {
            return widthToHeightRatio == 0
                       ? new Size(width, height)
                       : (width <= height * widthToHeightRatio)
                           ? new Size(width, width / widthToHeightRatio)
                           : new Size(height * widthToHeightRatio, height);
        }
    }
}
