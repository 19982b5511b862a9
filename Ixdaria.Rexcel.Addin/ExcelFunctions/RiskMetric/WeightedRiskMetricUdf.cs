/*
 * Exposes weighted-portfolio worksheet functions as static methods, each tagged with a function
 * attribute holding its sheet name and description, and with an attribute on every parameter
 * describing that argument. The core methods forward their arguments to static helpers on
 * BaseRiskMetric and pass a true flag; six of them also insert MeasureType.Relative.Name as the
 * measure type. The simple wrappers never call BaseRiskMetric themselves: they fix the measure
 * with a constant from the matching attribute class and delegate positionally to a core method in
 * this class. Because of that, any change to a core method's parameter list changes every wrapper
 * built on it. No state is kept, and each method returns the two-dimensional object array it
 * receives, unchanged.
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.RiskMetric
{
    /// <summary>
    /// Derives from BaseRiskMetric but names it explicitly on each call, which keeps the static
    /// helper calls distinct from the Ewr methods declared here.
    /// </summary>
    public class WeightedRiskMetricUdf : BaseRiskMetric
    {
        #region Calculation level functions

        /// <summary>
        /// Portfolio Risk Grade over the weighted assets; it takes no measure, calculation level or
        /// horizon, only ids, weights and currency.
        /// </summary>
        [RiskWeightFunction("ewrPrg", "Get the weighted Portfolio Risk Grade (PRG) of a portfolio")]
        public static object[,] EwrPrg(
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency)
        {
            // Unlike the measure functions, no MeasureType is passed here; only the ids, weights,
            // currency and the true flag are sent.
            return BaseRiskMetric.Prg(inputAssetsIds, inputWeights, inputCurrency, true);
        }

        /// <summary>
        /// General weighted risk measure; the wrappers below fix inputMeasure and call this method
        /// positionally, so reordering its parameters would silently shift their arguments.
        /// ScalingHorizon and LiquidityAdjusted default to null so callers may omit them.
        /// </summary>
        [RiskWeightFunction("ewrRiskMeasure", "Get the weighted risk measure")]
        public static object[,] EwrRiskMeasure(
            [RiskMeasure(true)]
            object inputMeasure,
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel]
            object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [Annualized] object inputAnnualized,
            [ScalingHorizon] object inputScalingHorizon = null,
            [LiquidityAdjusted] object inputLiquidityAdjusted = null)
        {
            // MeasureType.Relative.Name is inserted after the scenario type, so the weighted
            // result is always requested as a relative measure and the caller cannot choose
            // another type.
            return BaseRiskMetric.RiskMeasure(inputMeasure, inputCalculationLevel, inputAssetsIds, inputWeights,
                inputCurrency, inputRiskHorizon, inputConfidenceLevel, inputScenarioType, MeasureType.Relative.Name,
                inputAnnualized,
                inputScalingHorizon, inputLiquidityAdjusted, true);
        }

        /// <summary>
        /// Same arguments as EwrRiskMeasure plus taxons and an aggregated-weights switch, but with
        /// no defaults, so every argument must be supplied.
        /// </summary>
        [RiskWeightFunction("ewrRiskMeasureTaxons", "Get the weighted risk measure aggregated by taxons")]
        public static object[,] EwrRiskMeasureTaxons(
            [RiskMeasure(true)]
            object inputMeasure,
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency,
            [Taxons] object inputTaxons,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel]
            object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [Annualized] object inputAnnualized,
            [ScalingHorizon]
            object inputScalingHorizon,
            [LiquidityAdjusted]
            object inputLiquidityAdjusted,
            [ShowAggregatedWeights]
            object inputShowAggregatedWeights)
        {
            // The taxon and aggregated-weights arguments are moved after liquidity adjustment,
            // although they sit earlier in this method's signature; keep that mapping if either
            // list changes.
            return BaseRiskMetric.RiskMeasureTaxons(inputMeasure, inputCalculationLevel, inputAssetsIds, inputWeights,
                inputCurrency, inputRiskHorizon, inputConfidenceLevel, inputScenarioType, MeasureType.Relative.Name,
                inputAnnualized,
                inputScalingHorizon, inputLiquidityAdjusted, inputTaxons, inputShowAggregatedWeights, true);
        }
        #endregion

        /// <summary>
        /// Current measure takes only the calculation level and portfolio inputs, with no horizon,
        /// confidence or scenario settings.
        /// </summary>
        [RiskWeightFunction("ewrCurrentMeasure", "Get the weighted current measure")]
        public static object[,] EwrCurrentMeasure(
            [CurrentMeasure] object inputMeasure,
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency)
        {
            // Also pinned to the relative measure type, placed just before the true flag.
            return BaseRiskMetric.CurrentMeasure(inputMeasure, inputCalculationLevel, inputAssetsIds, inputWeights,
                inputCurrency, MeasureType.Relative.Name, true);
        }

        #region Simple functions wrapping RiskMeasure

        /// <summary>
        /// Volatility needs no confidence level, so this wrapper exposes none.
        /// </summary>
        [RiskWeightFunction("ewrVolatility", "Get the weighted volatility for a list of instruments")]
        public static object[,] EwrVolatility(
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [Annualized] object inputAnnualized)
        {
            // Passes null for confidence level, scaling horizon and liquidity adjustment; the two
            // trailing nulls supply the defaulted parameters of EwrRiskMeasure explicitly.
            return EwrRiskMeasure(RiskMeasureAttribute.Volatility, inputCalculationLevel, inputAssetsIds, inputWeights,
                inputCurrency, inputRiskHorizon, null, inputScenarioType, inputAnnualized, null, null);
        }

        /// <summary>
        /// Value at Risk wrapper; unlike volatility it forwards the caller's confidence level.
        /// </summary>
        [RiskWeightFunction("ewrVar", "Get the weighted Value at Risk (Var) of an instrument or of a portfolio")]
        public static object[,] EwrVar(
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [Annualized] object inputAnnualized)
        {
            // Only the measure constant differs from EwrEs; both send null for scaling horizon and
            // liquidity adjustment.
            return EwrRiskMeasure(RiskMeasureAttribute.Var, inputCalculationLevel, inputAssetsIds, inputWeights,
                inputCurrency, inputRiskHorizon, inputConfidenceLevel, inputScenarioType, inputAnnualized, null, null);
        }

        /// <summary>
        /// Expected Shortfall wrapper with the same signature as EwrVar.
        /// </summary>
        [RiskWeightFunction("ewrEs",
            "Get the weighted Expected Shortfall of an instrument or of a portfolio")]
        public static object[,] EwrEs(
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [Annualized] object inputAnnualized)
        {
            // Fixes the measure to RiskMeasureAttribute.Es and forwards the rest unchanged to
            // EwrRiskMeasure.
            return EwrRiskMeasure(RiskMeasureAttribute.Es, inputCalculationLevel, inputAssetsIds, inputWeights,
                inputCurrency, inputRiskHorizon, inputConfidenceLevel, inputScenarioType, inputAnnualized, null, null);
        }

        /// <summary>
        /// Stress-scenario result for one scenario id; the calculation level is marked
        /// CalculationsLevel(false, true), as in the other stress and distribution functions.
        /// </summary>
        [RiskWeightFunction("ewrStressScenario", "Get the weighted stress scenario")]
        public static object[,] EwrStressScenario(
            [StressMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [ScenarioId] object inputScenarioId,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency)
        {
            // The scenario id goes ahead of the asset ids in the call, and the relative measure
            // type is fixed.
            return BaseRiskMetric.StressScenarioList(inputMeasure, inputCalculationLevel, inputScenarioId,
                inputAssetsIds, inputWeights, inputCurrency, MeasureType.Relative.Name, true);
        }

        /// <summary>
        /// Applies a shock, given by its type and value, to a single stress driver; registered
        /// through RiskQuantityFunction rather than RiskWeightFunction.
        /// </summary>
        [RiskQuantityFunction("ewrStressDriver", "Get the weighted asset value changed by specified stress driver")]
        public static object[,] EwrStressDriver(
            [StressMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [StressDriverId] object inputStressDriverId,
            [ShockType] object inputShockType,
            [ShockValue] object inputShockValue,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency)
        {
            // Driver id, shock type and shock value are passed in declared order, followed by the
            // portfolio inputs and the fixed relative measure type.
            return BaseRiskMetric.StressDriverList(inputMeasure, inputCalculationLevel, inputStressDriverId,
                inputShockType, inputShockValue, inputAssetsIds, inputWeights, inputCurrency,
                MeasureType.Relative.Name, true);
        }

        /// <summary>
        /// Weighted scenario distribution filtered by scenario type and time horizon; isRow is
        /// passed through to BaseRiskMetric.
        /// </summary>
        [RiskWeightFunction("ewrDistribution", "Get the weighted scenarios")]
        public static object[,] EwrDistribution(
            [StressMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [ScenarioType] object scenarioType,
            [TimeHorizon] object timeHorizon,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency,
            [IsRow] object isRow)
        {
            // Here isRow sits between the relative measure type and the true flag, unlike the
            // other stress calls where the measure type directly precedes true.
            return BaseRiskMetric.StressScenarioFilter(inputMeasure, inputCalculationLevel, scenarioType,
                timeHorizon, inputAssetsIds, inputWeights, inputCurrency, MeasureType.Relative.Name, isRow, true);
        }

        /// <summary>
        /// PnL shortcut over EwrStressScenario; its parameters list asset ids first, an order that
        /// differs from the method it calls.
        /// </summary>
        [RiskWeightFunction("ewrScenarioPnl", "Get the weighted PnL for a specific scenario")]
        public static object[,] EwrScenarioPnl(
            [AssetIds(true)] object[] inputAssetsIds,
            [ScenarioId] object inputScenarioId,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency)
        {
            // Arguments are reordered into EwrStressScenario's order: measure, calculation level,
            // scenario id, then assets, weights and currency.
            return EwrStressScenario(StressMeasureAttribute.Pnl, inputCalculationLevel, inputScenarioId,
                inputAssetsIds,
                inputWeights, inputCurrency);
        }

        /// <summary>
        /// PnL shortcut over EwrStressDriver, dropping the measure argument.
        /// </summary>
        [RiskQuantityFunction("ewrStressDriverPnl", "Get the weighted PnL for a stress driver")]
        public static object[,] EwrStressDriverPnl(
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [StressDriverId] object inputStressDriverId,
            [ShockType] object inputShockType,
            [ShockValue] object inputShockValue,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency)
        {
            // Fixes StressMeasureAttribute.Pnl and forwards the remaining arguments in declared
            // order.
            return EwrStressDriver(StressMeasureAttribute.Pnl, inputCalculationLevel,
                inputStressDriverId, inputShockType, inputShockValue, inputAssetsIds,
                inputWeights, inputCurrency);
        }

        /// <summary>
        /// Compares the weighted portfolio with a benchmark given by its own asset ids, amount
        /// scheme and amounts; currency is marked Currency(true) here, as in
        /// EwrRiskFactorExposureAggregate, where the other functions use Currency(false).
        /// </summary>
        [RiskWeightFunction("ewrBenchmarkMeasure", "Get benchmark measure between a portfolio and a benchmark portfolio")]
        public static object[,] EwrBenchmarkMeasure(
            [BenchmarkMeasure] object inputMeasure,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [BenchmarkAssetIds] object[] inputBenchmarkAssetIds,
            [BenchmarkAmountScheme] object inputBenchmarkAmountScheme,
            [BenchmarkAmounts] object[] inputBenchmarkAmounts,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [ConfidenceLevel] object inputConfidenceLevel,
            [Annualized] object inputAnnualized,
            [ScalingHorizon] object inputScalingHorizon = null,
            [LiquidityAdjusted] object inputLiquidityAdjusted = null)
        {
            // The call order differs from this signature: scaling horizon and liquidity adjustment
            // are sent before confidence level and annualized, and no measure type is added.
            return BaseRiskMetric.BenchmarkMeasure(inputMeasure, inputAssetsIds, inputWeights, inputBenchmarkAssetIds,
                inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency, inputRiskHorizon, inputScenarioType,
                inputScalingHorizon, inputLiquidityAdjusted, inputConfidenceLevel, inputAnnualized, true);
        }

        /// <summary>
        /// Tracking-error wrapper; it, EwrBeta and EwrL2Distance share one signature and differ
        /// only in the measure constant.
        /// </summary>
        [RiskWeightFunction("ewrTrackingError", "Get tracking error between a portfolio and a benchmark portfolio")]
        public static object[,] EwrTrackingError(
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [BenchmarkAssetIds] object[] inputBenchmarkAssetIds,
            [BenchmarkAmountScheme] object inputBenchmarkAmountScheme,
            [BenchmarkAmounts] object[] inputBenchmarkAmounts,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [ConfidenceLevel] object inputConfidenceLevel,
            [Annualized] object inputAnnualized)
        {
            // Confidence level and annualized are passed positionally, then null for scaling
            // horizon and liquidity adjustment.
            return EwrBenchmarkMeasure(BenchmarkMeasureAttribute.TrackingError, inputAssetsIds, inputWeights, inputBenchmarkAssetIds,
                inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency, inputRiskHorizon, inputScenarioType,
                inputConfidenceLevel, inputAnnualized, null, null);
        }

        /// <summary>
        /// Beta wrapper over EwrBenchmarkMeasure.
        /// </summary>
        [RiskWeightFunction("ewrBeta", "Get beta measure between a portfolio and a benchmark portfolio")]
        public static object[,] EwrBeta(
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [BenchmarkAssetIds] object[] inputBenchmarkAssetIds,
            [BenchmarkAmountScheme] object inputBenchmarkAmountScheme,
            [BenchmarkAmounts] object[] inputBenchmarkAmounts,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [ConfidenceLevel] object inputConfidenceLevel,
            [Annualized] object inputAnnualized)
        {
            // Fixes BenchmarkMeasureAttribute.Beta; the other arguments pass through unchanged.
            return EwrBenchmarkMeasure(BenchmarkMeasureAttribute.Beta, inputAssetsIds, inputWeights, inputBenchmarkAssetIds,
                inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency, inputRiskHorizon, inputScenarioType,
                inputConfidenceLevel, inputAnnualized, null, null);
        }

        /// <summary>
        /// L2-distance wrapper over EwrBenchmarkMeasure.
        /// </summary>
        [RiskWeightFunction("ewrL2Distance", "Get L2 distance between a portfolio and a benchmark portfolio")]
        public static object[,] EwrL2Distance(
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [BenchmarkAssetIds] object[] inputBenchmarkAssetIds,
            [BenchmarkAmountScheme] object inputBenchmarkAmountScheme,
            [BenchmarkAmounts] object[] inputBenchmarkAmounts,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [ConfidenceLevel] object inputConfidenceLevel,
            [Annualized] object inputAnnualized)
        {
            // Fixes BenchmarkMeasureAttribute.L2Distance; the other arguments pass through
            // unchanged.
            return EwrBenchmarkMeasure(BenchmarkMeasureAttribute.L2Distance, inputAssetsIds, inputWeights, inputBenchmarkAssetIds,
                inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency, inputRiskHorizon, inputScenarioType,
                inputConfidenceLevel, inputAnnualized, null, null);
        }

        /// <summary>
        /// Aggregated risk-factor exposure for the weighted portfolio; it carries parameter
        /// attributes but no function attribute of its own, and marks the calculation level
        /// CalculationsLevel(false, false).
        /// </summary>
        public static object[,] EwrRiskFactorExposureAggregate(
            [CalculationsLevel(false, false)]
            object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(true)] object inputCurrency,
            [HeaderRow] object inputHeaderRow)
        {
            // Sends true, true and null after the header-row argument instead of a measure type;
            // it is the only call here that does not end with true.
            return BaseRiskMetric.RiskFactorsExposures(inputCalculationLevel, inputAssetsIds, inputWeights, 
                inputCurrency, inputHeaderRow, true, true, null);
        }
        
        /// <summary>
        /// Performance measure with a method type; the only function here that lets the caller pick
        /// the measure type.
        /// </summary>
        [RiskWeightFunction("ewrPerformanceMeasure", "Get the performance of your positions or portfolio")]
        public static object[,] EwrPerformanceMeasure(
            [PerformanceMeasure] object inputMeasure,
            [MethodType] object inputMethodType,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(false)] object inputCurrency,
            [MeasureType] object inputMeasureType)
        {
            // inputMeasureType is forwarded as given rather than replaced with
            // MeasureType.Relative.Name.
            return BaseRiskMetric.PerformanceMeasure(inputMeasure, inputMethodType, inputCalculationLevel,
                inputAssetsIds, inputWeights, inputCurrency, inputMeasureType, true);
        }

        #endregion
    }
}
