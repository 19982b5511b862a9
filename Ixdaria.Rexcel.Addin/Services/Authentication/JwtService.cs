/*
 * Supplies an "Authorization: Bearer <token>" header from the configured JWT. Initialize reads the
 * token and raises AuthenticationUpdated, and every later Jwt configuration change replaces the
 * token and raises the event again, even after Release.
 */
using Ixdaria.Rexcel.Common.Config;

namespace Ixdaria.Rexcel.Addin.Services.Authentication
{
    public class JwtService : IAuthService
    {
        private const string JwtHeader = "Authorization";

        private string _jwt;

        public event AuthenticationUpdateEventHandler AuthenticationUpdated;

        public JwtService()
        {
            Configuration.Instance.ConfigurationChanged += OnConfigurationChanged;
        }

        public void Initialize()
        {
            _jwt = Configuration.Instance.GetJwt();
            AuthenticationUpdated?.Invoke(this, BuildAuthHeader());
        }

        public void Release()
        {
            // Only the in-memory token is cleared; the configured value stays for the next
            // Initialize.
            _jwt = null;
        }

        private void OnConfigurationChanged(object sender,
            ConfigurationChangedEventArgs configurationChanged)
        {
            if (configurationChanged.Name == ConfigurationName.Jwt)
            {
                _jwt = configurationChanged.Value.ToString();
                AuthenticationUpdated?.Invoke(this, BuildAuthHeader());
            }
        }

        /// <summary>
        /// When _jwt is null, the concatenation yields just "Bearer ", because C# treats a null
        /// string as empty here.
        /// </summary>
        private AuthHeader BuildAuthHeader()
        {
            return new AuthHeader()
            {
                Name = JwtHeader,
                Value = "Bearer " + _jwt
            };
        }
    }
}
