/*
 * Maps the "Message" key of a JSON object onto the Message property.
 */
using Newtonsoft.Json;

namespace iService.Models
{
    public class SingleMessage
    {
        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; }
    }
}
