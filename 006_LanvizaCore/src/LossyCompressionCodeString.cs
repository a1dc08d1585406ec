/*
 * Encodes whether lossy compression happened as the code strings "00" and "01" and parses them
 * back.
 */
namespace Lanviza.Core
{
    public class LossyCompressionCodeString : CodeString<LossyCompression>
    {
        /// <summary>
        /// The base constructor calls ToDicomString, so an enum value other than None or Occured
        /// throws NotImplementedException here.
        /// </summary>
        protected internal LossyCompressionCodeString(LossyCompression value) : base(value)
        {
        }

        /// <summary>
        /// Converts the current instance to its DICOM representation.
        /// </summary>
        /// <returns>A <see cref="string"/> containing the DICOM representation of the current instance.</returns>
        public override string ToDicomString() => Value switch
        {
            LossyCompression.None => "00",
            LossyCompression.Occured => "01",
            _ => throw new System.NotImplementedException(Value.ToString())
        };

        public static LossyCompressionCodeString Parse(string dicomRepresentation)
        {
            // Null, empty and whitespace all read as None, the same as "00". Any other text, such
            // as "1" or "02", throws DicomCompatibilityException.
            switch (dicomRepresentation)
            {
                case "00":
                    return new LossyCompressionCodeString(LossyCompression.None);
                case "01":
                    return new LossyCompressionCodeString(LossyCompression.Occured);
                default:
                    if (string.IsNullOrWhiteSpace(dicomRepresentation))
                        return new LossyCompressionCodeString(LossyCompression.None);
                    throw new DicomCompatibilityException(dicomRepresentation);
            }
        }
    }
}
