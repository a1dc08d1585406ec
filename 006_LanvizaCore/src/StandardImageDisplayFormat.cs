/*
 * Represents a film layout of rows and columns in the STANDARD\columns,rows image display format,
 * and parses that text back through an implicit conversion.
 */
using System;

namespace Lanviza.Core
{
    public class StandardImageDisplayFormat : ShortText<(int Rows, int Columns)>
    {
        /// <summary>
        /// The C# literal holds one backslash, so the text is STANDARD\ followed by the numbers.
        /// </summary>
        public const string Header = "STANDARD\\";

        public StandardImageDisplayFormat((int Rows, int Columns) format) : base(format)
        {
            // These checks run after the base constructor has already rendered and validated the
            // text; zero in either position throws ArgumentException.
            if (format.Rows == 0)
                throw new ArgumentException(nameof(Rows));

            if (format.Columns == 0)
                throw new ArgumentException(nameof(Columns));

            (Rows, Columns) = format;
        }

        public StandardImageDisplayFormat(int rows, int columns) : this((rows, columns))
        {
        }

        public int Rows { get; }

        public int Columns { get; }

        /// <summary>
        /// Converts the current instance to its DICOM representation.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the DICOM representation of the current instance.</returns>
        public override string ToDicomString() => $"{Header}{Value.Columns},{Value.Rows}";

        public static implicit operator StandardImageDisplayFormat(string dicomString)
        {
            if (dicomString == null)
                throw new ArgumentNullException(nameof(dicomString));

            if (dicomString.IndexOf(Header, StringComparison.Ordinal) != 0)
                throw new FormatException(nameof(dicomString));

            var comma = dicomString.IndexOf(',', Header.Length);
            if (comma < 0)
                throw new FormatException(nameof(dicomString));

            // Columns come first in the text, so "STANDARD\2,3" gives Columns 2 and Rows 3.
            // Non-numeric parts make int.Parse throw.
            var columns = int.Parse(dicomString.Substring(Header.Length, comma - Header.Length));
            return new StandardImageDisplayFormat((int.Parse(dicomString.Substring(comma + 1, dicomString.Length - comma - 1)), columns));
        }
    }
}
