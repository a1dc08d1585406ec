/*
 * Wraps the equipment attributes (manufacturer, institution, station, model, serial number,
 * software versions) as string properties over the dataset from IodBase. Each getter returns an
 * empty string when its tag is absent. Each setter replaces only its own element through
 * AddOrUpdate, so writing one property never touches the others.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class GeneralEquipmentModuleIod : IodBase
    {
        
        public GeneralEquipmentModuleIod()
        {
        }

        public GeneralEquipmentModuleIod(DicomDataset dataset) : base(dataset )
        {
        }

        public string Manufacturer
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.Manufacturer, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.Manufacturer, value);
        }

        public string InstitutionName
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.InstitutionName, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.InstitutionName, value);
        }

        public string StationName
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.StationName, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.StationName, value);
        }

        public string ManufacturerModelName
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.ManufacturerModelName, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.ManufacturerModelName, value);
        }

        public string DeviceSerialNumber
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.DeviceSerialNumber, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.DeviceSerialNumber, value);
        }

        public string SoftwareVersion
        {
            // The property name is singular but it maps to the SoftwareVersions tag; the getter
            // reads it as a single value with an empty-string default.
            get => Dataset.GetSingleValueOrDefault(DicomTag.SoftwareVersions, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.SoftwareVersions, value);
        }
    }
}
