/*
 * Request body that asks for a teleradiology read; it names the organization, user, notification
 * channel and study metadata.
 */
using Newtonsoft.Json;

namespace Lanviza.Services.Cloud.Models
{
    public class TeleRadiologyReadRequestModel
    {
        [JsonProperty("organization")]
        public string organization { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("notificationChannelUrl")]
        public string WnsNotificationChannel { get; set; }

        [JsonProperty("studyMetaData")]
        public StudyMetadata StudyMetadata { get; set; }

        /// <summary>
        /// A public field, which Newtonsoft.Json serializes like a property; every new request
        /// starts as PENDING.
        /// </summary>
        [JsonProperty("status")]
        public string Status = "PENDING";
    }
}
