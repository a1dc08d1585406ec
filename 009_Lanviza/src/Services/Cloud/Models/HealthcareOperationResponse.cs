/*
 * Operation status by name; a missing done field reads as false, so the operation counts as not
 * finished.
 */
using Newtonsoft.Json;

namespace Lanviza.Services.Cloud.Models
{
    public class HealthcareOperationResponse
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "done")]
        public bool IsCompleted { get; set; }
    }
}
