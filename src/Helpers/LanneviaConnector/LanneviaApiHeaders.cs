/*
 * Prepares an API client for a call: it returns null when the service token has expired, and
 * otherwise adds a Bearer authorization header from the active token when the client has no
 * default headers yet or the token was just renewed.
 */
using iService.Connector.Client;
using System.Linq;
using iService.Enum;
using iService.Models;

namespace iService.Helpers.LanneviaConnector
{
    public static class LanneviaApiHeaders
    {
        private static ServiceTokenStatus CheckTokenResponse()
        {
            return LanneviaServiceApi.Instance.CheckTokenResponse(false);
        }

        public static IApiAccessor CheckApiHeader(IApiAccessor businessObjectApi)
        {
            var tokenStatus = CheckTokenResponse();
            if (tokenStatus == ServiceTokenStatus.Expired) return null;

            if (!businessObjectApi.Configuration.DefaultHeader.Any() ||
                tokenStatus == ServiceTokenStatus.Renewed)
            {
                businessObjectApi.Configuration.AddDefaultHeader("Authorization", "Bearer " + StaticData.Instance.ActiveToken.AccessToken);
            }

            return businessObjectApi;
        }
    }
}
