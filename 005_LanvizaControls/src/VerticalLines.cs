/*
 * Draws a bar chart as vertical lines, one per entry in Heights, scaled so the largest value
 * reaches the element's full height. Every property is registered with AffectsRender, so setting
 * any of them, or a change in render size, makes OnRender run again. Assigning a new array
 * triggers a redraw, but changing values inside the same array raises no property change.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Lanviza.Controls
{
    public class VerticalLines : FrameworkElement
    {
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            nameof(LineColor), typeof(Brush), typeof(VerticalLines),
            new FrameworkPropertyMetadata(Brushes.Olive, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            nameof(LineWidth), typeof(double), typeof(VerticalLines),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SpaceProperty = DependencyProperty.Register(
            nameof(Space), typeof(double), typeof(VerticalLines),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HeightsProperty = DependencyProperty.Register(
            nameof(Heights), typeof(double[]), typeof(VerticalLines),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush LineColor
        {
            get => (Brush)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        public double LineWidth
        {
            get => (double)GetValue(LineWidthProperty);
            set => SetValue(LineWidthProperty, value);
        }

        public double Space
        {
            get => (double)GetValue(SpaceProperty);
            set => SetValue(SpaceProperty, value);
        }

        public double[] Heights
        {
            get => (double[])GetValue(HeightsProperty);
            set => SetValue(HeightsProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var margin = Space;

            var lineWidth = LineWidth;

            var heights = Heights;
            var actualSize = RenderSize;

            // Nothing is drawn for null or empty Heights, or before the element has a size.
            if (heights == null || heights.Length == 0 || actualSize.IsEmpty)
            {
                return;
            }

            // Each line is scaled relative to the largest value, so the largest line always spans
            // the full height.
            var maxHeight = heights.Max();

            // The pen is rebuilt on every render from the current LineColor and LineWidth.
            var pen = new Pen(LineColor, lineWidth);

            for (int i = 0; i < heights.Length; i++)
            {
                var x = i * (margin + lineWidth) + margin + lineWidth / 2;
                // Lines start at the bottom edge and rise by Height × value / max. For example, a
                // height of 100 with value 3 and max 6 puts the top at y = 50.
                drawingContext.DrawLine(
                    pen,
                    new Point(x, actualSize.Height),
                    new Point(x, actualSize.Height - actualSize.Height * heights[i] / maxHeight));
            }
        }
    }
}
