/*
 * Exposes one SOP class UID from DicomUID as a plain string.
 */
namespace DicomLibrary
{
    using Dicom;

    public class Uid
    {
        public static string DigitalXRayImageStorageForPresentation => DicomUID.DigitalXRayImageStorageForPresentation.UID;
    }
}
