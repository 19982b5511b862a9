// Stand-in for the Auth0.AuthenticationApi.Builders URL builders (authorize and logout URLs) that OAuthService uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Auth0.AuthenticationApi.Models;

namespace Auth0.AuthenticationApi.Builders
{
    public abstract class UrlBuilder
    {
        private readonly string _url;
        private readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        protected UrlBuilder(string url)
        {
            _url = url;
        }

        /// <summary>Adds `name=value` (escaped), or a bare `name` when the value is null.</summary>
        protected void AddParameter(string name, string value)
        {
            // Setting the same parameter twice appends it again, so it appears twice in the URL;
            // the Auth0 SDK's builder keeps one value per name, the last one set.
            _parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public Uri Build()
        {
            var query = _parameters.Select(p => p.Value == null ? p.Key : p.Key + "=" + Uri.EscapeDataString(p.Value));
            return new Uri(_url + "?" + string.Join("&", query));
        }
    }

    /// <summary>{domain}/authorize?response_type=…&amp;client_id=…&amp;audience=…&amp;redirect_uri=…&amp;scope=… in call order.</summary>
    public class AuthorizationUrlBuilder : UrlBuilder
    {
        public AuthorizationUrlBuilder(string baseUrl) : base(baseUrl + "/authorize")
        {
        }

        public AuthorizationUrlBuilder WithResponseType(AuthorizationResponseType responseType)
        {
            AddParameter("response_type", responseType.ToString().ToLowerInvariant());
            return this;
        }

        public AuthorizationUrlBuilder WithClient(string clientId)
        {
            AddParameter("client_id", clientId);
            return this;
        }

        public AuthorizationUrlBuilder WithAudience(string audience)
        {
            AddParameter("audience", audience);
            return this;
        }

        public AuthorizationUrlBuilder WithRedirectUrl(string redirectUrl)
        {
            AddParameter("redirect_uri", redirectUrl);
            return this;
        }

        public AuthorizationUrlBuilder WithScope(string scope)
        {
            AddParameter("scope", scope);
            return this;
        }
    }

    /// <summary>{domain}/v2/logout?client_id=…&amp;federated.</summary>
    public class LogoutUrlBuilder : UrlBuilder
    {
        public LogoutUrlBuilder(string baseUrl) : base(baseUrl + "/v2/logout")
        {
        }

        public LogoutUrlBuilder WithClientId(string clientId)
        {
            AddParameter("client_id", clientId);
            return this;
        }

        public LogoutUrlBuilder Federated()
        {
            AddParameter("federated", null);
            return this;
        }
    }
}
