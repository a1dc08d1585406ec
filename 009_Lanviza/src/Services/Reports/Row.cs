/*
 * Table row of cells with top and bottom padding. The string overloads wrap each string in a
 * vertically centred Cell that uses one shared horizontal alignment.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanviza.Services.Reports
{
    public class Row
    {
        public Row(IEnumerable<string> cells, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left, double bottomPadding = 2, double topPadding = 2)
            : this(cells.Select(s => new Cell(s, horizontalAlignment, VerticalAlignment.Center)), bottomPadding, topPadding)
        {
        }

        public Row(IEnumerable<Cell> cells, double bottomPadding = 2, double topPadding = 2)
        {
            Cells = cells;
            BottomPadding = bottomPadding;
            TopPadding = topPadding;
        }

        /// <summary>
        /// Overload resolution picks this constructor for a lone IEnumerable&lt;Cell&gt; and for
        /// params Cell[], so those rows get the same padding of 2 as rows built from strings.
        /// </summary>
        public Row(IEnumerable<Cell> cells)
        {
            Cells = cells;
            BottomPadding = 2;
            TopPadding = 2;
        }

        public Row(HorizontalAlignment horizontalAlignment, params string[] cells)
            : this(cells.AsEnumerable(), horizontalAlignment) { }

        public Row(params string[] cells)
            : this(cells.AsEnumerable()) { }

        public Row(params Cell[] cells)
            : this(cells.AsEnumerable()) { }

        public IEnumerable<Cell> Cells { get; }

        public double BottomPadding { get; }

        public double TopPadding { get; }
    }
}
