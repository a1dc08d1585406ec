namespace Lanviza.Core
{
    /// <summary>
    /// Rescale type written as a DICOM long string; Unspecified is "US".
    /// </summary>
    public class RescaleTypeLongString : LongString<RescaleType>
    {
        public RescaleTypeLongString(RescaleType value) : base(value)
        {
        }

        public override string ToDicomString() => Value switch
        {
            RescaleType.Unspecified => "US",
            _ => throw new System.NotImplementedException(Value.ToString())
        };
    }
}
