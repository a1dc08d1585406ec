namespace Lanviza.Core
{
    /// <summary>
    /// Free text of unlimited length (DICOM UT); nothing is validated.
    /// </summary>
    public class UnlimitedText : DicomCompatibleString
    {
        public UnlimitedText(string value) : base(value)
        {
        }

        protected override void Validate(string dicomRepresentation)
        {
        }
    }
}
