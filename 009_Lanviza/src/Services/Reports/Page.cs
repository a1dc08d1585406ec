/*
 * A report page: its elements in order, an optional name and a page format. Every constructor
 * passes through the first one, which defaults to no name and A4Portrait.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lanviza.Services.Reports
{
    public class Page
    {
        public Page(IEnumerable<IReportElement> elements, string name = null, PageFormat format = PageFormat.A4Portrait)
        {
            Name = name;
            Format = format;
            Elements = elements;
        }

        public Page(params IReportElement[] elements)
            : this(elements.AsEnumerable()) { }

        public Page(PageFormat format, string name, params IReportElement[] elements)
            : this(elements.AsEnumerable(), name, format) { }

        /// <summary>
        /// The named argument lets the format skip the name parameter, so Name is null.
        /// </summary>
        public Page(PageFormat format, params IReportElement[] elements)
            : this(elements.AsEnumerable(), format: format) { }

        public IEnumerable<IReportElement> Elements { get; }

        public string Name { get; }

        public PageFormat Format { get; }
    }
}
