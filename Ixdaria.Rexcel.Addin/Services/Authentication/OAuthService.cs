/*
 * Signs the user in through an OAuth authorization-code flow hosted in an Excel side pane and
 * keeps the access token fresh. Initialize either refreshes from a stored refresh token or loads
 * the login page, and the web component's AuthCodeReady event leads to FetchToken. The code
 * exchange and a refresh both end in ProcessToken. It stores the tokens, raises
 * AuthenticationUpdated with a bearer header and schedules a Quartz job that calls RefreshToken
 * again at expiry. The job reaches this instance through AuthenticationManager's singleton, and
 * Release and Logout shut the scheduler down.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Auth0.AuthenticationApi;
using Auth0.AuthenticationApi.Models;
using Ixdaria.Rexcel.Addin.Gui.Components;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Http;
using ExcelDna.Integration.CustomUI;
using log4net;
using Newtonsoft.Json;
using Quartz;
using Quartz.Impl;

namespace Ixdaria.Rexcel.Addin.Services.Authentication
{
    public class OAuthService : IAuthService
    {
        private const string AuthHeaderName = "authorization";

        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised when the sign-in state flips, unlike AuthenticationUpdated, which fires on every
        /// new token.
        /// </summary>
        public delegate void AuthenticationStatusEventHandler(IAuthService sender);

        private readonly AuthenticationApiClient _authenticationApiClient;

        private readonly string _authDomain;

        private readonly string _clientId;

        private string _accessToken;

        private CustomTaskPane _authTaskPane;

        /// <summary>
        /// Set after the first successful token so that later refreshes don't raise
        /// AuthenticationStatusChanged again.
        /// </summary>
        private bool _isAlreadyLoggedIn;

        /// <summary>
        /// Guards the web component's Init so it runs at most once per instance.
        /// </summary>
        private bool _isWebComponentLoaded;

        private OAuthWebComponent _oAuthWebComponent;

        /// <summary>
        /// Kept in memory and also persisted through Configuration, so a later Initialize can sign
        /// in without the login page.
        /// </summary>
        private string _refreshTokenCode;

        /// <summary>
        /// Created lazily by GetScheduler and created again once shut down, because
        /// StopRefreshTokenJob shuts the scheduler down rather than deleting the job.
        /// </summary>
        private IScheduler _scheduler;

        public event AuthenticationStatusEventHandler AuthenticationStatusChanged;
        public event AuthenticationUpdateEventHandler AuthenticationUpdated;

        public OAuthService()
        {
            _authDomain = Configuration.Instance.GetAuthDomain();
            _clientId = Configuration.Instance.GetClientId();
            _authenticationApiClient = new AuthenticationApiClient(_authDomain);
        }

        public void Initialize()
        {
            // Builds the hidden task pane first so the login page has a component to load into.
            GetAuthWebComponent();
            _refreshTokenCode = Configuration.Instance.GetRefreshToken();
            if (!string.IsNullOrEmpty(_refreshTokenCode))
            {
                // With a stored refresh token, the user is signed in without showing the pane.
                RefreshToken();
            }
            else
            {
                // Loads the login page into the pane without showing it; OpenLoginSidePanel is
                // what makes the pane visible.
                OpenLoginPage();
            }
        }

        /// <summary>
        /// Callers can't await this async void method. _refreshTokenCode is cleared only after the
        /// scheduler has shut down. The persisted refresh token is kept here, unlike in Logout.
        /// </summary>
        public async void Release()
        {
            _accessToken = null;
            _isAlreadyLoggedIn = false;
            await StopRefreshTokenJob();
            _refreshTokenCode = null;
            if (_authTaskPane != null)
            {
                _authTaskPane.Visible = false;
            }
        }

        public bool IsLoggedIn()
        {
            // Only a held access token counts as logged in; a refresh token alone doesn't.
            return _accessToken != null;
        }

        public void OpenLoginSidePanel()
        {
            OpenLoginPage();
            ShowAuthSidebar();
        }

        public void Logout()
        {
            Log.Debug("Logout...");
            // Wait blocks until the scheduler is down, so no scheduled refresh fires after this
            // point.
            StopRefreshTokenJob().Wait();
            GetAuthWebComponent().Navigate(GetLogoutUri());
            _accessToken = null;
            _refreshTokenCode = null;
            _isAlreadyLoggedIn = false;
            // An empty stored refresh token makes the next Initialize open the login page instead
            // of refreshing.
            Configuration.Instance.SetRefreshToken(string.Empty);
            AuthenticationStatusChanged?.Invoke(this);
            // The header raised here is "Bearer " with no token, because _accessToken is now null.
            AuthenticationUpdated?.Invoke(this, BuildAuthHeader());
        }

        public void RefreshToken()
        {
            Log.Debug("Refresh token...");
            // Release and Logout set this to null, so a job or caller that reaches here after
            // sign-out only logs and returns.
            if (_refreshTokenCode == null)
            {
                Log.Warn("Refresh token doesn't exist");
                return;
            }

            var refreshTokenRequest = new RefreshTokenRequest()
            {
                RefreshToken = _refreshTokenCode,
                ClientId = _clientId
            };

            // Returns at once, and ProcessToken runs as a continuation when the token endpoint
            // answers, whether the request succeeded or failed.
            _authenticationApiClient
                .GetTokenAsync(refreshTokenRequest)
                .ContinueWith(ProcessToken);
        }

        #region Auth Web Component

        private void BuildAuthenticationWebComponent()
        {
            _authTaskPane =
                CustomTaskPaneFactory.CreateCustomTaskPane(typeof(OAuthWebComponent), "Authentication");
            _authTaskPane.Visible = false;
            // The width scales with Windows display scaling. For example, a factor of 1.5 gives
            // 480, and the cast drops any fraction.
            _authTaskPane.Width = (int)(320f * Window.WindowsScalingFactor());
            _authTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
            _oAuthWebComponent = (OAuthWebComponent)_authTaskPane.ContentControl;
            // The authorization code from the login page arrives through this event, and
            // OnAuthCodeReady turns it into a token exchange.
            _oAuthWebComponent.AuthCodeReady += OnAuthCodeReady;
        }

        #endregion

        private AuthHeader BuildAuthHeader()
        {
            return new AuthHeader()
            {
                Name = AuthHeaderName,
                Value = "Bearer " + _accessToken
            };
        }

        private void OpenLoginPage()
        {
            if (!_isWebComponentLoaded)
            {
                GetAuthWebComponent().Init();
                _isWebComponentLoaded = true;
            }

            GetAuthWebComponent().Navigate(GetAuthorizationUri());
        }

        private void FetchToken(string authCode)
        {
            // The redirect URI has to equal the one sent in GetAuthorizationUri for the code
            // exchange to be accepted.
            var authorizationCodeTokenRequest = new AuthorizationCodeTokenRequest
            {
                Code = authCode,
                ClientId = _clientId,
                RedirectUri = "https://" + _authDomain + "/mobile"
            };

            _authenticationApiClient
                .GetTokenAsync(authorizationCodeTokenRequest)
                .ContinueWith(ProcessToken);
        }

        private void ProcessToken(Task<AccessTokenResponse> accessTokenResponseTask)
        {
            try
            {
                // Result rethrows a failed request wrapped in an AggregateException, and the catch
                // below turns that into a signed-out state.
                var accessTokenResponse = accessTokenResponseTask.Result;
                // A response may omit the refresh token, and the previous one is then kept.
                if (accessTokenResponse.RefreshToken != null)
                {
                    _refreshTokenCode = accessTokenResponse.RefreshToken;
                    Configuration.Instance.SetRefreshToken(accessTokenResponse.RefreshToken);
                }

                _accessToken = accessTokenResponse.AccessToken;
                // The refresh job is set for ExpiresIn seconds from now, so 86400 gives one day.
                // It replaces any job already pending.
                ScheduleRefreshTokenJob(accessTokenResponse.ExpiresIn);
                AuthenticationUpdated?.Invoke(this, BuildAuthHeader());
                // Status changes are raised only on the first successful token, not on each
                // refresh.
                if (!_isAlreadyLoggedIn)
                {
                    AuthenticationStatusChanged?.Invoke(this);
                }

                _isAlreadyLoggedIn = true;
                // GetUserName makes a blocking HTTP call on each token processed, only to build
                // this log line.
                Log.Debug("Authenticated as: " + GetUserName());
            }
            catch (Exception ex)
            {
                Log.Error("ProcessToken error:");
                Log.Error(ex);
                // Any failure, including a rejected refresh token, leaves the service signed out
                // and reports the change. No new refresh is scheduled in this case.
                _accessToken = null;
                _isAlreadyLoggedIn = false;
                AuthenticationStatusChanged?.Invoke(this);
            }
        }

        private OAuthWebComponent GetAuthWebComponent()
        {
            if (_oAuthWebComponent == null)
            {
                // The task pane and component are created on first use and reused after that.
                BuildAuthenticationWebComponent();
            }

            return _oAuthWebComponent;
        }

        private void OnAuthCodeReady(object sender, string authCode)
        {
            // The pane is hidden as soon as a code arrives.
            _authTaskPane.Visible = false;
            FetchToken(authCode);
        }

        private Uri GetAuthorizationUri()
        {
            // The offline_access scope asks the authorization server for a refresh token, which
            // ProcessToken stores. The audience is the configured Ixdaria URL.
            var authorizationUrlBuilder = _authenticationApiClient
                .BuildAuthorizationUrl()
                .WithResponseType(AuthorizationResponseType.Code)
                .WithClient(_clientId)
                .WithAudience(Configuration.Instance.GetIxdariaURL())
                .WithRedirectUrl("https://" + _authDomain + "/mobile")
                .WithScope("openid profile offline_access");
            return authorizationUrlBuilder.Build();
        }

        private Uri GetLogoutUri()
        {
            // Federated also signs out of the upstream identity provider, not only the auth
            // domain.
            var logoutUrlBuilder = _authenticationApiClient
                .BuildLogoutUrl()
                .WithClientId(_clientId)
                .Federated();
            return logoutUrlBuilder.Build();
        }

        #region HTTP

        private string GetUserName()
        {
            try
            {
                // Requests "userinfo" relative to the auth domain's https root and joins the given
                // and family names. Any exception yields null instead of failing token processing.
                var httpClient =
                    new GenericHttpClient(
                        Configuration.Instance,
                        "",
                        "https://" + _authDomain + "/");
                var openIdUser = httpClient.DoGet<OAuthUser>("userinfo").Result.Content;
                return openIdUser.GivenName + " " + openIdUser.FamilyName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region GUI

        private void ShowAuthSidebar()
        {
            // The pane has to exist already; OpenLoginSidePanel makes sure of this by calling
            // OpenLoginPage first.
            _authTaskPane.Visible = true;
            GetAuthWebComponent().IsZoomEnabled = true;
        }

        #endregion

        #region Scheduler handling

        /// <summary>
        /// This async void method runs in the background, so its errors are only logged. The old
        /// scheduler is shut down first, which drops any pending job, so the fixed "OAuthService"
        /// identity doesn't collide.
        /// </summary>
        private async void ScheduleRefreshTokenJob(int timeoutInSeconds)
        {
            try
            {
                await StopRefreshTokenJob();
                var scheduler = await GetScheduler();
                var jobDetail = BuildJobDetail();
                var trigger = BuildTrigger(timeoutInSeconds);
                Log.Debug(string.Format("Refreshing token in {0} seconds...", timeoutInSeconds));
                await scheduler.ScheduleJob(jobDetail, trigger);
            }
            catch (Exception ex)
            {
                Log.Error("Scheduler error:");
                Log.Error(ex);
            }
        }

        private async Task StopRefreshTokenJob()
        {
            try
            {
                var scheduler = await GetScheduler();
                await scheduler.Shutdown();
            }
            catch (Exception ex)
            {
                Log.Error("Scheduler error:");
                Log.Error(ex);
            }
        }

        private async Task<IScheduler> GetScheduler()
        {
            // A shut-down Quartz scheduler can't be restarted, so a new one is obtained from the
            // factory and started.
            if (_scheduler != null && !_scheduler.IsShutdown)
            {
                return _scheduler;
            }

            _scheduler = await new StdSchedulerFactory().GetScheduler();
            await _scheduler.Start();
            return _scheduler;
        }

        private static IJobDetail BuildJobDetail()
        {
            return JobBuilder.Create<RefreshTokenJob>()
                .WithIdentity("OAuthService")
                .Build();
        }

        /// <summary>
        /// The trigger fires once, timeoutInSeconds from now, and never repeats, so each processed
        /// token schedules its own next refresh.
        /// </summary>
        private static ITrigger BuildTrigger(int timeoutInSeconds)
        {
            return TriggerBuilder.Create()
                .WithIdentity("OAuthService")
                .StartAt(DateBuilder.FutureDate(timeoutInSeconds, IntervalUnit.Second))
                .Build();
        }

        #endregion
    }

    #region Support class for serialization

    /// <summary>
    /// Quartz creates this job itself and passes it no reference to the service, so it reaches the
    /// live OAuthService through AuthenticationManager's singleton. The refresh only starts here,
    /// and ProcessToken handles the result asynchronously.
    /// </summary>
    class RefreshTokenJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            AuthenticationManager.Instance.GetOAuthService().RefreshToken();
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Holds the two name claims read from the userinfo response.
    /// </summary>
    class OAuthUser
    {
        [JsonProperty("given_name")]
        public string GivenName { get; set; }

        [JsonProperty("family_name")]
        public string FamilyName { get; set; }
    }

    #endregion
}
