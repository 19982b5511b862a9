/*
 * Fetches add-in templates and the synchronization mode with HTTP GET, deserializing the responses
 * into these DTOs. Both public calls go through DoGet, which returns the response content. DoGet
 * turns HTTP client failures into a known exception carrying the error body's Detail when there is
 * one, and otherwise into a generic unexpected exception.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Http;
using Ixdaria.Rexcel.R1C1.Dto;
using Newtonsoft.Json;

namespace Ixdaria.Rexcel.R1C1
{
    public class R1C1Client
    {
        private readonly GenericHttpClient _httpClient;

        private const string DefaultBaseUrl = "/addin/v1/";

        public R1C1Client(Configuration config, string baseUrl = DefaultBaseUrl)
        {
            _httpClient = new GenericHttpClient(config, baseUrl);
        }

        public virtual Task<TemplatesResponse> GetTemplates(string addinVersion, string platform)
        {
            // Parsing an empty string yields a collection whose ToString URL-encodes the values,
            // so a platform of "a b" is sent as platform=a+b.
            var queryString = HttpUtility.ParseQueryString(string.Empty);
            queryString["addinVersion"] = addinVersion;
            queryString["platform"] = platform;

            return DoGet<TemplatesResponse>($"templates?{queryString}");
        }

        public virtual async Task<SynchronizationModeResponse> GetSynchronizationMode()
        {
            return await DoGet<SynchronizationModeResponse>("synchronization/mode");
        }

        private async Task<TResult> DoGet<TResult>(string path)
        {
            try
            {
                var getResponse = await _httpClient.DoGet<TResult>(path);

                return getResponse.Content;
            }
            catch (GenericHttpClientException ex)
            {
                if (ex.Content != null)
                {
                    // Deserialization errors are marked handled so a non-JSON body does not throw
                    // here, which means badRequest may come back null or partly filled.
                    var badRequest = JsonConvert.DeserializeObject<BadRequestResponse>(ex.Content,
                        new JsonSerializerSettings { Error = (sender, args) => args.ErrorContext.Handled = true });
                    if (!string.IsNullOrWhiteSpace(badRequest?.Detail))
                    {
                        throw new RexcelKnownException(badRequest.Detail);
                    }
                }

                throw new RexcelUnexpectedException("Problem while calling Addin service. Check logs for more information.");
            }
        }
    }
}
