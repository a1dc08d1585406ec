/*
 * Converts print orientation between the enum and the code strings PORTRAIT and LANDSCAPE.
 */
using System;

namespace Lanviza.Core
{
    public class FilmOrientation : CodeString<PrintOrientation>
    {
        public const string PORTRAIT = "PORTRAIT";
        public const string LANDSCAPE = "LANDSCAPE";

        public FilmOrientation(PrintOrientation value) : base(value)
        {
        }

        /// <summary>
        /// Converts the current instance to its DICOM representation.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the DICOM representation of the current instance.</returns>
        public override string ToDicomString()
        {
            // Only Portrait is matched explicitly; every other enum value, including numbers
            // outside the defined names, is written as LANDSCAPE.
            switch (Value)
            {
                case PrintOrientation.Portrait:
                    return PORTRAIT;
                default:
                    return LANDSCAPE;
            }
        }

        public static implicit operator FilmOrientation(string dicomString)
        {
            // Matching is exact and case-sensitive. Null, "portrait" or any other text throws
            // FormatException rather than falling back to a default.
            switch (dicomString)
            {
                case PORTRAIT:
                    return new FilmOrientation(PrintOrientation.Portrait);
                case LANDSCAPE:
                    return new FilmOrientation(PrintOrientation.Landscape);
                default:
                    throw new FormatException($"Unsupported film orientation {dicomString}.");
            }
        }
    }
}
