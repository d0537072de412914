using System.Collections.Generic;

namespace iService.Connector.Client
{
    /// <summary>
    /// Headers sent with every call of one API client, such as the bearer token.
    /// </summary>
    public class Configuration
    {
        public IDictionary<string, string> DefaultHeader { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Sets the header, replacing a value it already had.
        /// </summary>
        public void AddDefaultHeader(string key, string value)
        {
            DefaultHeader[key] = value;
        }
    }
}
