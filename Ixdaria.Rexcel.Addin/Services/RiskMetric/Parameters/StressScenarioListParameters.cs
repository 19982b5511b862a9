/*
 * Builds stress-scenario requests that pick exactly one scenario by id, not by type, with a fixed
 * time horizon. Yields one request per portfolio after rejecting contributions level.
 */
namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using System.Collections.Generic;
    using Common.Error;
    using Recco2.Dto;
    using Recco2.Dto.StressScenario;
    using Recco2.Enums;

    public class StressScenarioListParameters : BaseMeasureParameters
    {
        /// <summary>
        /// Sent as the filter's TimeHorizon in every request; no property overrides it.
        /// </summary>
        private const int DefaultTimeHorizon = 30;

        public int ScenarioId { get; set; }

        public IEnumerable<StressScenarioRequest> ToStressScenarioRequests()
        {
            Validate();

            var context = new StressScenarioRequest.StressScenarioContext { MeasureType = MeasureType.Name };
            // The id list always has one entry, so a ScenarioId left at 0 is still sent as an id.
            var scenarios = new StressScenarioRequest.ScenariosFilter
            {
                Ids = new List<int> { ScenarioId },
                TimeHorizon = DefaultTimeHorizon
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
                throw new RexcelKnownException($"{CalculationLevel.Name} are not supported");
            }
        }
    }
}
