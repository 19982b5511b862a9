/*
 * Builds risk-measure requests from optional horizon, confidence, liquidity, scenario and
 * annualization settings, filling each missing one from Defaults except the scaling horizon. Also
 * declares the base class holding the resource inputs that the parameter types pass to the
 * portfolio builders. Validation runs when enumeration starts and rejects absolute measures on
 * weighted portfolios. One context and one scenario filter are shared by all yielded requests.
 */
namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
	using System.Collections.Generic;
	using Ixdaria.Rexcel.Common.Asset;
	using Ixdaria.Rexcel.Common.Error;
	using Ixdaria.Rexcel.Recco2.Enums;
	using Recco2.Dto;
	using Recco2.Dto.RiskMeasure;

	public class RiskMeasureParameters : BaseMeasureParameters
	{
		public int? RiskHorizon { get; set; }

		public int? ScalingHorizon { get; set; }

		public bool? LiquidityAdjusted { get; set; }

		public double? ConfidenceLevel { get; set; }

		public ScenarioType ScenarioType { get; set; }

		public bool? Annualized { get; set; }

		public IEnumerable<RiskMeasureRequest> ToRiskMeasureRequests()
		{
			Validate();
			
			var riskHorizon = RiskHorizon ?? Defaults.RiskHorizon;
			// No default here: a null scaling horizon is sent as null.
			var scalingHorizon = ScalingHorizon;
			var liquidityAdjusted = LiquidityAdjusted ?? Defaults.LiquidityAdjusted;
			var confidenceLevel = ConfidenceLevel ?? Defaults.ConfidenceLevel;
			var scenarioType = ScenarioType ?? Defaults.ScenarioType;
			var annualized = Annualized ?? Defaults.Annualized;

			var context = new RiskMeasureRequest.RiskMeasureContext
			{
				MeasureType = MeasureType.Name,
				ConfidenceLevel = confidenceLevel,
				ScalingHorizon = scalingHorizon,
				LiquidityAdjusted = liquidityAdjusted,
				Annualized = annualized,
			};

			// The risk horizon goes into the scenario filter's TimeHorizon, not into the context.
			var scenarios = new ScenariosFilter
			{
				Type = scenarioType.Name,
				TimeHorizon = riskHorizon,
			};

			var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
			foreach (var portfolio in portfolios)
			{
				yield return new RiskMeasureRequest()
				{
					Context = context,
					Scenarios = scenarios,
					Portfolio = portfolio
				};
			}
		}

		private void Validate()
		{
			if (AmountScheme.IsWeight() && MeasureType.IsAbsolute())
			{
				throw new RexcelKnownException("An absolute measure type cannot be computed for a weighted portfolio");
			}
		}
	}

	/// <summary>
	/// Holds the resources, amounts, currency and amount scheme that the portfolio-building calls
	/// in these parameter classes take. It has no behavior of its own.
	/// </summary>
	public class BaseRiskMetricParameters
	{
		public List<AssetResource> Resources { get; set; }

        /// <summary>
        /// Entries are nullable, so how a null amount is treated is left to the portfolio builders.
        /// </summary>
        public List<double?> Amounts { get; set; }

        public Currency Currency { get; set; }

        public AmountScheme AmountScheme { get; set; }
	}
}
