/*
 * Maps the image laterality enum to and from its one-letter DICOM code string, with Unknown
 * standing for an empty value. The base constructor checks each instance through ToDicomString.
 */
namespace Lanviza.Core
{
    public class BodyPartImageLaterality : CodeString<ImageLaterality>
    {
        public BodyPartImageLaterality(ImageLaterality value) : base(value)
        {
        }

        /// <summary>
        /// Converts the current instance to its DICOM representation.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the DICOM representation of the current instance.</returns>
        public override string ToDicomString()
        {
            // An enum value outside these five cases throws, and the base constructor calls this
            // method, so such a value already fails at construction.
            switch (Value)
            {
                case ImageLaterality.Left:
                    return "L";
                case ImageLaterality.Right:
                    return "R";
                case ImageLaterality.Unknown:
                    // Empty output skips code string validation in the base constructor.
                    return string.Empty;
                case ImageLaterality.Both:
                    return "B";
                case ImageLaterality.Unpaired:
                    return "U";
                default:
                    throw new System.NotImplementedException(Value.ToString());
            }
        }

        public static BodyPartImageLaterality Parse(string dicomRepresentation)
        {
            // Matching is exact and case-sensitive, so "l" is not read as Left.
            switch (dicomRepresentation)
            {
                case "L":
                    return new BodyPartImageLaterality(ImageLaterality.Left);
                case "R":
                    return new BodyPartImageLaterality(ImageLaterality.Right);
                case "B":
                    return new BodyPartImageLaterality(ImageLaterality.Both);
                case "U":
                    return new BodyPartImageLaterality(ImageLaterality.Unpaired);
                default:
                    // Null, empty or whitespace-only input yields Unknown. Any other unmatched
                    // text, such as "X", throws InvalidOperationException.
                    if (string.IsNullOrWhiteSpace(dicomRepresentation))
                        return new BodyPartImageLaterality(ImageLaterality.Unknown);
                    throw new System.InvalidOperationException(dicomRepresentation);
            }
        }
    }
}
