using System;
using System.Collections.Generic;
using System.Globalization;
using iService.Connector.Api;
using iService.Connector.Client;
using iService.Connector.Model;
using iService.Enum;
using iService.Models;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// The session with the server: where it is, who logs in, and the bearer token the other
    /// wrappers send (StaticData.Instance.ActiveToken).
    /// </summary>
    public class LanneviaServiceApi
    {
        private static LanneviaServiceApi _instance;

        /// <summary>
        /// Created on first use; set to null to start a new session.
        /// </summary>
        public static LanneviaServiceApi Instance
        {
            get => _instance ?? (_instance = new LanneviaServiceApi());
            set => _instance = value;
        }

        public ServiceApi ServiceApi { get; set; }
        public string ClientId { get; set; }

        /// <summary>
        /// The server address the other wrappers call, for example http://host/LanneviaAPI.
        /// </summary>
        public string EndPoint { get; set; }

        /// <summary>
        /// The user's login; null, with Password, for the anonymous client of self-service.
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }
        public AuthModes AuthMode { get; set; } = AuthModes.Internal;

        /// <summary>
        /// Asks the server about itself; needs no token.
        /// </summary>
        public ServiceInfoResponse ServiceGetServiceInfoV1(bool displayError = false)
        {
            try
            {
                return ServiceApi.Get<ServiceInfoResponse>("api/V1/serviceinfo");
            }
            catch (ApiException e)
            {
                if (displayError)
                {
                    Display.DisplayMessage(e);
                }
                return null;
            }
        }

        /// <summary>
        /// Logs in with ClientId and the user's credentials (the client id alone when UserName is
        /// null); null when refused.
        /// </summary>
        public TokenResponse GetServiceToken(bool displayError = true)
        {
            return RequestToken(GrantTypes.password, null, displayError);
        }

        /// <summary>
        /// Makes sure ActiveToken holds a token that is good for five more minutes: Success when it
        /// already does, Renewed after a refresh or new login, and when no token can be had Failed
        /// if there was none before (a login) or Expired if the one held has run out.
        /// </summary>
        public ServiceTokenStatus CheckTokenResponse(bool displayMessage = true)
        {
            var token = StaticData.Instance.ActiveToken;
            if (!string.IsNullOrEmpty(token?.AccessToken) &&
                DateTimeOffset.Parse(token.Expires, CultureInfo.InvariantCulture).AddMinutes(-5) > DateTimeOffset.Now)
            {
                return ServiceTokenStatus.Success;
            }

            var renewed = (string.IsNullOrEmpty(token?.RefreshToken) ? null : RequestToken(GrantTypes.refresh_token, token.RefreshToken, false))
                          ?? GetServiceToken(displayMessage);
            if (renewed == null)
            {
                return token == null ? ServiceTokenStatus.Failed : ServiceTokenStatus.Expired;
            }

            StaticData.Instance.ActiveToken = renewed;
            return ServiceTokenStatus.Renewed;
        }

        /// <summary>
        /// Ends the token on the server and clears ActiveToken, so the next call logs in again.
        /// </summary>
        public void ServiceLogoutUserV1(bool displayError = false)
        {
            var accessToken = StaticData.Instance.ActiveToken?.AccessToken;
            if (string.IsNullOrEmpty(accessToken))
            {
                return;
            }

            try
            {
                var api = new ApiClient(ServiceApi.BasePath);
                api.Configuration.AddDefaultHeader("Authorization", "Bearer " + accessToken);
                api.Delete("api/V1/logout");
            }
            catch (ApiException e)
            {
                if (displayError)
                {
                    Display.DisplayMessage(e);
                }
            }

            StaticData.Instance.ActiveToken = new TokenResponse();
        }

        private TokenResponse RequestToken(GrantTypes grantType, string refreshToken, bool displayError)
        {
            var login = grantType == GrantTypes.password;
            try
            {
                return ServiceApi.PostForm<TokenResponse>("token?auth_mode=" + AuthMode, new Dictionary<string, string>
                {
                    ["grant_type"] = grantType.ToString(),
                    ["client_id"] = ClientId,
                    ["username"] = login ? UserName : null,
                    ["password"] = login ? Password : null,
                    ["refresh_token"] = refreshToken
                });
            }
            catch (ApiException e)
            {
                if (displayError)
                {
                    Display.LoginErrorMessage(e);
                }
                return null;
            }
        }
    }
}
