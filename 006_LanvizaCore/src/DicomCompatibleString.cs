/*
 * Base for string-valued types whose DICOM form is the stored string itself.
 */
namespace Lanviza.Core
{
    public abstract class DicomCompatibleString : DicomCompatible<string>
    {
        protected DicomCompatibleString(string value) : base(value)
        {
        }

        public override string ToDicomString() => Value;
    }
}
