using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Common;
using ExcelDna.Integration;
using static Ixdaria.Rexcel.Addin.Extensions.ArrayUtils;
using static Ixdaria.Rexcel.Addin.Extensions.InputExtensions;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.RiskMetric
{
    /// <summary>
    /// Excel functions for backtests and ex-post measures. Each "el" function takes quantities and
    /// each "ewr" function takes weights, and all four pass their inputs to two shared builders.
    /// </summary>
    public class RealizedMeasuresUdf : BaseRiskMetric
    {
        /// <summary>
        /// Quantity-based backtest. Passing isWeighted false makes the builder read the amounts as
        /// quantities and send AmountScheme.Quantity.
        /// </summary>
        [RiskQuantityFunction("elBacktest", "Allows to backtest given portfolio")]
        public static object[,] ElBacktest([BacktestMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Quantities(true)] object[] inputQuantities,
            [Currency(true)] object inputCurrency,
            [StartDate] object inputStartDate,
            [EndDate] object inputEndDate,
            [RebalancingFrequency] object inputRebalancingFrequency,
            [SamplingFrequency] object inputSamplingFrequency,
            [MetricPeriod] object inputMetricPeriod,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized)
        {
            return CalculateBacktest(
                inputMeasure,
                inputCalculationLevel,
                inputAssetsIds,
                inputQuantities,
                inputCurrency,
                inputStartDate,
                inputEndDate,
                inputRebalancingFrequency,
                inputSamplingFrequency,
                inputMetricPeriod,
                inputMeasureType,
                inputAnnualized,
                false);
        }

        /// <summary>
        /// Differs from ElBacktest only in taking weights and passing isWeighted true.
        /// </summary>
        [RiskWeightFunction("ewrBacktest", "Allows to backtest given portfolio")]
        public static object[,] EwrBacktest([BacktestMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(true)] object inputCurrency,
            [StartDate] object inputStartDate,
            [EndDate] object inputEndDate,
            [RebalancingFrequency] object inputRebalancingFrequency,
            [SamplingFrequency] object inputSamplingFrequency,
            [MetricPeriod] object inputMetricPeriod,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized)
        {
            return CalculateBacktest(
                inputMeasure,
                inputCalculationLevel,
                inputAssetsIds,
                inputWeights,
                inputCurrency,
                inputStartDate,
                inputEndDate,
                inputRebalancingFrequency,
                inputSamplingFrequency,
                inputMetricPeriod,
                inputMeasureType,
                inputAnnualized,
                true);
        }

        /// <summary>
        /// Unlike the backtest functions, the ex-post functions have no sampling frequency or
        /// metric period inputs.
        /// </summary>
        [RiskQuantityFunction("elExPostMeasure", "Allows to ex-post measure for given portfolio")]
        public static object[,] ElExPostMeasure([ExPostMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Quantities(true)] object[] inputQuantities,
            [Currency(true)] object inputCurrency,
            [StartDate] object inputStartDate,
            [EndDate] object inputEndDate,
            [RebalancingFrequency] object inputRebalancingFrequency,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized)
        {
            return CalculateExPostMeasure(
                inputMeasure,
                inputCalculationLevel,
                inputAssetsIds,
                inputQuantities,
                inputCurrency,
                inputStartDate,
                inputEndDate,
                inputRebalancingFrequency,
                inputMeasureType,
                inputAnnualized,
                false);
        }

        /// <summary>
        /// Weighted counterpart of ElExPostMeasure; only the amounts input and the isWeighted flag
        /// differ.
        /// </summary>
        [RiskWeightFunction("ewrExPostMeasure", "Allows to ex-post measure for given portfolio")]
        public static object[,] EwrExPostMeasure([ExPostMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(true)] object inputCurrency,
            [StartDate] object inputStartDate,
            [EndDate] object inputEndDate,
            [RebalancingFrequency] object inputRebalancingFrequency,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized)
        {
            return CalculateExPostMeasure(
                inputMeasure,
                inputCalculationLevel,
                inputAssetsIds,
                inputWeights,
                inputCurrency,
                inputStartDate,
                inputEndDate,
                inputRebalancingFrequency,
                inputMeasureType,
                inputAnnualized,
                true);
        }

        /// <summary>
        /// Shared by both backtest entry points. The isWeighted flag decides both how the amounts
        /// are parsed and which AmountScheme is sent, so those two lines must stay in step.
        /// </summary>
        private static object[,] CalculateBacktest(
            object inputMeasure,
            object inputCalculationLevel,
            object[] inputAssetsIds,
            object[] inputAmounts,
            object inputCurrency,
            object inputStartDate,
            object inputEndDate,
            object inputRebalancingFrequency,
            object inputSamplingFrequency,
            object inputMetricPeriod,
            object inputMeasureType,
            object inputAnnualized,
            bool isWeighted)
        {
            // Input conversion runs inside the same ExecuteSafe call as the service request, so
            // parsing failures and service failures go through one path.
            return ExecuteSafe(() =>
            {
                // This check runs before any conversion, so a missing asset list is reported
                // before any other parameter is parsed.
                Ixdaria.Rexcel.Addin.Utils.ExcelUtils.CheckMandatoryParameter(inputAssetsIds, Parameters.AssetIds);

                // Start date goes through the required conversion and end date through the
                // optional one. Metric period and annualized use the nullable conversions.
                BacktestParameters parameters = new BacktestParameters
                {
                    Measure = inputMeasure.ToMeasure(Parameters.BacktestMeasure),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    StartDate = inputStartDate.ToDateTime(Parameters.StartDate),
                    EndDate = inputEndDate.ToOptionalDateTime(Parameters.EndDate),
                    RebalancingFrequency = inputRebalancingFrequency.ToRebalancingFrequency(),
                    SamplingFrequency = inputSamplingFrequency.ToSamplingFrequency(),
                    MetricPeriod = inputMetricPeriod.ToIntOrNull(Parameters.MetricPeriod),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    Annualized = inputAnnualized.ToBoolOrNull(Parameters.Annualized),
                    AmountScheme = isWeighted ? Recco2.Enums.AmountScheme.Weight : Recco2.Enums.AmountScheme.Quantity
                };

                // .Result blocks the calling thread until the service task completes. A faulted
                // task rethrows as an AggregateException inside ExecuteSafe.
                return RiskMetricService.GetBacktest(parameters).Result.ToTable();
            });
        }

        /// <summary>
        /// Same construction as CalculateBacktest without sampling frequency and metric period. The
        /// result shape depends on the calculation level, not on the measure.
        /// </summary>
        private static object[,] CalculateExPostMeasure(
            object inputMeasure,
            object inputCalculationLevel,
            object[] inputAssetsIds,
            object[] inputAmounts,
            object inputCurrency,
            object inputStartDate,
            object inputEndDate,
            object inputRebalancingFrequency,
            object inputMeasureType,
            object inputAnnualized,
            bool isWeighted)
        {
            return ExecuteSafe(() =>
            {
                Ixdaria.Rexcel.Addin.Utils.ExcelUtils.CheckMandatoryParameter(inputAssetsIds, Parameters.AssetIds);

                ExPostMeasureParameters parameters = new ExPostMeasureParameters
                {
                    Measure = inputMeasure.ToMeasure(Parameters.ExPostMeasure),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    StartDate = inputStartDate.ToDateTime(Parameters.StartDate),
                    EndDate = inputEndDate.ToOptionalDateTime(Parameters.EndDate),
                    RebalancingFrequency = inputRebalancingFrequency.ToRebalancingFrequency(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    Annualized = inputAnnualized.ToBoolOrNull(Parameters.Annualized),
                    AmountScheme = isWeighted ? Recco2.Enums.AmountScheme.Weight : Recco2.Enums.AmountScheme.Quantity
                };

                // Blocks the same way as the backtest call.
                object[] result = RiskMetricService.GetExPostMeasure(parameters).Result;
                // Portfolio-level results are returned as a single row. Any other calculation
                // level is returned as a column, so the formula spills downward instead of across.
                return parameters.CalculationLevel.IsPortfolio() ? result.ToRow() : result.ToColumn();
            });
        }
    }
}
