/*
 * Fetches stress scenarios and stress drivers from the scenarios service through one
 * GenericHttpClient built from the configuration and base URL. GetScenarios requests pages of 100
 * in turn, from page 0, until the items collected reach the total the server reports. Every
 * request goes through DoGet, which turns HTTP client failures into a known error carrying the
 * server's detail text, or an unexpected error otherwise.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Forecast.dto;
using Ixdaria.Rexcel.Http;

namespace Ixdaria.Rexcel.Forecast
{
    public class ScenarioClient
    {
        private const string DefaultBaseUrl = "/scenarios/v1/";
        private readonly GenericHttpClient _httpClient;
        
        public ScenarioClient(Configuration config, string baseUrl = DefaultBaseUrl)
        {
            _httpClient = new GenericHttpClient(config, baseUrl);
        }

        public virtual async Task<List<Scenario>> GetScenarios(StressScenarioType type = null)
        {
            List<Scenario> result = new List<Scenario>();
            int retrievedScenariosCount = 0;
            int pageIndex = 0;
            
            int scenarioCount;
            
            do
            {
                // pageIndex++ sends the current index and then advances it; 100 overrides the page
                // helper's default size of 20.
                var response = await GetScenariosPage(type, pageIndex++, 100);
                // Total is read again from every page, so each check uses the latest count; a
                // total of 250 takes pages 0, 1 and 2 with 100, 100 and 50 items.
                scenarioCount = response.Total;
                retrievedScenariosCount += response.Items.Count;
                result.AddRange(response.Items);
            } while (retrievedScenariosCount < scenarioCount);
            
            return result;
        }

        private Task<ScenarioResponse> GetScenariosPage(StressScenarioType type = null, int page = 0, int pageSize = 20)
        {
            // Parsing an empty string gives a collection whose ToString URL-encodes the pairs,
            // such as page=0&size=100.
            var queryString = HttpUtility.ParseQueryString(string.Empty);
            queryString["page"] = page.ToString();
            queryString["size"] = pageSize.ToString();
            if (type != null)
            {
                queryString["type"] = type.Name;
            }

            return DoGet<ScenarioResponse>($"stress-scenarios?{queryString}");
        }

        public virtual async Task<List<StressDriver>> GetStressDrivers()
        {
            return await DoGet<List<StressDriver>>("stress-drivers");
        }

        private async Task<TResult> DoGet<TResult>(string path)
        {
            try
            {
                var response = await _httpClient.DoGet<TResult>(path);
                return response.Content;
            }
            catch (GenericHttpClientException ex)
            {
                if (ex.Content != null)
                {
                    // Parse errors are marked handled, so a body that is not JSON does not throw
                    // here; badRequest may then be null or lack Detail.
                    var badRequest = Newtonsoft.Json.JsonConvert.DeserializeObject<BadRequestResponse>(ex.Content,
                        new Newtonsoft.Json.JsonSerializerSettings { Error = (sender, args) => args.ErrorContext.Handled = true });
                    if (!string.IsNullOrWhiteSpace(badRequest?.Detail))
                    {
                        throw new Common.Error.RexcelKnownException(badRequest.Detail);
                    }
                }

                // Reached when there is no body or no non-blank detail.
                throw new Common.Error.RexcelUnexpectedException("Problem while calling Scenarios service. Check logs for more information.");
            }
        }
    }
}
