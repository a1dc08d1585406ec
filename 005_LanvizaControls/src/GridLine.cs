/*
 * Draws evenly spaced horizontal and vertical lines across its own render area with one pen. Each
 * of its four properties is registered with AffectsRender, so a change to any of them redraws it.
 */
using System.Windows;
using System.Windows.Media;

namespace Lanviza.Controls
{
    public class GridLine : FrameworkElement
    {
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor",
            typeof(Brush),
            typeof(GridLine),
            new FrameworkPropertyMetadata(
                Brushes.Black,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush LineColor
        {
            get { return (Brush) GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }


        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth",
            typeof(double),
            typeof(GridLine),
            new FrameworkPropertyMetadata(
                1.0,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public double LineWidth
        {
            get { return (double) GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }


        public static readonly DependencyProperty VerticalLinesProperty = DependencyProperty.Register(
            "VerticalLines",
            typeof(int),
            typeof(GridLine),
            new FrameworkPropertyMetadata(
                2,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public int VerticalLines
        {
            get { return (int) GetValue(VerticalLinesProperty); }
            set { SetValue(VerticalLinesProperty, value); }
        }


        public static readonly DependencyProperty HorizontalLinesProperty = DependencyProperty.Register(
            "HorizontalLines",
            typeof(int),
            typeof(GridLine),
            new FrameworkPropertyMetadata(
                2,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public int HorizontalLines
        {
            get { return (int) GetValue(HorizontalLinesProperty); }
            set { SetValue(HorizontalLinesProperty, value); }
        }
        
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var parentSize = RenderSize;

            int horizontalLineCount = HorizontalLines;
            int verticalLineCount = VerticalLines;

            // The pen is built on every render from the current color and width.
            var pen = new Pen(LineColor, LineWidth);

            // The counts cross over. HorizontalLines divides the width and so sets how many
            // vertical strokes are drawn, while VerticalLines divides the height and sets the
            // horizontal strokes. A count n gives n + 1 equal gaps: a width of 300 with
            // HorizontalLines 2 gives a step of 100 and strokes at 100 and 200.
            double xStep = parentSize.Width / (horizontalLineCount + 1);
            double yStep = parentSize.Height / (verticalLineCount + 1);

            // Both loops start one step in and stop before the far edge, so no line is drawn on
            // the border. A count of 0 makes the step equal the full size and draws nothing, and
            // so does a zero-sized area.
            for (double y = yStep; y < parentSize.Height; y += yStep)
            {
                drawingContext.DrawLine(pen, new Point(0, y), new Point(parentSize.Width, y));
            }

            for (double x = xStep; x < parentSize.Width; x += xStep)
            {
                drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, parentSize.Height));
            }
        }
    }
}
