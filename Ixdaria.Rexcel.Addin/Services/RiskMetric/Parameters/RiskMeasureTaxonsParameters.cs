/*
 * Builds one risk-measure request for a portfolio grouped by taxons, using the same defaults as
 * the per-portfolio risk measure builder. Unlike the iterator-based builders, it returns a single
 * request and validates as soon as it is called. Validation first passes every resource to the
 * universe service, then rejects absolute measures on weighted portfolios.
 */
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Recco2.Dto.RiskMeasureTaxons;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
	using System.Collections.Generic;
	using Common.Error;
	using Ixdaria.Rexcel.Addin.Services.Universe;
	using Recco2.Dto;
	using Recco2.Dto.RiskMeasure;

	public class RiskMeasureTaxonsParameters : BaseMeasureParameters
	{
		public int? RiskHorizon { get; set; }

		public int? ScalingHorizon { get; set; }

		public bool? LiquidityAdjusted { get; set; }

		public double? ConfidenceLevel { get; set; }

		public ScenarioType ScenarioType { get; set; }

		public bool? Annualized { get; set; }
		
		public List<List<TaxonItem>> Taxons { get; set; }
		
		public bool? ShowAggregatedWeights { get; set; }

        public RiskMeasureTaxonsRequest ToRiskMeasureTaxonsRequest()
		{
			Validate();
			
			var riskHorizon = RiskHorizon ?? Defaults.RiskHorizon;
			var scalingHorizon = ScalingHorizon;
			var liquidityAdjusted = LiquidityAdjusted ?? Defaults.LiquidityAdjusted;
			var confidenceLevel = ConfidenceLevel ?? Defaults.ConfidenceLevel;
			var scenarioType = ScenarioType ?? Defaults.ScenarioType;
			var annualized = Annualized ?? Defaults.Annualized;
			// A null taxon list becomes an empty one, so the portfolio builder always receives a
			// list.
			var taxons = Taxons ?? new List<List<TaxonItem>>();

			var context = new RiskMeasureTaxonsRequest.RiskMeasureTaxonsContext()
			{
				MeasureType = MeasureType.Name,
				ConfidenceLevel = confidenceLevel,
				ScalingHorizon = scalingHorizon,
				LiquidityAdjusted = liquidityAdjusted,
				Annualized = annualized,
			};

			var scenarios = new ScenariosFilter
			{
				Type = scenarioType.Name,
				TimeHorizon = riskHorizon,
			};

			// No batch limit is passed and one portfolio comes back, so all resources end up in
			// this single request.
			var portfolio = Resources.BuildTaxonsPortfolioWith(taxons,Amounts, Currency, AmountScheme);

			return new RiskMeasureTaxonsRequest()
			{
				Context = context,
				Scenarios = scenarios,
				Portfolio = portfolio
			};
		}

		private void Validate()
		{
			// The return value of IsInUniverse is discarded, so this loop acts only through that
			// call itself. It runs for each resource before the weight check.
			Resources.ForEach(assetResource =>
			{
				UniverseService.Instance.IsInUniverse(assetResource, true);
			});
			
			if (AmountScheme.IsWeight() && MeasureType.IsAbsolute())
			{
				throw new RexcelKnownException("An absolute measure type cannot be computed for a weighted portfolio");
			}
		}
	}
}
