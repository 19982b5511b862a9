/*
 * Gathers the inputs of a measure computed against a benchmark and builds a single
 * BenchmarkMeasureRequest from them. The request holds the context flags, a scenario filter, the
 * portfolio and the benchmark portfolio. Unset risk horizon, scenario type, liquidity adjustment,
 * confidence level and annualization are replaced by Defaults before anything is built.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Recco2.Dto;
using Ixdaria.Rexcel.Recco2.Dto.BenchmarkMeasure;
using Ixdaria.Rexcel.Recco2.Enums;
using static Ixdaria.Rexcel.Recco2.Dto.BenchmarkMeasure.BenchmarkMeasureRequest;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    public class BenchmarkMeasureParameters : BaseMeasureParameters
    {
        public List<AssetResource> BenchmarkResources { get; set; }

        public List<double?> BenchmarkAmounts { get; set; }
        
        public int? RiskHorizon { get; set; }

        public ScenarioType ScenarioType { get; set; }

        public AmountScheme BenchmarkAmountScheme { get; set; }

        public double? ConfidenceLevel { get; set; }

        public bool? Annualized { get; set; }
        
        public int? ScalingHorizon { get; set; }
        
        public bool? LiquidityAdjusted { get; set; }
        
        /// <summary>
        /// Builds exactly one request, with no batch limit, unlike the backtest sequence.
        /// </summary>
        public BenchmarkMeasureRequest ToBenchmarkMeasureRequest()
        {
            // RiskHorizon becomes the scenario filter's TimeHorizon. For example, null is sent as
            // Defaults.RiskHorizon, while 10 is sent as 10.
            int timeHorizon = RiskHorizon ?? Defaults.RiskHorizon;
            var scenarioType = ScenarioType ?? Defaults.ScenarioType;
            // ScalingHorizon has no default, so a null value reaches the context as null.
            var scalingHorizon = ScalingHorizon;
            var liquidityAdjusted = LiquidityAdjusted ?? Defaults.LiquidityAdjusted;
            var confidenceLevel = ConfidenceLevel ?? Defaults.ConfidenceLevel;
            var annualized = Annualized ?? Defaults.Annualized;
                        
            var context = new BenchmarkMeasureContext
            {
                ConfidenceLevel = confidenceLevel,
                Annualized = annualized,
                ScalingHorizon = scalingHorizon,
                LiquidityAdjusted = liquidityAdjusted
            };
                
            // Only the scenario type's Name is sent, not the type object itself.
            var scenarios = new ScenariosFilter
            {
                Type = scenarioType.Name,
                TimeHorizon = timeHorizon
            };
            
            // Both portfolios are built with the same Currency; each side keeps its own resources,
            // amounts and amount scheme.
            var portfolio = Resources.BuildPortfolioWith(Amounts, Currency, AmountScheme);
            var benchmark = BenchmarkResources.BuildPortfolioWith(BenchmarkAmounts, Currency, BenchmarkAmountScheme);

            return new BenchmarkMeasureRequest
            {
                Context = context,
                Scenarios = scenarios,
                Portfolio = portfolio,
                Benchmark = benchmark
            };
        }
    }
}
