using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Ixdaria.Rexcel.Common.Config;
using log4net;
using static Ixdaria.Rexcel.Http.ConnectionStatus;

namespace Ixdaria.Rexcel.Http
{
    public static class ConnectionTester
    {
        private const string UserAgent = "Rexcel/ConnectionTester";
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static string UrlApi => Configuration.Instance.GetIxdariaURL();
        /// <summary>
        /// The connection is probed by POSTing one asset id; any 2xx response counts as connected.
        /// </summary>
        private const string TestUrl = "cerberus/assets/bulk";
        private const string TestContent = @"[""cash/CHF""]";

        public static async Task<ConnectionStatus> TestConnection(string apiKey)
        {
            return await TestConnection(apiKey, GetProxy());
        }

        public static async Task<ConnectionStatus> TestConnection(string apiKey, IWebProxy proxy)
        {
            // Note: dispose will take care of disposing the handler
            return await TestConnection(GetHttpClient(proxy, apiKey));
        }

        /// <summary>
        /// Always disposes httpClient, so it cannot be reused after this call. Any 2xx gives
        /// Success, 401 or 403 gives Authentication, and HttpRequestException gives Network. Every
        /// other status code or exception gives Other.
        /// </summary>
        public static async Task<ConnectionStatus> TestConnection(HttpClient httpClient)
        {
            try
            {
                var response = await httpClient.PostAsync(TestUrl, new StringContent(TestContent, Encoding.UTF8, "application/json"));
                if (response.IsSuccessStatusCode) return new ConnectionStatus { Success = true };
                if (response.HasAuthenticationError()) return new ConnectionStatus { Error = ErrorType.Authentication };
            }
            catch (HttpRequestException e)
            {
                // Logs the inner exception when present, since HttpRequestException carries the
                // underlying cause there.
                Log.Error(e.InnerException ?? e);
                return new ConnectionStatus { Error = ErrorType.Network };
            }
            catch (Exception e)
            {
                // Includes the TaskCanceledException thrown on timeout; the result ends as
                // ErrorType.Other.
                Log.Error(e);
            }
            finally
            {
                httpClient?.Dispose();
            }

            return new ConnectionStatus { Error = ErrorType.Other };
        }

        /// <summary>
        /// Both 401 and 403 count as authentication errors.
        /// </summary>
        private static bool HasAuthenticationError(this HttpResponseMessage response)
        {
            return response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized;
        }

        private static HttpClient GetHttpClient(IWebProxy proxy, string apiKey)
        {
            var httpClientHandler = new HttpClientHandler { Proxy = proxy };
            var httpClient = new HttpClient(httpClientHandler);
            // This setting is process-wide. SystemDefault (0) is also below Tls12, so it is
            // replaced too.
            if (ServicePointManager.SecurityProtocol < SecurityProtocolType.Tls12)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }

            // The configured URL must be absolute. A null or relative one throws here, before
            // TestConnection's try.
            httpClient.BaseAddress = new Uri(UrlApi);
            // After 10 s the request is cancelled, and the result ends as ErrorType.Other.
            httpClient.Timeout = TimeSpan.FromSeconds(10);
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);
            if (!string.IsNullOrWhiteSpace(apiKey))
            {
                // Without a key the request is sent unauthenticated, so a reachable server answers
                // 401 or 403 and the result is Authentication.
                httpClient.DefaultRequestHeaders.Add("apikey", apiKey);
            }

            return httpClient;
        }

        private static IWebProxy GetProxy()
        {
            return Configuration.Instance.GetWebProxy().ToProxy();
        }
    }
}
