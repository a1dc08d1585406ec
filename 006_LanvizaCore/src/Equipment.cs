/*
 * Immutable bundle of device and site descriptors together with two row/column spacing pairs. Null
 * is rejected for each of the six text descriptors.
 */
using System;

namespace Lanviza.Core
{
    public class Equipment
    {
        /// <summary>
        /// The two spacing tuples are value types and are stored without any range check.
        /// LongString parameters can be given plain strings, which are converted and pass long
        /// string validation before this body runs.
        /// </summary>
        public Equipment(LongString manufacturer, LongString manufacturerModelName, LongString deviceSerialNumber, LongString softwareVersions, ShortString stationName, LongString institutionName, (decimal Row, decimal Col) imagePixelSpacing, (decimal Row, decimal Col) pixelSpacing)
        {
            // A null check cannot catch a null string converted implicitly, since that yields a
            // LongString object whose Value is null.
            Manufacturer = manufacturer ?? throw new ArgumentNullException(nameof(manufacturer));
            ManufacturerModelName = manufacturerModelName ?? throw new ArgumentNullException(nameof(manufacturerModelName));
            DeviceSerialNumber = deviceSerialNumber ?? throw new ArgumentNullException(nameof(deviceSerialNumber));
            SoftwareVersions = softwareVersions ?? throw new ArgumentNullException(nameof(softwareVersions));
            StationName = stationName ?? throw new ArgumentNullException(nameof(stationName));
            InstitutionName = institutionName ?? throw new ArgumentNullException(nameof(institutionName));
            ImagePixelSpacing = imagePixelSpacing;
            PixelSpacing = pixelSpacing;
        }

        public LongString Manufacturer { get; }

        public LongString ManufacturerModelName { get; }

        public LongString DeviceSerialNumber { get; }

        public LongString SoftwareVersions { get; }


        public ShortString StationName { get; }

        public LongString InstitutionName { get; }

        public (decimal Row, decimal Col) ImagePixelSpacing { get; }
        public (decimal Row, decimal Col) PixelSpacing { get; }
    }
}
