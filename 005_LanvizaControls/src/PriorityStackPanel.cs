/*
 * Stacks children in a row or column in collection order, but hands out space by the attached
 * Priority value, with lower values served first. In the measure pass each child, in priority
 * order, is measured against the space the earlier children left over. The arrange pass runs the
 * same priority walk. Each child gets its desired length while it fits, and the next child gets
 * whatever is left. The children are then placed in their original collection order, one after
 * another.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System;

namespace Lanviza.Controls
{
    public class PriorityStackPanel : Panel
    {
        /// <summary>
        /// The default Orientation value is Horizontal.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(PriorityStackPanel), 
            new PropertyMetadata(default(Orientation))
        );

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// The attached priority defaults to 0, so children without it tie with one another and
        /// keep their collection order.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty =
            DependencyProperty.RegisterAttached("Priority", typeof(int), typeof(PriorityStackPanel), new PropertyMetadata(0));
        
        public static int GetPriority(DependencyObject obj)
        {
            return (int) obj.GetValue(PriorityProperty);
        }

        public static void SetPriority(DependencyObject obj, int value)
        {
            obj.SetValue(PriorityProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The order is rebuilt on each measure pass, so priority changes take effect at the
            // next layout.
            var childrenMetrics = OrderByPriority(InternalChildren);
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    var remainingWidth = availableSize.Width;
                    var measuredWidth = 0.0;
                    var measuredHeight = 0.0;
                    foreach (var (i, element) in childrenMetrics)
                    {
                        var child = InternalChildren[i];
                        // Each child is offered only the width left after higher-priority
                        // children, so an early wide child can leave later ones with little room.
                        var constraint = new Size(remainingWidth, availableSize.Height);
                        child.Measure(constraint);
                        measuredWidth += child.DesiredSize.Width;
                        remainingWidth -= child.DesiredSize.Width;
                        if (child.DesiredSize.Height > measuredHeight)
                        {
                            measuredHeight = child.DesiredSize.Height;
                        }
                    }
                    // The result is clamped to the available size, so the panel never asks for
                    // more than it was offered.
                    return new Size(Math.Min(measuredWidth, availableSize.Width), Math.Min(measuredHeight, availableSize.Height));
                case Orientation.Vertical:
                    var remainingHeight = availableSize.Height;
                    var measuredHeight1 = 0.0;
                    var measuredWidth1 = 0.0;
                    foreach (var (i, element) in childrenMetrics)
                    {
                        var child = InternalChildren[i];
                        var constraint = new Size(availableSize.Width, remainingHeight);
                        child.Measure(constraint);
                        measuredHeight1 += child.DesiredSize.Height;
                        remainingHeight -= child.DesiredSize.Height;
                        if (child.DesiredSize.Width > measuredWidth1)
                        {
                            measuredWidth1 = child.DesiredSize.Width;
                        }
                    }
                    return new Size(Math.Min(measuredWidth1, availableSize.Width), Math.Min(measuredHeight1, availableSize.Height));
            }

            // Reached only for an Orientation value outside Horizontal and Vertical.
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var childrenMetrics = OrderByPriority(InternalChildren);

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    var accumulatedWidth = 0.0;
                    // Widths are handed out by priority, then sorted back by index for
                    // left-to-right placement; with 100 px, a first child (priority 1, wants 60)
                    // and a second (priority 0, wants 70), the second gets 70 and the first 30, so
                    // the first sits at x 0..30 and the second at 30..100.
                    var widths = GetWidths(finalSize.Width, childrenMetrics).OrderBy(e => e.index);
                    foreach (var element in widths)
                    {
                        var i = element.index;
                        var width = element.width;
                        var size = new Size(width, finalSize.Height);
                        var point = new Point(accumulatedWidth, 0);
                        InternalChildren[i].Arrange(new Rect(point, size));
                        accumulatedWidth += width;
                    }
                    break;
                case Orientation.Vertical:
                    var accumulatedHeight = 0.0;
                    // Vertical mirrors the horizontal case, with heights shared out by priority
                    // and children stacked top to bottom in index order.
                    var heights = GetHeights(finalSize.Height, childrenMetrics).OrderBy(e => e.index);
                    foreach (var element in heights)
                    {
                        var i = element.index;
                        var height = element.height;
                        var size = new Size(finalSize.Width, height);
                        var point = new Point(0, accumulatedHeight);
                        InternalChildren[i].Arrange(new Rect(point, size));
                        accumulatedHeight += height;
                    }
                    break;
            }
            return finalSize;
        }

        private IEnumerable<(int, UIElement)> OrderByPriority(UIElementCollection children)
        {
            // Each element is paired with its collection index before sorting. OrderBy is stable,
            // so equal priorities keep collection order. The sequence is lazy and is ordered each
            // time it is enumerated.
            return children.Cast<UIElement>()
                .Select((e, i) => (i, e))
                .OrderBy(e => GetPriority(e.e));
        }

        private IEnumerable<(int index, double width)> GetWidths(double width, IEnumerable<(int, UIElement)> elements)
        {
            var remainingWidth = width;
            foreach (var element in elements)
            {
                var (i, child) = element;
                // A child that fits gets exactly its desired width and uses up that much of the
                // remainder.
                if (child.DesiredSize.Width <= remainingWidth)
                {
                    remainingWidth -= child.DesiredSize.Width;
                    yield return (i, child.DesiredSize.Width);
                }
                else
                {
                    // A child that does not fit gets the whole remainder, which then drops to
                    // zero, so every later child gets zero width.
                    yield return (i, remainingWidth);
                    remainingWidth = 0;
                }
            }
        }

        private IEnumerable<(int index, double height)> GetHeights(double height, IEnumerable<(int, UIElement)> elements)
        {
            // Works like GetWidths, applied to heights.
            var remainingHeight = height;
            foreach (var element in elements)
            {
                var (i, child) = element;
                if (child.DesiredSize.Height <= remainingHeight)
                {
                    remainingHeight -= child.DesiredSize.Height;
                    yield return (i, child.DesiredSize.Height);
                }
                else
                {
                    yield return (i, remainingHeight);
                    remainingHeight = 0;
                }
            }
        }
    }
}
