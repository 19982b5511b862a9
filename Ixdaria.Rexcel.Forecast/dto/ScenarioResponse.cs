/*
 * One page of scenarios; GetScenarios adds Items counts until they reach Total.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Forecast.dto
{
    public class ScenarioResponse
    {
        public int Page { get; set; }
        public int Total { get; set; }
        public IReadOnlyList<Scenario> Items { get; set; }
    }
}
