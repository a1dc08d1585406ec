/*
 * Long string (LO) types: a generic base that applies fo-dicom's LO check, and a plain string form
 * with implicit conversions both ways.
 */
using Dicom;

namespace Lanviza.Core
{
    public abstract class LongString<T> : DicomCompatible<T>
    {
        protected LongString(T value) : base(value)
        {
        }

        protected override void Validate(string dicomRepresentation)
        {
            DicomValidation.ValidateLO(dicomRepresentation);
        }
    }

    public class LongString : LongString<string>
    {
        /// <summary>
        /// The empty default passes because the base constructor never validates empty text.
        /// </summary>
        public LongString() : base(string.Empty)
        {
        }

        public LongString(string value) : base(value)
        {
        }

        public override string ToDicomString()
        {
            return Value;
        }

        public static implicit operator LongString(string content) => new LongString(content);

        public static implicit operator string(LongString content) => content.ToDicomString();
    }
}
