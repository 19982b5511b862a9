// Stand-in for the Auth0.AuthenticationApi.Models types that OAuthService uses.
using Newtonsoft.Json;

namespace Auth0.AuthenticationApi.Models
{
    public enum AuthorizationResponseType
    {
        Code
    }

    public class AuthorizationCodeTokenRequest
    {
        public string Code { get; set; }
        public string ClientId { get; set; }
        public string RedirectUri { get; set; }
    }

    public class RefreshTokenRequest
    {
        public string RefreshToken { get; set; }
        public string ClientId { get; set; }
    }

    /// <summary>
    /// Only three token fields are mapped here; Auth0's class also carries the ID token and the
    /// token type.
    /// </summary>
    public class AccessTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
