/*
 * A table cell holds report elements and a vertical alignment, which is Center unless a
 * constructor is given another. Plain text is wrapped in a single Paragraph, through the string
 * constructor or the implicit conversions, so rows can take strings or (text, alignment) tuples
 * directly.
 */
using System.Collections.Generic;

namespace Lanviza.Services.Reports
{
    public class Cell
    {
        public Cell(VerticalAlignment verticalAlignment, params IReportElement[] elements)
        {
            VerticalAlignment = verticalAlignment;
            Elements = elements;
        }

        public Cell(params IReportElement[] elements)
            : this(VerticalAlignment.Center, elements)
        {
        }

        public Cell(IEnumerable<IReportElement> elements, VerticalAlignment verticalAlignment = VerticalAlignment.Center)
        {
            Elements = elements;
            VerticalAlignment = verticalAlignment;
        }

        /// <summary>
        /// The text goes into one Paragraph that carries the horizontal alignment; the cell itself
        /// keeps only the vertical one.
        /// </summary>
        public Cell(string content,
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment verticalAlignment = VerticalAlignment.Center)
            : this(verticalAlignment, new Paragraph(content, horizontalAlignment))
        {

        }

        public IEnumerable<IReportElement> Elements { get; }

        public VerticalAlignment VerticalAlignment { get; }

        public static implicit operator Cell(string content) =>
            new Cell(content, HorizontalAlignment.Left, VerticalAlignment.Center);

        /// <summary>
        /// Example: Cell c = ("Total", HorizontalAlignment.Right) yields a right-aligned Paragraph,
        /// centred vertically.
        /// </summary>
        public static implicit operator Cell((string content, HorizontalAlignment align) cell) =>
            new Cell(cell.content, cell.align, VerticalAlignment.Center);
    }
}
