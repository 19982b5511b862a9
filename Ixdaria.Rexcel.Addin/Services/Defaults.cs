/*
 * Holds fallback values for risk settings: a horizon of 10, 0.95 confidence, annualized, not
 * liquidity-adjusted, historical-innovation scenarios, local currency, relative measures and
 * monthly sampling.
 */
using System.Diagnostics.CodeAnalysis;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Services
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public static class Defaults
	{
		public const int RiskHorizon = 10;
		public const bool LiquidityAdjusted = false;
		public const double ConfidenceLevel = 0.95;
		public const bool Annualized = true;
		public static readonly ScenarioType ScenarioType = ScenarioType.HistoricalInnovations;
		public static readonly Currency Currency = Currency.Local;
		public static readonly MeasureType MeasureType = MeasureType.Relative;
		public static readonly SamplingFrequency SamplingFrequency = SamplingFrequency.Monthly;
	}
}
