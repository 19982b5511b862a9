/*
 * Turns stress-scenario results into Excel output in one of two shapes chosen by OutputFlag.
 * ScenarioId picks one scenario's value per result and hands the results to MetricOutputBuilder
 * together with the calculation level and resources. ScenarioType ignores those inputs and
 * flattens the scenario values of all results into one array.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Recco2.Dto;
using Ixdaria.Rexcel.Recco2.Dto.StressScenario;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.OutputBuilders
{
    public static class StressScenarioOutputBuilder
    {
        public enum OutputFlag
        {
            ScenarioId,
            ScenarioType
        }

        public static object[] BuildOutput(string scenarioId, CalculationLevel calculationLevel,
            IEnumerable<AssetResource> resources, IEnumerable<StressScenarioResponse.ScenarioResult> results,
            OutputFlag outputFlag)
        {
            switch (outputFlag)
            {
                case OutputFlag.ScenarioId:
                    var metricResultsList = results.Select(scenarioResult =>
                        ToMetricResult(scenarioResult, scenarioId));
                    return MetricOutputBuilder.BuildOutput(calculationLevel, resources, metricResultsList);
                case OutputFlag.ScenarioType:
                    return results.SelectMany(scenarioResult =>
                    {
                        // Results with null Scenarios add nothing, so two results holding three
                        // and two scenarios give a five-element array.
                        return scenarioResult.Scenarios?.Select(scenarioValue => (object)scenarioValue.Value) ?? Enumerable.Empty<object>();
                    }).ToArray();
                default:
                    // Reached only for a value outside the two named flags, which gets an empty
                    // array.
                    return new object[] { };
            }
        }

        private static MetricResult ToMetricResult(
            StressScenarioResponse.ScenarioResult result, string scenarioId)
        {
            // Value is null when Scenarios is null or when no scenario has an Id equal to
            // scenarioId. Key and Status are copied unchanged.
            return new MetricResult()
            {
                Key = result.Key,
                Value = result.Scenarios?.FirstOrDefault(scenarioValue => scenarioValue.Id == scenarioId)?.Value,
                Status = result.Status
            };
        }
    }
}
