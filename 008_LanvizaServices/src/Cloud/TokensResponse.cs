/*
 * Maps the accessToken and idToken JSON fields of a login response's tokens object.
 */
using Newtonsoft.Json;

namespace Lanviza.Services.Cloud
{
    class TokensResponse
    {
        [JsonProperty("accessToken")] public string AccessToken { get; set; }
        [JsonProperty("idToken")] public string IdToken { get; set; }
    }
}
