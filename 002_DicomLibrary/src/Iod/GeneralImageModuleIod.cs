/*
 * Wraps the general image attributes over the dataset from IodBase: instance number, patient
 * orientation, image type and two text fields. Missing string tags read as empty, while
 * InstanceNumber uses GetSingleValue with no default. ImageType and PatientOrientation share their
 * tags with the X-ray image module, so both classes see the same element on a shared dataset.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class GeneralImageModuleIod : IodBase
    {
        public GeneralImageModuleIod()
        {
        }

        public GeneralImageModuleIod(DicomDataset dataset) : base(dataset)
        {
        }

        public int InstanceNumber
        {
            get => Dataset.GetSingleValue<int>(DicomTag.InstanceNumber);
            set => Dataset.AddOrUpdate(DicomTag.InstanceNumber, value);
        }

        public string PatientOrientation
        {
            get => Dataset.TryGetString(DicomTag.PatientOrientation, out var patientOrientation) ? patientOrientation : string.Empty;
            set => Dataset.AddOrUpdate(DicomTag.PatientOrientation, value);
        }

        public string ImageType
        {
            get => Dataset.TryGetString(DicomTag.ImageType, out var imageType) ? imageType : string.Empty;
            set => Dataset.AddOrUpdate(DicomTag.ImageType, value);
        }
        public string ImageComments
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.ImageComments, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.ImageComments, value);
        }

        public string ImageDescription
        {
            // ImageDescription is stored under the ImageFilterDescription tag, not under a tag
            // named after the property.
            get => Dataset.GetSingleValueOrDefault(DicomTag.ImageFilterDescription, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.ImageFilterDescription, value);
        }
    }
}
