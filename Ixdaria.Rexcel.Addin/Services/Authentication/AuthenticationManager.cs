/*
 * Singleton that owns one service per authentication method and keeps the shared auth header in
 * step with the method the configuration selects. Init must run first: it initializes the
 * configured service and starts watching configuration. When the method setting changes, the old
 * service is released and the new one initialized. A service's AuthenticationUpdated reaches
 * AuthenticationConfiguration and AuthenticationReady only when that service matches the
 * configured method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixdaria.Rexcel.Common.Config;
using log4net;

namespace Ixdaria.Rexcel.Addin.Services.Authentication
{
    public class AuthenticationManager
    {
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public enum AuthMethod
        {
            ApiKey,
            OAuth,
            Jwt
        }

        public delegate void AuthenticationReadyEventHandler(object sender);

        public static AuthenticationManager Instance { get; }

        private readonly Dictionary<AuthMethod, IAuthService> _authServices =
            new Dictionary<AuthMethod, IAuthService>();

        private IAuthService _activatedService;

        static AuthenticationManager()
        {
            Instance = new AuthenticationManager();
        }


        /// <summary>
        /// All three services are registered and subscribed to up front, so GetOAuthService and the
        /// dictionary lookups below find an entry for each AuthMethod value.
        /// </summary>
        private AuthenticationManager()
        {
            RegisterService(AuthMethod.ApiKey, new ApiKeyService());
            RegisterService(AuthMethod.OAuth, new OAuthService());
            RegisterService(AuthMethod.Jwt, new JwtService());
        }

        public event AuthenticationReadyEventHandler AuthenticationReady;

        public void Init()
        {
            Log.Info("Auth method: " + GetCurrentAuthMethod().ToString());
            IAuthService authService = GetCurrentAuthService();
            authService.Initialize();
            _activatedService = authService;
            Configuration.Instance.ConfigurationChanged += OnConfigurationChanged;
        }

        public AuthMethod GetCurrentAuthMethod()
        {
            // A missing or unrecognised setting falls back to ApiKey, so a value such as "Basic"
            // behaves like "ApiKey". TryParse is case-sensitive here, so "apikey" also falls back.
            if (!Enum.TryParse(Configuration.Instance.GetAuthMethod(), out AuthMethod authMethod))
            {
                return AuthMethod.ApiKey;
            }

            return authMethod;
        }

        public List<string> GetAuthMethods()
        {
            return Enum.GetNames(typeof(AuthMethod)).ToList();
        }

        public OAuthService GetOAuthService()
        {
            // The cast holds because the constructor registers an OAuthService under this key.
            return (OAuthService)_authServices[AuthMethod.OAuth];
        }
        private void RegisterService(AuthMethod method, IAuthService service)
        {
            _authServices.Add(method, service);
            service.AuthenticationUpdated += OnAuthenticationUpdated;
        }

        private IAuthService GetCurrentAuthService()
        {
            return _authServices[GetCurrentAuthMethod()];
        }

        private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs configurationChanged)
        {
            if (configurationChanged.Name == ConfigurationName.AuthMethod)
            {
                // If the new value doesn't parse, authMethod keeps its default value, ApiKey.
                Enum.TryParse(configurationChanged.Value.ToString(), out AuthMethod authMethod);
                // Selecting the method that is already active does nothing, so the service isn't
                // released and re-initialized.
                if (_activatedService == _authServices[authMethod])
                {
                    return;
                }

                Log.Info("Auth method changed to " + authMethod.ToString());
                // The old header is cleared first, so requests don't carry the previous method's
                // header while the new service obtains its own, which OAuth does asynchronously.
                AuthenticationConfiguration.Instance.ClearAuthHeader();
                _activatedService?.Release();
                // Initialize may raise AuthenticationUpdated synchronously, as ApiKeyService and
                // JwtService do. OnAuthenticationUpdated checks GetCurrentAuthService, not
                // _activatedService, so it accepts that update only if the configuration already
                // reports the new method.
                _authServices[authMethod].Initialize();
                _activatedService = _authServices[authMethod];
            }
        }

        private void OnAuthenticationUpdated(IAuthService authService, AuthHeader authHeader)
        {
            // Services stay subscribed to configuration after Release, so an inactive one can
            // still raise updates, and those are dropped here. For example, with ApiKey selected,
            // a Jwt setting change raises an update from JwtService that is ignored.
            if (authService != GetCurrentAuthService())
            {
                return;
            }

            AuthenticationConfiguration.Instance.SetAuthHeader(authHeader);
            AuthenticationReady?.Invoke(this);
        }
    }
}
