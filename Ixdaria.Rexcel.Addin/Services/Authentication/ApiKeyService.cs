/*
 * Supplies an "apikey" header built from the configured API key. Initialize reads the key and
 * raises AuthenticationUpdated, and every later ApiKey configuration change replaces the key and
 * raises the event again.
 */
using Ixdaria.Rexcel.Common.Config;

namespace Ixdaria.Rexcel.Addin.Services.Authentication
{
    public class ApiKeyService : IAuthService
    {
        private const string ApiKeyHeader = "apikey";

        private string _apiKey;

        public event AuthenticationUpdateEventHandler AuthenticationUpdated;
        
        public ApiKeyService()
        {
            // The subscription is made here and never removed, so key changes still raise
            // AuthenticationUpdated after Release. The listener has to decide whether this service
            // is the active one.
            Configuration.Instance.ConfigurationChanged += OnConfigurationChanged;
        }

        public void Initialize()
        {
            _apiKey = Configuration.Instance.GetApiKey();
            AuthenticationUpdated?.Invoke(this, BuildAuthHeader());
        }

        public void Release()
        {
            // Clears only the in-memory key; the stored configuration value stays for the next
            // Initialize.
            _apiKey = null;
        }

        private void OnConfigurationChanged(object sender,
            ConfigurationChangedEventArgs configurationChanged)
        {
            if (configurationChanged.Name == ConfigurationName.ApiKey)
            {
                _apiKey = configurationChanged.Value.ToString();
                AuthenticationUpdated?.Invoke(this, BuildAuthHeader());
            }
        }

        private AuthHeader BuildAuthHeader()
        {
            return new AuthHeader()
            {
                Name = ApiKeyHeader,
                Value = _apiKey
            };
        }
    }
}
