/*
 * Pairs a column name with the column letters taken from a cell reference.
 */
using System.Text.RegularExpressions;

namespace Lanviza.Services
{
    public class XlsxTableColumn
    {
        public XlsxTableColumn(string name, string cellReference)
        {
            this.Name = name;
            this.Column = GetColumn(cellReference);
        }

        public string Name { get; }

        public string Column { get; }

        public static string GetColumn(string cellReference)
        {
            return _columnFromReference.Match(cellReference).Value;
        }

        /// <summary>
        /// Matches the leading run of non-digits, so "AB12" gives "AB"; a reference that starts
        /// with a digit gives an empty string.
        /// </summary>
        private static readonly Regex _columnFromReference = new Regex(@"^\D+", RegexOptions.Singleline);
    }
}
