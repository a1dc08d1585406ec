/*
 * Collapses its content to zero size when the content would need more room along the axis opposite
 * Orientation than the layout offers, and arranges it only within that measured size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanviza.Controls
{
    // this control hides the content if the allocated space is not sufficient
    public class HideIfNoSpace : ContentControl
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                nameof(Orientation),
                typeof(Orientation),
                typeof(HideIfNoSpace),
                new PropertyMetadata(Orientation.Horizontal)
            );

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (VisualChildrenCount == 0)
            {
                return new Size(0.0, 0.0);
            }

            // Horizontal frees the height and Vertical frees the width, keeping the other side as
            // given.
            var infiniteConstraint = constraint;
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    infiniteConstraint = new Size(constraint.Width, double.PositiveInfinity);
                    break;
                case Orientation.Vertical:
                    infiniteConstraint = new Size(double.PositiveInfinity, constraint.Height);
                    break;
            }

            // The real constraint is measured last so the child's final measurement matches the
            // space it will be arranged in. Example: horizontal, constraint 100 by 20, content
            // wanting 40 high reports at most 20 here, so 40 > 20 and the result is 0 by 0.
            var infiniteMeasured = base.MeasureOverride(infiniteConstraint);
            var measured = base.MeasureOverride(constraint);

            var requiredSize = measured;
            if (infiniteMeasured.Height > measured.Height || infiniteMeasured.Width > measured.Width)
            {
                requiredSize = new Size(0.0, 0.0);
            }

            return requiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Arranging within DesiredSize rather than the offered bounds gives hidden content no
            // space.
            return base.ArrangeOverride(DesiredSize);
        }
    }
}
