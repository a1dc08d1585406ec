/*
 * Models a DICOM JSON sequence: the tag object holds a Value list whose items are themselves
 * tag-keyed objects, one for each failed instance.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lanviza.Services.Cloud.Models
{
    public class DicomWebFailedSopSequenceValue
    {
        [JsonProperty("00081155")]
        public CloudDicomValue SopInstanceUid { get; set; }
    }

    public class DicomWebFailedSopSequence
    {
        [JsonProperty("Value")]
        public IList<DicomWebFailedSopSequenceValue> Value { get; set; }
    }
}
