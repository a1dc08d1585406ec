/*
 * One instance entry from a DICOMweb listing; it reads only the SOP instance and series UID tags.
 */
using Newtonsoft.Json;

namespace Lanviza.Services.Cloud.Models
{
    public class DicomWebInstanceItem
    {
        [JsonProperty("00080018")]
        public CloudDicomValue SopInstanceUid { get; set; }

        [JsonProperty("0020000E")]
        public CloudDicomValue SeriesInstanceUid { get; set; }
    }
}
