namespace Lanviza.Core
{
    /// <summary>
    /// Patient species stored as a DICOM long string.
    /// </summary>
    public class Species : LongString
    {
        public Species(string species) : base(species)
        {
        }
    }
}
