/*
 * Base for enum or string values whose DICOM text must pass fo-dicom's code string (CS)
 * validation.
 */
using Dicom;

namespace Lanviza.Core
{
    public abstract class CodeString<T> : DicomCompatible<T>
    {
        protected CodeString(T value) : base(value)
        {
        }

        protected override void Validate(string dicomRepresentation)
        {
            DicomValidation.ValidateCS(dicomRepresentation);
        }
    }
}
