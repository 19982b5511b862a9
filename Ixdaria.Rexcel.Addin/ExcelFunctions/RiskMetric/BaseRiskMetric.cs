#region

using System;
using System.Reflection;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Services.RiskMetric;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Recco2.Enums;
using log4net;
using static Ixdaria.Rexcel.Addin.Extensions.InputExtensions;
using static Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes.Parameters;
using static Ixdaria.Rexcel.Addin.Utils.ExcelUtils;

#endregion

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.RiskMetric
{
    public abstract class BaseRiskMetric : BaseUdf
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected static object[,] Prg(object[] inputAssetsIds, object[] inputAmounts, object inputCurrency, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                var prgParameters = new ClassificationParameters
                {
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                return RiskMetricService.GetPrg(prgParameters).Result.ToRow();
            });
        }

        protected static object[,] RiskMeasure(object inputMeasure, object inputCalculationLevel, object[] inputAssetsIds, object[] inputAmounts, object inputCurrency, object inputRiskHorizon, object inputConfidenceLevel, object inputScenarioType, object inputMeasureType, object inputAnnualized, object inputScalingHorizon, object inputLiquidityAdjusted, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                var parameters = new RiskMeasureParameters
                {
                    Measure = inputMeasure.ToMeasure(Attributes.Parameters.RiskMeasure),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    RiskHorizon = inputRiskHorizon.ToRiskHorizon(),
                    ScalingHorizon = inputScalingHorizon.ToIntOrNull(ScalingHorizon),
                    LiquidityAdjusted = inputLiquidityAdjusted.ToBoolOrNull(LiquidityAdjusted),
                    ConfidenceLevel = inputConfidenceLevel.ToConfidenceLevel(),
                    ScenarioType = inputScenarioType.ToScenarioType(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    Annualized = inputAnnualized.ToBoolOrNull(Annualized),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                var results = RiskMetricService.GetRiskMeasure(parameters).Result;

                return parameters.CalculationLevel.IsPortfolio() ? results.ToRow() : results.ToColumn();
            });
        }

        protected static object[,] RiskMeasureTaxons(object inputMeasure, object inputCalculationLevel, object[] inputAssetsIds, object[] inputAmounts,
            object inputCurrency, object inputRiskHorizon, object inputConfidenceLevel, object inputScenarioType, object inputMeasureType, object inputAnnualized, object inputScalingHorizon, object inputLiquidityAdjusted, object inputTaxons,
            object inputShowAggregatedWeights, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                var parameters = new RiskMeasureTaxonsParameters
                {
                    Measure = inputMeasure.ToMeasure(Attributes.Parameters.RiskMeasure),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    RiskHorizon = inputRiskHorizon.ToRiskHorizon(),
                    ScalingHorizon = inputScalingHorizon.ToIntOrNull(ScalingHorizon),
                    LiquidityAdjusted = inputLiquidityAdjusted.ToBoolOrNull(LiquidityAdjusted),
                    ConfidenceLevel = inputConfidenceLevel.ToConfidenceLevel(),
                    ScenarioType = inputScenarioType.ToScenarioType(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    Annualized = inputAnnualized.ToBoolOrNull(Annualized),
                    Taxons = inputTaxons.ToTaxons(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity),
                    ShowAggregatedWeights = inputShowAggregatedWeights.ToBoolOrNull(ShowAggregatedWeights)
                };

                return RiskMetricService.GetRiskMeasureTaxons(parameters).Result;
            });
        }

        protected static object[,] CurrentMeasure(object inputMeasure, object inputCalculationLevel, object[] inputAssetsIds,
            object[] inputAmounts, object inputCurrency, object inputMeasureType, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                var parameters = new CurrentMeasureParameters
                {
                    Measure = inputMeasure.ToMeasure(Attributes.Parameters.CurrentMeasure),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                var results = RiskMetricService.GetCurrentMeasure(parameters).Result;

                return parameters.CalculationLevel.IsPortfolio() ? results.ToRow() : results.ToColumn();
            });
        }

        protected static object[,] StressScenarioList(object inputMeasure, object inputCalculationLevel,
            object inputScenarioId,
            object[] inputAssetsIds, object[] inputAmounts, object inputCurrency, object inputMeasureType, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                var parameters = new StressScenarioListParameters
                {
                    Measure = inputMeasure.ToMeasure(StressMeasure),
                    CalculationLevel =
                        inputCalculationLevel.ToCalculationLevel(CalculationsLevelWithoutContributions),
                    ScenarioId = inputScenarioId.ToScenarioId(),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                var results = RiskMetricService.GetStressScenario(parameters).Result;

                return parameters.CalculationLevel.IsPortfolio() ? results.ToRow() : results.ToColumn();
            });
        }

        protected static object[,] StressScenarioFilter(object inputMeasure, object inputCalculationLevel,
            object scenarioType, object timeHorizon,
            object[] inputAssetsIds,
            object[] inputAmounts, object inputCurrency, object inputMeasureType, object isRow, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                CheckMandatoryParameter(scenarioType, Attributes.Parameters.ScenarioType);

                var parameters = new StressScenarioFilterParameters
                {
                    Measure = inputMeasure.ToMeasure(StressMeasure),
                    CalculationLevel =
                        inputCalculationLevel.ToCalculationLevel(CalculationsLevelWithoutContributions),
                    ScenarioType = scenarioType.ToScenarioType(),
                    TimeHorizon = timeHorizon.ToInt(TimeHorizon),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                var results = RiskMetricService.GetScenarioDistribution(parameters).Result;

                return isRow?.ToBoolOrNull(IsRow) ?? false ? results.ToRow() : results.ToColumn();
            });
        }

        protected static object[,] StressDriverList(object inputMeasure, object inputCalculationLevel,
            object inputStressDriverId,
            object inputShockType, object inputShockValue, object[] inputAssetsIds, object[] inputAmounts, object inputCurrency,
            object inputMeasureType, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                var parameters = new StressDriverListParameters
                {
                    Measure = inputMeasure.ToMeasure(StressMeasure),
                    CalculationLevel =
                        inputCalculationLevel.ToCalculationLevel(CalculationsLevelWithoutContributions),
                    StressDriverId = inputStressDriverId.ToStressDriverId(),
                    ShockType = inputShockType.ToShockType(),
                    ShockValue = inputShockValue.ToDouble(ShockValue),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                var results = RiskMetricService.GetStressDriver(parameters).Result;

                return parameters.CalculationLevel.IsPortfolio() ? results.ToRow() : results.ToColumn();
            });
        }

        protected static object[,] BenchmarkMeasure(object inputMeasure, object[] inputAssetsIds,
            object[] inputAmounts, object[] inputBenchmarkAssetIds, object inputBenchmarkAmountScheme, object[] inputBenchmarkAmounts, object inputCurrency, object inputRiskHorizon, object inputScenarioType, object inputScalingHorizon,
            object inputLiquidityAdjusted, object inputConfidenceLevel, object inputAnnualized, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                CheckMandatoryParameter(inputAssetsIds, AssetIds);
                CheckMandatoryParameter(inputBenchmarkAssetIds, BenchmarkAssetIds);

                var benchmarkAmountScheme = inputBenchmarkAmountScheme.ToAmountScheme(BenchmarkAmountScheme) ?? (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity);

                var parameters = new BenchmarkMeasureParameters
                {
                    Measure = inputMeasure.ToMeasure(Attributes.Parameters.BenchmarkMeasure),
                    CalculationLevel = CalculationLevel.Portfolio,
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    BenchmarkResources = inputBenchmarkAssetIds.ToAssetResources(),
                    BenchmarkAmounts = benchmarkAmountScheme.Equals(AmountScheme.Weight) ? inputBenchmarkAmounts.ToWeights(Attributes.Parameters.BenchmarkAmounts) : inputBenchmarkAmounts.ToQuantities(Attributes.Parameters.BenchmarkAmounts),
                    BenchmarkAmountScheme = benchmarkAmountScheme,
                    Currency = inputCurrency.ToCurrency(isBenchmark: true),
                    RiskHorizon = inputRiskHorizon.ToRiskHorizon(),
                    ScalingHorizon = inputScalingHorizon.ToIntOrNull(ScalingHorizon),
                    LiquidityAdjusted = inputLiquidityAdjusted.ToBoolOrNull(LiquidityAdjusted),
                    ConfidenceLevel = inputConfidenceLevel.ToConfidenceLevel(),
                    Annualized = inputAnnualized.ToBoolOrNull(Annualized),
                    ScenarioType = inputScenarioType.ToScenarioType(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                var results = RiskMetricService.GetBenchmarkMeasure(parameters).Result;

                return parameters.CalculationLevel.IsPortfolio() ? results.ToRow() : results.ToColumn();
            });
        }

        protected static object[,] RiskFactorsExposures(object inputCalculationLevel,
            object[] inputAssetsIds, object[] inputAmounts, object inputCurrency, object inputHeaderRow, bool isWeighted = false, bool aggregatedView = false, object inputExposureTypes = null)
        {
            return ExecuteSafe(() =>
            {
                CheckMandatoryParameter(inputAssetsIds, AssetIds);

                var parameters = new RiskFactorsExposuresParameters
                {
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(true),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(CalculationsLevelOnlyPositions),
                    ExposureTypes = inputExposureTypes.ToExposureTypes(),
                    AddHeaderRow = inputHeaderRow?.ToBoolOrNull(HeaderRow) ?? false,
                    AggregatedView = aggregatedView
                };

                return RiskMetricService.GetRiskFactorsExposures(parameters).Result.ToTable();
            });
        }

        protected static object[,] PerformanceMeasure(object inputMeasure, object inputMethodType, object inputCalculationLevel,
            object[] inputAssetsIds, object[] inputAmounts, object inputCurrency, object inputMeasureType, bool isWeighted = false)
        {
            return ExecuteSafe(() =>
            {
                var parameters = new PerformanceMeasureParameters
                {
                    Measure = inputMeasure.ToMeasure(Attributes.Parameters.PerformanceMeasure),
                    MethodType = inputMethodType.ToMeasure(MethodType),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(CalculationsLevelWithoutContributions),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = isWeighted ? inputAmounts.ToWeights() : inputAmounts.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(),
                    MeasureType = inputMeasureType.ToMeasureType(),
                    AmountScheme = (isWeighted ? AmountScheme.Weight : AmountScheme.Quantity)
                };

                var results = RiskMetricService.GetPerformanceMeasure(parameters).Result;

                return parameters.CalculationLevel.IsPortfolio() ? results.ToRow() : results.ToColumn();
            });
        }

        protected static new object[,] ExecuteSafe(Func<object[,]> task)
        {
            return ExecuteSafe(task, Log);
        }
    }
}
