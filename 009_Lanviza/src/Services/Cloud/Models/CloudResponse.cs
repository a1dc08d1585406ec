/*
 * DICOMweb response body keyed by eight-digit DICOM tags; a tag absent from the JSON leaves its
 * property null.
 */
using Newtonsoft.Json;

namespace Lanviza.Services.Cloud.Models
{
    public class CloudResponse
    {
        [JsonProperty(PropertyName = "00081190")]
        public CloudDicomValue RetrieveURL { get; set; }
        [JsonProperty(PropertyName = "00081198")]
        public DicomWebFailedSopSequence FailedSopSequence { get; set; }
    }
}
