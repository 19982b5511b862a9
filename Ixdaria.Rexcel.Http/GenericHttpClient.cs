using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Config.WebProxy;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Common.Utils;
using Ixdaria.Rexcel.Common.Utils.Excel;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Ixdaria.Rexcel.Http
{
    public class GenericHttpClient
    {
        private const int MaxConcurrentCalls = 50;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore
        };

        private readonly Configuration _config;
        private readonly string _baseUrl;
        private readonly string _userAgent;
        private readonly SemaphoreSlim _semaphore;

        private string _serverUrl;
        private IWebProxy _webProxy;
        private AuthHeader _authHeader;

        static GenericHttpClient()
        {
            if (ServicePointManager.SecurityProtocol < SecurityProtocolType.Tls12)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
        }

        public GenericHttpClient(Configuration config, string baseUrl, string serverUrl = null)
        {
            _config = config;
            _baseUrl = baseUrl;
            _serverUrl = serverUrl ?? config.GetIxdariaURL();
            _authHeader = AuthenticationConfiguration.Instance.GetAuthHeader();
            _userAgent = BuildUserAgent();
            _webProxy = _config.GetWebProxy().ToProxy();
            _semaphore = new SemaphoreSlim(MaxConcurrentCalls);

            AuthenticationConfiguration.Instance.AuthenticationHeadersChanged += OnAuthenticationHeadersChanged;
            config.ConfigurationChanged += OnConfigurationChanged;
        }

        private void OnAuthenticationHeadersChanged(object sender, AuthHeader authHeader)
        {
            _authHeader = authHeader;
        }

        private void OnConfigurationChanged(object sender, ConfigurationChangedEventArgs configurationChangedEvent)
        {
            switch (configurationChangedEvent.Name)
            {
                case ConfigurationName.IxdariaURL:
                    _serverUrl = (string)configurationChangedEvent.Value;
                    break;
                case ConfigurationName.WebProxy:
                    _webProxy = ((WebProxyConfig)configurationChangedEvent.Value).ToProxy();
                    break;
            }
        }

        private HttpClient CreateNewHttpClient()
        {
            var httpClientHandler = new HttpClientHandler { Proxy = _webProxy };
            return new HttpClient(httpClientHandler) { BaseAddress = new Uri(_serverUrl + _baseUrl) };
        }

        private string BuildUserAgent()
        {
            ExcelVersion excelVersion = EnvironmentHelper.FindExcelVersion();
            var os = Environment.OSVersion;
            return $"Rexcel/{_config.GetVersion()} ({excelVersion.ToShortString()}) ({os.VersionString})";
        }

        private void AddOptionalTemplateHeaders(HttpHeaders headers)
        {
            if (!TemplatesWatcher.Instance.IsCurrentFileBasedOnTemplate())
            {
                return;
            }

            TemplateInfo templateInfo = TemplatesWatcher.Instance.GetCurrentFileTemplateInfo();
            headers.Add("Template-Name", templateInfo.Name);
            headers.Add("Template-Version", templateInfo.Version.ToString());
            headers.Add("Template-FileId", templateInfo.FileId);
        }

        public async Task<HttpResponse<TResult>> DoPost<TBody, TResult>(string path, TBody body, bool async = true)
        {
            var jsonBody = JsonConvert.SerializeObject(body, JsonSerializerSettings);
            if (async)
            {
                return await AsyncHelper.Instance.Run<Task<HttpResponse<TResult>>>(path, jsonBody, () => DoPost<TResult>(path, jsonBody));
            }

            return await DoPost<TResult>(path, jsonBody);
        }

        public Task<HttpResponse<TResult>> DoGet<TResult>(string url)
        {
            return DoCall<TResult>(HttpMethod.Get, url, null);
        }

        private Task<HttpResponse<TResult>> DoPost<TResult>(string url, string content)
        {
            return DoCall<TResult>(HttpMethod.Post, url, content);
        }

        private static StringContent GetRequestContent(string content)
        {
            if (content == null) return null;
            return new StringContent(content, Encoding.UTF8, "application/json");
        }

        private async Task<HttpResponse<TResult>> DoCall<TResult>(HttpMethod method, string url, string content)
        {
            try
            {
                await _semaphore.WaitAsync();
                using (HttpClient client = CreateNewHttpClient())
                using (HttpRequestMessage request = new HttpRequestMessage(method, url))
                using (StringContent httpContent = GetRequestContent(content))
                {
                    if (_authHeader == null) throw new UnauthorizedException();
                    request.Headers.Add(_authHeader.Name, _authHeader.Value);
                    request.Headers.UserAgent.ParseAdd(_userAgent);
                    AddOptionalTemplateHeaders(request.Headers);
                    request.Content = httpContent;
                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                    {
                        HandleFailure(content, response);

                        string jsonResponse = await response.Content.ReadAsStringAsync();
                        return new HttpResponse<TResult>(
                            response.StatusCode,
                            JsonConvert.DeserializeObject<TResult>(jsonResponse));
                    }
                }
            }
            catch (HttpRequestException e)
            {
                WebException inner = e.InnerException as WebException;
                if (inner != null && inner.Status == WebExceptionStatus.ConnectFailure)
                {
                    throw new RexcelKnownException("Network connection error.");
                }

                Log.Warn("Http request: " + url + " " + content);
                Log.Warn("Http error: " + e.Message);
                if (inner != null)
                {
                    Log.Warn("Http inner error: " + inner.Status + " - " + inner.Message);
                }

                throw new RexcelUnexpectedException("Problem while calling risk service. Check logs for more information.");
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private static void HandleFailure(string content, HttpResponseMessage response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Accepted:
                    return;
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    throw new UnauthorizedException();
                case HttpStatusCode.ProxyAuthenticationRequired:
                    throw new ExplainedException("Problem with the proxy server. Authentication error.", "Click Network button on the Ixdaria ribbon group and check if the settings are correct. ");
            }

            string responseContent = response.Content.ReadAsStringAsync().Result;
            Log.Warn("API Request: " + response.RequestMessage.Method + " " + response.RequestMessage.RequestUri + " " + content);
            Log.Warn("API Response: " + responseContent);
            throw new GenericHttpClientException(
                $"Problem while calling risk service (Error {response.StatusCode}). Check logs for more information.",
                response.StatusCode, responseContent);
        }
    }

    public class HttpResponse<TBody>
    {
        public readonly HttpStatusCode Status;
        public readonly TBody Content;

        public HttpResponse(HttpStatusCode status, TBody content)
        {
            Status = status;
            Content = content;
        }
    }

    public class GenericHttpClientException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public string Content { get; }

        public GenericHttpClientException(string message, HttpStatusCode statusCode, string responseContent) : base(message)
        {
            StatusCode = statusCode;
            Content = responseContent;
        }
    }

    public class UnauthorizedException : ExplainedException
    {
        public UnauthorizedException() : base("Problem with authorization", "Make sure that you configured your api key. Click Api key button on the Ixdaria ribbon group and check if the present value is correct.")
        {
        }
    }
}
