/*
 * Process-wide holder of the current authentication header. Setting or clearing it stores the
 * value and then raises AuthenticationHeadersChanged with that value. Subscribers run
 * synchronously inside SetAuthHeader and learn of every change, including a logout, where the
 * argument is null.
 */
using System;

namespace Ixdaria.Rexcel.Common.Config
{
    /// <summary>Holds the header of the current authentication (null when not authenticated).</summary>
    public class AuthenticationConfiguration
    {
        public static AuthenticationConfiguration Instance { get; } = new AuthenticationConfiguration();

        private AuthHeader _authHeader;

        public event EventHandler<AuthHeader> AuthenticationHeadersChanged;

        private AuthenticationConfiguration()
        {
        }

        public AuthHeader GetAuthHeader()
        {
            return _authHeader;
        }

        public void SetAuthHeader(AuthHeader authHeader)
        {
            _authHeader = authHeader;
            AuthenticationHeadersChanged?.Invoke(this, authHeader);
        }

        public void ClearAuthHeader()
        {
            SetAuthHeader(null);
        }
    }
}
