/*
 * Table element built from relative column widths and rows, optionally led by a header row. The
 * constructors that take an integer count split the width evenly, and every constructor computes
 * ColumnsCount and IsEmpty once, up front.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanviza.Services.Reports
{
    public class Table : ReportElement
    {
        public Table(IEnumerable<double> relativeColumnWidths, HeaderRow header, IEnumerable<Row> rows)
        {
            RelativeColumnWidths = relativeColumnWidths;
            ColumnsCount = RelativeColumnWidths.Count();
            // The header is always prepended, so Rows is never empty here even with no data rows;
            // a null header becomes a null first row.
            Rows = Enumerable.Repeat(header, 1).Concat(rows);
            // The widths are enumerated once by Count, again by All and again on each later read,
            // so a lazy sequence reruns each time.
            IsEmpty = !Rows.Any() || ColumnsCount == 0 || RelativeColumnWidths.All(c => c == 0);
        }

        public Table(IEnumerable<double> relativeColumnWidths, IEnumerable<Row> rows)
        {
            RelativeColumnWidths = relativeColumnWidths;
            ColumnsCount = RelativeColumnWidths.Count();
            Rows = rows;
            IsEmpty = !Rows.Any() || ColumnsCount == 0 || RelativeColumnWidths.All(c => c == 0);
        }

        /// <summary>
        /// Example: columnsCount 4 gives four widths of 0.25; 0 gives no widths, because 1/0 is
        /// infinity but is repeated zero times, so IsEmpty is true; a negative count makes
        /// Enumerable.Repeat throw.
        /// </summary>
        public Table(int columnsCount, HeaderRow header, IEnumerable<Row> rows) : this(Enumerable.Repeat((double)1 / columnsCount, columnsCount), header, rows) { }

        public Table(int columnsCount, IEnumerable<Row> rows) : this(Enumerable.Repeat((double)1 / columnsCount, columnsCount), rows) { }

        public Table(IEnumerable<double> relativeColumnWidths, HeaderRow header, params Row[] rows)
            : this(relativeColumnWidths, header, rows.AsEnumerable()) { }

        public Table(IEnumerable<double> relativeColumnWidths, params Row[] rows)
            : this(relativeColumnWidths, rows.AsEnumerable()) { }

        public Table(int columnsCount, HeaderRow header, params Row[] rows)
            : this(columnsCount, header, rows.AsEnumerable()) { }

        public Table(int columnsCount, params Row[] rows)
            : this(columnsCount, rows.AsEnumerable()) { }

        public int ColumnsCount { get; }

        public IEnumerable<double> RelativeColumnWidths { get; }

        public IEnumerable<Row> Rows { get; }

        public bool IsEmpty { get; }
    }
}
