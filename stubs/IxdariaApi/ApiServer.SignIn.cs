// Stand-in for the Auth0 sign-in endpoints the add-in uses: /authorize, /oauth/token, /userinfo, /v2/logout.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;

namespace IxdariaApi
{
    public partial class ApiServer
    {
        private const int ExpiresIn = 3600;

        private readonly Dictionary<string, Grant> _codes = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _refreshTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, string> _accessTokens = new Dictionary<string, string>();

        private void AddSignInRoutes()
        {
            Add("GET", "/authorize", request => request.Query["login"] == "1" ? IssueCode(request.Query) : LoginPage(request.Query), true);
            Add("POST", "/authorize", request => IssueCode(request.Form()), true);
            Add("POST", "/oauth/token", Token, true);
            Add("GET", "/userinfo", UserInfo, true);
            Add("GET", "/v2/logout", request => ApiResponse.Html(200, "<html><body>Signed out.</body></html>"), true);
        }

        // An HTML form that posts the query's fields back to /authorize with the user name typed in.
        private ApiResponse LoginPage(NameValueCollection query)
        {
            var hidden = string.Concat(query.AllKeys.Where(key => key != null).Select(key =>
                $"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(key)}\" value=\"{WebUtility.HtmlEncode(query[key])}\">"));
            return ApiResponse.Html(200, "<html><body><h3>Ixdaria sign-in (stand-in)</h3><form method=\"post\" action=\"/authorize\">" + hidden +
                $"<input name=\"username\" value=\"{WebUtility.HtmlEncode(DefaultUser)}\"><input type=\"password\" name=\"password\">" +
                "<button type=\"submit\">Sign in</button></form></body></html>");
        }

        // 302 to redirect_uri?code=<new random code>; the code remembers client_id, redirect_uri and the user
        // (`username`, default the addin.json user). No redirect_uri → 400 invalid_request.
        private ApiResponse IssueCode(NameValueCollection fields)
        {
            var redirectUri = fields["redirect_uri"];
            if (string.IsNullOrEmpty(redirectUri))
            {
                return ApiResponse.Json(400, new { error = "invalid_request", error_description = "redirect_uri is required" });
            }

            var code = NewToken();
            lock (_lock)
            {
                _codes[code] = new Grant(string.IsNullOrEmpty(fields["username"]) ? DefaultUser : fields["username"], fields["client_id"], redirectUri);
            }

            return ApiResponse.Redirect(redirectUri + (redirectUri.Contains("?") ? "&" : "?") + "code=" + code);
        }

        // authorization_code: a code from /authorize (single use) with the same client_id and redirect_uri;
        // refresh_token: a refresh token issued here with the same client_id. Answer: a new random access token
        // (valid for the run), the refresh token (new for a code, the same on refresh), expires_in 3600.
        // Anything else → 403 {"error":"invalid_grant"}.
        private ApiResponse Token(ApiRequest request)
        {
            var form = request.Form();
            Grant grant = null;
            string refreshToken = form["refresh_token"];
            lock (_lock)
            {
                switch (form["grant_type"])
                {
                    case "authorization_code":
                        var code = form["code"] ?? "";
                        if (_codes.TryGetValue(code, out grant) && grant.ClientId == form["client_id"] && grant.RedirectUri == form["redirect_uri"])
                        {
                            _codes.Remove(code);
                            refreshToken = NewToken();
                            _refreshTokens[refreshToken] = grant;
                        }
                        else
                        {
                            grant = null;
                        }

                        break;
                    case "refresh_token":
                        if (!_refreshTokens.TryGetValue(refreshToken ?? "", out grant) || grant.ClientId != form["client_id"])
                        {
                            grant = null;
                        }

                        break;
                }

                if (grant == null)
                {
                    return ApiResponse.Json(403, new { error = "invalid_grant" });
                }

                var accessToken = NewToken();
                _accessTokens[accessToken] = grant.User;
                return ApiResponse.Json(200, new { access_token = accessToken, refresh_token = refreshToken, expires_in = ExpiresIn });
            }
        }

        // The bearer's user's names from the e-mail's local part split at dots ("jane.doe@…" → given_name Jane,
        // family_name Doe). No valid bearer → 401.
        private ApiResponse UserInfo(ApiRequest request)
        {
            var user = BearerUser(request);
            if (user == null)
            {
                return ApiResponse.Message(401, "Unauthorized");
            }

            var names = user.Split('@')[0].Split('.').Select(part => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(part)).ToArray();
            return ApiResponse.Json(200, new { given_name = names[0], family_name = string.Join(" ", names.Skip(1)) });
        }

        /// <summary>The user of `Authorization: Bearer <token>` when the token is the start jwt or one issued at /oauth/token.</summary>
        private string BearerUser(ApiRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var token = header.Substring(7).Trim();
            if (_jwt != null && token == _jwt)
            {
                return DefaultUser;
            }

            lock (_lock)
            {
                return _accessTokens.TryGetValue(token, out var user) ? user : null;
            }
        }

        private static string NewToken() => Guid.NewGuid().ToString("N");

        private class Grant
        {
            public string User { get; }
            public string ClientId { get; }
            public string RedirectUri { get; }

            public Grant(string user, string clientId, string redirectUri)
            {
                User = user;
                ClientId = clientId;
                RedirectUri = redirectUri;
            }
        }
    }
}
