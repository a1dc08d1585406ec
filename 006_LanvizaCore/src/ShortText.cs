/*
 * Short text (ST) types: a generic base applying fo-dicom's ST check, and a plain string form with
 * an implicit conversion from string. The plain form is empty by default, so it skips validation.
 */
using Dicom;

namespace Lanviza.Core
{
    public class ShortText : ShortText<string>
    {
        public ShortText() : base(string.Empty)
        {
        }

        public ShortText(string value) : base(value)
        {
        }

        public override string ToDicomString() => Value;

        public static implicit operator ShortText(string content) => new ShortText(content);
    }

    public abstract class ShortText<T> : DicomCompatible<T>
    {
        protected ShortText(T value) : base(value)
        {
        }

        protected override void Validate(string dicomRepresentation)
        {
            DicomValidation.ValidateST(dicomRepresentation);
        }
    }
}
