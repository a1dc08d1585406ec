/*
 * Maps the image-format and pixel-value attributes of the X-ray image module onto typed properties
 * over the dataset held by IodBase. Getters come in three kinds: string getters that return an
 * empty string when the tag is absent, TryGetString getters that read the whole element as text,
 * and numeric getters that use GetSingleValue with no fallback. Setters replace the element
 * through AddOrUpdate, except the two rescale values, which are first formatted to text. ImageType
 * and PatientOrientation use the same tags as the general image module, so on a shared dataset
 * each wrapper sees the other's writes.
 */
using System.Globalization;
using Dicom;

namespace DicomLibrary.Iod
{
    public class DxImageModuleIod : IodBase
    {
        public DxImageModuleIod()
        {
        }

        public DxImageModuleIod(DicomDataset dataset) : base(dataset)
        {
        }

        public string ImageType
        {
            get => Dataset.TryGetString(DicomTag.ImageType, out var imageType) ? imageType : string.Empty;
            set => Dataset.AddOrUpdate(DicomTag.ImageType, value);
        }

        public ushort SamplesPerPixel
        {
            // Unlike the string getters there is no default here: reading a numeric property of a
            // dataset that lacks the tag fails inside the library instead of returning zero.
            get => Dataset.GetSingleValue<ushort>(DicomTag.SamplesPerPixel);
            set => Dataset.AddOrUpdate(DicomTag.SamplesPerPixel, value);
        }

        public string PhotometricInterpretation
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PhotometricInterpretation, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PhotometricInterpretation, value);
        }

        public ushort BitsAllocated
        {
            get => Dataset.GetSingleValue<ushort>(DicomTag.BitsAllocated);
            set => Dataset.AddOrUpdate(DicomTag.BitsAllocated, value);
        }

        public ushort BitsStored
        {
            get => Dataset.GetSingleValue<ushort>(DicomTag.BitsStored);
            set => Dataset.AddOrUpdate(DicomTag.BitsStored, value);
        }

        public ushort HighBit
        {
            get => Dataset.GetSingleValue<ushort>(DicomTag.HighBit);
            set => Dataset.AddOrUpdate(DicomTag.HighBit, value);
        }
        public ushort PixelRepresentation
        {
            get => Dataset.GetSingleValue<ushort>(DicomTag.PixelRepresentation);
            set => Dataset.AddOrUpdate(DicomTag.PixelRepresentation, value);
        }

        public string PixelIntensityRelationship
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PixelIntensityRelationship, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PixelIntensityRelationship, value);
        }

        public short PixelIntensityRelationshipSign
        {
            // Read as a signed short, so a stored value of -1 comes back as -1.
            get => Dataset.GetSingleValue<short>(DicomTag.PixelIntensityRelationshipSign);
            set => Dataset.AddOrUpdate(DicomTag.PixelIntensityRelationshipSign, value);
        }

        public double RescaleIntercept
        {
            get => Dataset.GetSingleValue<double>(DicomTag.RescaleIntercept);
            set
            {
                // The invariant culture keeps the decimal separator a point whatever the thread
                // culture, and G12 writes at most twelve significant digits: 1.0/3 becomes
                // "0.333333333333" and 1024.5 stays "1024.5".
                var s = value.ToString("G12", CultureInfo.InvariantCulture);
                Dataset.AddOrUpdate(DicomTag.RescaleIntercept, s);
            }
        }

        public double RescaleSlope
        {
            get => Dataset.GetSingleValue<double>(DicomTag.RescaleSlope);
            set
            {
                // Same text formatting as RescaleIntercept; a slope of 0.5 is stored as "0.5" and
                // read back as a double by the getter.
                var s = value.ToString("G12", CultureInfo.InvariantCulture);
                Dataset.AddOrUpdate(DicomTag.RescaleSlope, s);
            }
        }

        public string RescaleType
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.RescaleType, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.RescaleType, value);
        }
        public string LossyImageCompression
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.LossyImageCompression, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.LossyImageCompression, value);
        }
        public string PatientOrientation
        {
            get => Dataset.TryGetString(DicomTag.PatientOrientation, out var patientOrientation) ? patientOrientation : string.Empty;
            set => Dataset.AddOrUpdate(DicomTag.PatientOrientation, value);
        }
        public string BurnedInAnnotation
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.BurnedInAnnotation, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.BurnedInAnnotation, value);
        }
    }
}
