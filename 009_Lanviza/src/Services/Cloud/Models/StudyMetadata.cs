/*
 * Study metadata that carries only the path of its DICOM file.
 */
namespace Lanviza.Services.Cloud.Models
{
    public class StudyMetadata
    {
        public string DicomPath { get; set; }
    }
}
