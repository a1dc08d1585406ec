/*
 * Converts the left/right laterality enum to the DICOM codes "L" and "R" and back, treating a
 * blank value as Unknown.
 */
namespace Lanviza.Core
{
    public class BodyPartLaterality : CodeString<Laterality>
    {
        public BodyPartLaterality(Laterality value) : base(value)
        {
        }

        /// <summary>
        /// Converts the current instance to its DICOM representation.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the DICOM representation of the current instance.</returns>
        public override string ToDicomString()
        {
            // Any value not listed, including one outside the enum, throws here and so already
            // fails when the instance is constructed.
            switch (Value)
            {
                case Laterality.Left:
                    return "L";
                case Laterality.Right:
                    return "R";
                case Laterality.Unknown:
                    return string.Empty;
                default:
                    throw new System.NotImplementedException(Value.ToString());
            }
        }

        public static BodyPartLaterality Parse(string dicomRepresentation)
        {
            // Unlike the image laterality parser, "B" and "U" are not accepted here and throw.
            switch (dicomRepresentation)
            {
                case "L":
                    return new BodyPartLaterality(Laterality.Left);
                case "R":
                    return new BodyPartLaterality(Laterality.Right);
                default:
                    // Null or whitespace becomes Unknown, which writes back as an empty string.
                    if (string.IsNullOrWhiteSpace(dicomRepresentation))
                        return new BodyPartLaterality(Laterality.Unknown);
                    throw new System.InvalidOperationException(dicomRepresentation);
            }
        }
    }
}
