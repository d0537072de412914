using System;
using System.Linq;
using iService.Connector.Client;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// What the data wrappers share: the call to the server at LanneviaServiceApi.Instance.EndPoint
    /// with the current bearer token, and the handling of a failed call.
    /// </summary>
    public abstract class LanneviaApiBase
    {
        /// <summary>
        /// Runs the call on a new client that LanneviaApiHeaders has given the token in force now
        /// (renewing it first when needed), so a token renewed by another wrapper is never stale
        /// here. A failed call returns null and is shown when displayError is set.
        /// </summary>
        protected static T Call<T>(Func<ApiClient, T> call, bool displayError)
        {
            try
            {
                var api = LanneviaApiHeaders.CheckApiHeader(new ApiClient(LanneviaServiceApi.Instance.EndPoint))
                          ?? throw new ApiException(401, "No valid token", null);
                return call((ApiClient)api);
            }
            catch (ApiException e)
            {
                if (displayError)
                {
                    Display.DisplayMessage(e);
                }
                return default;
            }
        }

        /// <summary>
        /// A value escaped for use as one segment or query value of a route.
        /// </summary>
        protected static string Segment(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// A query string of the values that are not null, booleans as true/false; empty when
        /// none is set.
        /// </summary>
        protected static string Query(params (string Name, object Value)[] values)
        {
            var set = values.Where(x => x.Value != null)
                            .Select(x => x.Name + "=" + Segment(x.Value is bool b ? (b ? "true" : "false") : x.Value.ToString()))
                            .ToList();
            return set.Any() ? "?" + string.Join("&", set) : string.Empty;
        }
    }
}
