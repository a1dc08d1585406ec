// Stand-in for fo-dicom's DicomUID and DicomUIDGenerator: UIDs derived from a random UUID.
using System;
using System.Globalization;
using System.Numerics;

namespace Dicom
{
    public class DicomUID
    {
        internal DicomUID(string uid)
        {
            UID = uid;
        }

        public string UID { get; }
    }

    public static class DicomUIDGenerator
    {
        /// <summary>
        /// "2.25." followed by a random UUID read as one unsigned 128-bit decimal number.
        /// </summary>
        public static DicomUID GenerateDerivedFromUUID()
        {
            // The leading 0 keeps the hexadecimal number positive.
            var value = BigInteger.Parse("0" + Guid.NewGuid().ToString("N"), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new DicomUID("2.25." + value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
