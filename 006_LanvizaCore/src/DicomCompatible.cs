/*
 * Base for values that render to a DICOM string. Each subclass supplies the text and a validator,
 * and the generic constructor renders and validates the value once, at creation.
 */
using Dicom;
using System;
using System.Text;

namespace Lanviza.Core
{
    public abstract class DicomCompatible
    {
        public abstract string ToDicomString();

        public override string ToString() => ToDicomString();

        protected abstract void Validate(string dicomRepresentation);
    }

    public abstract class DicomCompatible<T> : DicomCompatible
    {
        protected DicomCompatible(Encoding encoding, T value)
        {
            Encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
            Value = value;
            try
            {
                // ToDicomString runs here before any derived constructor body, so overrides may
                // rely only on Value and Encoding.
                var dicom = ToDicomString();
                // Null or empty text is never validated, and validation is skipped entirely when
                // fo-dicom's global AutoValidation flag is off.
                if (!string.IsNullOrEmpty(dicom) && DicomValidation.AutoValidation)
                    Validate(dicom);
            }
            catch(DicomValidationException error)
            {
                throw new DicomCompatibilityException(error.Message);
            }
        }

        protected DicomCompatible(T value) : this(Encoding.UTF8, value)
        {
        }

        public Encoding Encoding { get; }
        public T Value { get; }

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(obj, this))
                return true;
            // Equality needs the exact same runtime type, so a Breed and a LongString holding the
            // same text are not equal.
            if (obj.GetType() != GetType())
                return false;
            var value = ((DicomCompatible<T>)obj).Value;
            return value == null ? Value == null : value.Equals(Value);
        }

    }
}
