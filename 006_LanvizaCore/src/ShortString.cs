using Dicom;

namespace Lanviza.Core
{
    /// <summary>
    /// Short string validated as DICOM SH.
    /// </summary>
    public class ShortString : ShortString<string>
    {
        public ShortString(string value) : base(value)
        {
        }

        public override string ToDicomString() => Value;

        public static implicit operator ShortString(string content) => new ShortString(content);
    }

    /// <summary>
    /// Base for types whose DICOM text is validated as SH.
    /// </summary>
    public abstract class ShortString<T> : DicomCompatible<T>
    {
        protected ShortString(T value) : base(value)
        {
        }

        protected override void Validate(string dicomRepresentation)
        {
            DicomValidation.ValidateSH(dicomRepresentation);
        }
    }
}
