/*
 * Token pair with the access token's expiry, kept as a DateTimeOffset so its offset is preserved;
 * JSON keys match the property names.
 */
using Newtonsoft.Json;
using System;

namespace Lanviza.Services.Cloud.Models
{
    public class LoginResultModel
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTimeOffset AccessTokenExpiration { get; set; }
    }
}
