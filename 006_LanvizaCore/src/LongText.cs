/*
 * Long text (LT) string. Its constructor is protected internal, so code outside this assembly
 * creates one through the implicit conversion from string.
 */
using Dicom;

namespace Lanviza.Core
{
    public class LongText : DicomCompatibleString
    {
        protected internal LongText(string value) : base(value)
        {
        }

        protected override void Validate(string dicomRepresentation) => DicomValidation.ValidateLT(dicomRepresentation);

        public static implicit operator LongText(string content) => new LongText(content);
    }
}
