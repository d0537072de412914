using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// The answer of a CRM call. Code and Message are those of the first record in the answer's
    /// "data" list.
    /// </summary>
    public class ZohoResponse
    {
        /// <summary>
        /// Reads the code and message of a JSON answer.
        /// </summary>
        /// <param name="module">The module the call was made on.</param>
        /// <param name="method">The call that was made.</param>
        /// <param name="responseContent">The answer's body.</param>
        internal ZohoResponse(string module, string method, string responseContent)
        {
            var first = JObject.Parse(responseContent)["data"]?.First;
            Code = (string)first?["code"];
            Message = (string)first?["message"];
        }

        /// <summary>
        /// Gets the answer's code, "SUCCESS" when the call worked.
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// Gets the answer's message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Loads an XML answer into the derived response's properties; the base response has
        /// nothing of its own to load.
        /// </summary>
        /// <param name="parent">The root element of the answer.</param>
        internal virtual void LoadFromXml(XElement parent)
        {
        }
    }
}
