using Newtonsoft.Json;

namespace iService.Connector.Model
{
    /// <summary>
    /// A bearer token from the token call; Expires is an RFC 1123 date.
    /// </summary>
    public class TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty(".expires")]
        public string Expires { get; set; }
    }
}
