/*
 * Builds stress-scenario requests that select scenarios by type and time horizon, yielding one per
 * portfolio after rejecting contributions level on first enumeration.
 */
namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using System.Collections.Generic;
    using Common.Error;
    using Recco2.Dto;
    using Recco2.Dto.StressScenario;
    using Recco2.Enums;

    public class StressScenarioFilterParameters : BaseMeasureParameters
    {
        public ScenarioType ScenarioType { get; set; }

        /// <summary>
        /// Plain int, so if it is never set the filter is sent with a horizon of 0.
        /// </summary>
        public int TimeHorizon { get; set; }

        public IEnumerable<StressScenarioRequest> ToStressScenarioRequests()
        {
            Validate();
            
            // The context and filter are built once and shared by reference across all requests.
            // ScenarioType must be non-null because its Name is read directly.
            var context = new StressScenarioRequest.StressScenarioContext { MeasureType = MeasureType.Name };
            var scenarios = new StressScenarioRequest.ScenariosFilter
            {
                Type = ScenarioType.Name,
                TimeHorizon = TimeHorizon,
            };

            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
            foreach (var portfolio in portfolios)
            {
                yield return new StressScenarioRequest { Context = context, Scenarios = scenarios, Portfolio = portfolio };
            }
        }

        private void Validate()
        {
            if (CalculationLevel.IsContributions())
            {
                throw new RexcelKnownException($"{CalculationLevel.Name} is not supported.");
            }
        }
    }
}
