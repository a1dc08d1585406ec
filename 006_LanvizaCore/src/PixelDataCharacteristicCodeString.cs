/*
 * Writes the pixel-data characteristic as ORIGINAL or DERIVED. Other values throw during
 * construction because the base constructor renders the value.
 */
using System;

namespace Lanviza.Core
{
    public class PixelDataCharacteristicCodeString : CodeString<PixelDataCharacteristic>
    {
        public PixelDataCharacteristicCodeString(PixelDataCharacteristic value) : base(value)
        {
        }

        public override string ToDicomString() => Value switch
        {
            PixelDataCharacteristic.Original => "ORIGINAL",
            PixelDataCharacteristic.Derived => "DERIVED",
            _ => throw new NotImplementedException($"Unknown pixel data characteristic {Value}")
        };
    }
}
