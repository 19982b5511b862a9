// Stand-in for Auth0.AuthenticationApi.AuthenticationApiClient (Auth0 .NET SDK): only what OAuthService calls.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Auth0.AuthenticationApi.Builders;
using Auth0.AuthenticationApi.Models;
using Newtonsoft.Json;

namespace Auth0.AuthenticationApi
{
    public class AuthenticationApiClient
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly string _baseUrl;

        /// <summary>https://{domain}, as Auth0 does; http:// for 127.0.0.1 and localhost (any port), where the API stand-in serves.</summary>
        public AuthenticationApiClient(string domain)
        {
            var host = domain.Split(':')[0];
            _baseUrl = (host == "127.0.0.1" || host == "localhost" ? "http://" : "https://") + domain;
        }

        public Task<AccessTokenResponse> GetTokenAsync(AuthorizationCodeTokenRequest request)
        {
            return PostToken(new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "client_id", request.ClientId },
                { "code", request.Code },
                { "redirect_uri", request.RedirectUri }
            });
        }

        public Task<AccessTokenResponse> GetTokenAsync(RefreshTokenRequest request)
        {
            return PostToken(new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", request.ClientId },
                { "refresh_token", request.RefreshToken }
            });
        }

        public AuthorizationUrlBuilder BuildAuthorizationUrl()
        {
            return new AuthorizationUrlBuilder(_baseUrl);
        }

        public LogoutUrlBuilder BuildLogoutUrl()
        {
            return new LogoutUrlBuilder(_baseUrl);
        }

        /// <summary>POSTs the form to {domain}/oauth/token; a non-success answer throws HttpRequestException with its body.</summary>
        private async Task<AccessTokenResponse> PostToken(Dictionary<string, string> form)
        {
            using (var content = new FormUrlEncodedContent(form))
            using (var response = await HttpClient.PostAsync(_baseUrl + "/oauth/token", content).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // Here a failure throws HttpRequestException carrying the status and the body;
                    // the Auth0 SDK instead throws its own API exception type with the parsed
                    // error.
                    throw new HttpRequestException($"Token request failed ({(int)response.StatusCode}): {body}");
                }

                return JsonConvert.DeserializeObject<AccessTokenResponse>(body);
            }
        }
    }
}
