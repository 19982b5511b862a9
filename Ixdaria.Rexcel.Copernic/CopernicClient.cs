/*
 * Wraps a GenericHttpClient, built from the configuration and base path, to call a universe
 * service: it reads the asset list of the "main" universe, reads the current user's info, and adds
 * assets to the "ExcelAddin" universe. Reads go through DoGet, which returns the response content
 * and turns HTTP client failures into a RexcelKnownException when the error body has a message, or
 * a RexcelUnexpectedException otherwise. Adding assets does not throw on those failures and
 * reports the outcome as a boolean instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Copernic.Dto;
using Ixdaria.Rexcel.Http;
using Newtonsoft.Json;

namespace Ixdaria.Rexcel.Copernic
{
    public class CopernicClient
    {
        private const string DefaultBaseUrl = "/copernic/";

        private const string MainUniverse = "main";
        private const string ExcelAddinUniverse = "ExcelAddin";

        private readonly GenericHttpClient _httpClient;

        public CopernicClient(Configuration config, string baseUrl = DefaultBaseUrl)
        {
            _httpClient = new GenericHttpClient(config, baseUrl, null);
        }

        public virtual Task<List<string>> GetMainUniverseAssets()
        {
            return GetUniverseAssets(MainUniverse);
        }

        private Task<List<string>> GetUniverseAssets(string universeName)
        {
            return DoGet<List<string>>($"universe/{universeName}/assets");
        }

        public virtual async Task<bool> AddToExcelUniverse(List<string> assets)
        {
            return await AddToUniverse(ExcelAddinUniverse, assets);
        }

        /// <summary>
        /// Returns false only when the HTTP client throws GenericHttpClientException; any other
        /// exception propagates to the caller.
        /// </summary>
        private async Task<bool> AddToUniverse(string universeName, List<string> assets)
        {
            try
            {
                // The query flag asks the service to skip invalid assets, and the string response
                // is discarded.
                await _httpClient.DoPost<List<string>, string>(
                    $"universe/{universeName}/assets?skipInvalidAssets=true",
                    assets,
                    false);

                return true;
            }
            catch (GenericHttpClientException)
            {
                return false;
            }
        }

        public virtual Task<UserInfo> GetUserInfo()
        {
            return DoGet<UserInfo>("me");
        }

        private async Task<TResult> DoGet<TResult>(string path)
        {
            try
            {
                var result = await _httpClient.DoGet<TResult>(path);
                return result.Content;
            }
            catch (GenericHttpClientException copernicException)
            {
                if (copernicException.Content != null)
                {
                    // The error handler marks every deserialization error as handled, so a body
                    // that is not JSON gives null or an empty object instead of throwing.
                    var responseBody = JsonConvert.DeserializeObject<BadRequestResponseBody>(copernicException.Content,
                        new JsonSerializerSettings { Error = (sender, args) => args.ErrorContext.Handled = true });

                    // A null, empty or whitespace-only message falls through to the generic
                    // unexpected exception.
                    if (responseBody != null && !string.IsNullOrWhiteSpace(responseBody.Message))
                    {
                        throw new RexcelKnownException(responseBody.Message);
                    }
                }

                throw new RexcelUnexpectedException("Problem while calling universe service. Check logs for more information.");
            }
        }
    }
}
