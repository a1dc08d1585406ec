/*
 * Wraps a string as a DICOM application entity title. The string is returned unchanged as its
 * DICOM form and checked with fo-dicom's AE rules when the object is built.
 */
using Dicom;

namespace Lanviza.Core
{
    public class ApplicationEntity : DicomCompatible<string>
    {
        public override string ToDicomString()
        {
            return Value;
        }

        protected override void Validate(string dicomRepresentation)
        {
            DicomValidation.ValidateAE(dicomRepresentation);
        }


        public ApplicationEntity(string value) : base(value)
        {
        }

        public static implicit operator ApplicationEntity(string content) => new ApplicationEntity(content);
    }
}
