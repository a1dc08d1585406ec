using Newtonsoft.Json;

namespace Lanviza.Services.Cloud
{
    // Model bind for networking deserialize only
    class LoginResult
    {
        [JsonProperty("tokens")] 
        public TokensResponse Tokens { get; set; }
    }
}
