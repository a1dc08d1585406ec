/*
 * Keeps only the name field of a delete-study response; other fields are ignored.
 */
using Newtonsoft.Json;

namespace Lanviza.Services.Cloud.Models
{
    public class DeleteStudyResponse
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
