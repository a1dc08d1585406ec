/*
 * Maps printer film sizes between the enum and DICOM film size strings, using a list for writing
 * and a dictionary for reading.
 */
using System.Collections.Generic;

namespace Lanviza.Core
{
    public class FilmSize : CodeString<PrinterFilmSize>
    {
        /// <summary>
        /// ToDicomString indexes this list by the enum's numeric value, so entry i is the text
        /// written for the value numbered i. A number outside 0 to 11 throws there, which also
        /// stops construction since the base constructor renders the value.
        /// </summary>
        private static readonly IReadOnlyList<string> _stringRepresentations = new[] { "8INX10IN", "8_5INX11IN", "10INX12IN", "10INX14IN", "11INX14IN", "11INX17IN", "14INX14IN", "14INX17IN", "24CMX24CM", "24CMX30CM", "A4", "A3" };
        private static readonly IReadOnlyDictionary<string, PrinterFilmSize> _values = new Dictionary<string, PrinterFilmSize>
        {
            { "8INX10IN", PrinterFilmSize._8x10in },
            { "8_5INX11IN", PrinterFilmSize._8_5x11in },
            { "10INX12IN", PrinterFilmSize._10x12in },
            { "10INX14IN", PrinterFilmSize._10x14in },
            { "11INX14IN", PrinterFilmSize._11x14in },
            { "11INX17IN", PrinterFilmSize._11x17in },
            { "14INX14IN", PrinterFilmSize._14x14in },
            { "14INX17IN", PrinterFilmSize._14x17in },
            { "24CMX24CM", PrinterFilmSize._24x24cm },
            { "24CMX30CM", PrinterFilmSize._24x30cm },
            { "A4", PrinterFilmSize.A4 },
            { "A3", PrinterFilmSize.A3 },
        };

        public FilmSize(PrinterFilmSize value) : base(value)
        {
        }

        /// <summary>
        /// Converts the current instance to its DICOM representation.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the DICOM representation of the current instance.</returns>
        public override string ToDicomString() => _stringRepresentations[(int)Value];

        /// <summary>
        /// Lookup is exact and case-sensitive: an unknown string throws KeyNotFoundException, and
        /// null throws ArgumentNullException.
        /// </summary>
        public static implicit operator FilmSize(string dicomString) => new FilmSize(_values[dicomString]);
    }
}
