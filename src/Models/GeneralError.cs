/*
 * Maps a JSON error report onto properties through Newtonsoft.Json attributes, with the
 * busObPublicId, busObRecId, errorCode, errorMessage and hasError keys each bound to one property.
 */
using Newtonsoft.Json;

namespace iService.Models
{
    public class GeneralError
    {
        [JsonProperty(PropertyName = "busObPublicId")]
        public string BusObPublicId { get; set; }

        [JsonProperty(PropertyName = "busObRecId")]
        public string BusObRecId { get; set; }

        [JsonProperty(PropertyName = "errorCode")]
        public string ErrorCode { get; set; }

        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// A body with no hasError key leaves HasError at false.
        /// </summary>
        [JsonProperty(PropertyName = "hasError")]
        public bool HasError { get; set; }
    }
}
