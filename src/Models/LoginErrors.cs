/*
 * Maps a login failure body's "error" and "error_description" JSON keys onto Error and
 * Description.
 */
using Newtonsoft.Json;

namespace iService.Models
{
    public class LoginErrors
    {
        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }

        [JsonProperty(PropertyName = "error_description")]
        public string Description { get; set; }
    }
}
