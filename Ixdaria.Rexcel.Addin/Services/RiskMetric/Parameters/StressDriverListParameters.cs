/*
 * Builds stress requests that apply one shock, of a given type and value, to a single stress
 * driver, yielding one request per portfolio. Contributions level is rejected when enumeration
 * starts. The context and the one-item stress list are shared by every request, while each request
 * gets its own StressDrivers wrapper around that list.
 */
namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using System.Collections.Generic;
    using Common.Error;
    using Recco2.Dto;
    using Recco2.Dto.StressDriver;
    using Recco2.Enums;

    public class StressDriverListParameters : BaseMeasureParameters
    {
        public string StressDriverId { get; set; }

        public ShockType ShockType { get; set; }

        public double ShockValue { get; set; }

        public IEnumerable<StressDriverRequest> ToStressDriverRequests()
        {
            Validate();
            
            // The stress list always has exactly one item, so every request uses this same key.
            const string key = "0";

            var context = new StressDriverRequest.StressScenarioContext { MeasureType = MeasureType.Name };
            var shock = new StressDriverRequest.Shock { Type = ShockType.Name, Value = ShockValue };
            var stressDriver = new StressDriverRequest.StressDriver { Id = StressDriverId, Shock = shock };
            var stresses = new List<StressDriverRequest.StressDriverItem>
            {
                new StressDriverRequest.StressDriverItem { Key = key, StressDriver = stressDriver }
            };

            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
            foreach (var portfolio in portfolios)
            {
                yield return new StressDriverRequest
                {
                    Context = context,
                    Scenarios = new StressDriverRequest.StressDrivers { Stresses = stresses },
                    Portfolio = portfolio,
                };
            }
        }

        private void Validate()
        {
            if (CalculationLevel.IsContributions())
            {
                // The message is built from the level's own Name.
                throw new RexcelKnownException($"{CalculationLevel.Name} are not supported");
            }
        }
    }
}
