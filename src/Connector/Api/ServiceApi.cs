using iService.Connector.Client;

namespace iService.Connector.Api
{
    /// <summary>
    /// Client for the service calls (token, service info, logout) of the server at basePath,
    /// for example http://host/LanneviaAPI.
    /// </summary>
    public class ServiceApi : ApiClient
    {
        public ServiceApi(string basePath) : base(basePath)
        {
        }
    }
}
