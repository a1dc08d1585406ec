/*
 * Describes an image's type as pixel-data and examination code strings plus an optional extra code
 * string. Without arguments it is DERIVED and PRIMARY, and the extra value stays null.
 */
namespace Lanviza.Core
{
    public class ImageType
    {
        public ImageType(PixelDataCharacteristic pixelData = PixelDataCharacteristic.Derived, PatientExaminationCharacteristic patientExamination = PatientExaminationCharacteristic.Primary, CodeString additionalInfo = null)
        {
            PixelData = new PixelDataCharacteristicCodeString(pixelData);
            PatientExamination = new PatientExaminationCodeString(patientExamination);
            AdditionalInfo = additionalInfo;
        }

        public PixelDataCharacteristicCodeString PixelData { get; }
        public PatientExaminationCodeString PatientExamination { get; }
        public CodeString AdditionalInfo { get; }
    }
}
