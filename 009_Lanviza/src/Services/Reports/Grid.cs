/*
 * Lays out report elements in a grid whose row and column sizes come from Rows and Columns. Each
 * element is tagged with zero-based row and column indexes, which are not checked against the
 * counts.
 */
using System.Collections.Generic;

namespace Lanviza.Services.Reports
{
    public class Grid : ReportElement
    {
        public Grid(Rows rows, Columns columns,
            params (int row, int column, IReportElement element)[] elements)
        {
            Rows = rows;
            Columns = columns;
            Elements = elements;
        }

        /// <summary>
        /// Wraps one element in a single relative 1x1 cell at (0, 0).
        /// </summary>
        public Grid(IReportElement element)
            : this(new Rows((1, LengthType.Relative)),
                   new Columns((1, LengthType.Relative)),
                   (0, 0, element))
        { }

        public Rows Rows { get; }
        public Columns Columns { get; }
        public IEnumerable<(int row, int column, IReportElement)> Elements { get; }
    }
}
