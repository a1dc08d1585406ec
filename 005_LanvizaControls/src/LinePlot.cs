/*
 * Draws Points as one open polyline that fills the control's render size. The x and y ranges come
 * from the data itself, so the lowest and highest values touch the edges. The y axis is flipped,
 * which puts larger values higher on screen. Line width and brush come from dependency properties,
 * and every property is registered with AffectsRender, so any change redraws the plot.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lanviza.Common;

namespace Lanviza.Controls
{
    public class LinePlot : FrameworkElement
    {
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(IList<Point>), typeof(LinePlot),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public IList<Point> Points
        {
            get { return (IList<Point>)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(LinePlot),
                                        new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Brush), typeof(LinePlot),
                                        new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush LineColor
        {
            get { return (Brush)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var points = Points;
            var width = RenderSize.Width;
            var height = RenderSize.Height;
            // With no points, or with zero width or height, nothing is drawn.
            if (points == null || points.Count == 0 || width == 0 || height == 0)
            {
                return;
            }

            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                var (ymin, ymax) = points.Select(p => p.Y).MinMax();
                // A flat line gets a range around its value, drawing it across the middle; at zero,
                // where a tenth of the value is nothing, the range is -1 to 1.
                if (ymin == ymax)
                {
                    var ymin1 = ymin == 0 ? -1 : ymin * 0.9;
                    ymax = ymin == 0 ? 1 : ymin * 1.1;
                    ymin = ymin1;
                }
                // X gets the same flat-range treatment as y, which keeps xwidth from being zero
                // when every point shares one x.
                var (xmin, xmax) = points.Select(p => p.X).MinMax();
                if (xmin == xmax)
                {
                    var xmin1 = xmin == 0 ? -1 : xmin * 0.9;
                    xmax = xmin == 0 ? 1 : xmin * 1.1;
                    xmin = xmin1;
                }

                var xwidth = xmax - xmin;
                var yheight = ymax - ymin;


                // Data maps to pixels by its share of the range; for points (0,0) and (10,5) on a
                // 100 by 50 control, the first lands at (0,50) at bottom left and the second at
                // (100,0) at top right.
                ctx.BeginFigure(new Point(width * (points[0].X - xmin) / xwidth, height * (1 - ((points[0].Y - ymin) / yheight))), false, false);
                // The figure is not filled or closed; it starts at the first point and each later
                // point adds a stroked segment.
                var lst = points.Skip(1).Select(p => new Point(width * (p.X - xmin) / xwidth, height * (1 - ((p.Y - ymin) / yheight)))).ToList();
                ctx.PolyLineTo(lst, true, false);
            }

            // A new pen is built on every render from the current LineColor and LineWidth.
            var pen = new Pen(LineColor, LineWidth);
            drawingContext.DrawGeometry(null, pen, geometry);
        }
    }
}
