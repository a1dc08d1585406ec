/*
 * A Row with 8 units of top and bottom padding instead of Row's default of 2.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanviza.Services.Reports
{
    public class HeaderRow : Row
    {
        public HeaderRow(IEnumerable<Cell> cells, double bottomPadding = 8, double topPadding = 8)
            : base(cells, bottomPadding, topPadding) { }

        public HeaderRow(params Cell[] cells)
            : base(cells, 8, 8) { }

        /// <summary>
        /// Strings become cells centred both ways, unlike Row's left-aligned default.
        /// </summary>
        public HeaderRow(params string[] cells)
            : base(cells.Select(c => new Cell(c, horizontalAlignment: HorizontalAlignment.Center, verticalAlignment: VerticalAlignment.Center)), 8, 8) { }
    }
}
