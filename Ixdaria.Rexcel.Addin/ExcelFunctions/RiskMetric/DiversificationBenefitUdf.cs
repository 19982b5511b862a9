/*
 * Computes a portfolio's diversification benefit as one minus portfolio risk divided by the
 * weighted sum of per-position risks. One Excel entry point takes weights directly. The other
 * takes quantities and optional prices and turns them into value weights, fetching current NPV for
 * any asset without a price. The shared calculation reuses one parameters object for two risk
 * requests. The first is portfolio level with weights, and the second is position level under the
 * quantity scheme with no amounts. The weights are then applied locally to the per-position
 * results, and the answer comes back as a one-row array holding the benefit and a partial marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Services.RiskMetric;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Recco2.Enums;
using ExcelDna.Integration;
using static Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes.Parameters;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.RiskMetric
{
    public class DiversificationBenefitUdf : BaseRiskMetric
    {
        #region Diversification Benefit Excel UDF

        /// <summary>
        /// Passes null prices and isWeighted true, so the supplied amounts are used as weights
        /// without conversion.
        /// </summary>
        [RiskWeightFunction("ewrDiversificationBenefit", "Returns portfolio level diversification benefit based on a chosen risk measure")]
        public static object[,] EwrDiversificationBenefit(
            [RiskMeasure(false)] object inputMeasure,
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights] object[] inputWeights,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [Annualized] object inputAnnualized)
        {
            return CalculateDiversificationBenefit(inputMeasure, inputAssetsIds, inputWeights, null, inputCurrency, inputRiskHorizon,
                inputConfidenceLevel, inputScenarioType, inputAnnualized, true);
        }
        
        /// <summary>
        /// Passes isWeighted false, so quantities are priced and normalised into weights before any
        /// risk request.
        /// </summary>
        [RiskQuantityFunction("elDiversificationBenefit", "Returns portfolio level diversification benefit based on a chosen risk measure")]
        public static object[,] ElDiversificationBenefit(
            [RiskMeasure(false)] object inputMeasure,
            [AssetIds(true)] object[] inputAssetsIds,
            [Quantities(true)] object[] inputQuantities,
            [Prices] object[] inputPrices,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [Annualized] object inputAnnualized)
        {
            return CalculateDiversificationBenefit(inputMeasure, inputAssetsIds, inputQuantities, inputPrices, inputCurrency, inputRiskHorizon,
                inputConfidenceLevel, inputScenarioType, inputAnnualized, false);
        }

        /// <summary>
        /// inputAmounts holds weights when isWeighted is true and quantities otherwise; inputPrices
        /// is only read in the quantity case.
        /// </summary>
        private static object[,] CalculateDiversificationBenefit(object inputMeasure, object[] inputAssetsIds,
            object[] inputAmounts, object[] inputPrices, object inputCurrency, object inputRiskHorizon,
            object inputConfidenceLevel, object inputScenarioType, object inputAnnualized, bool isWeighted)
        {
            return ExecuteSafe(() =>
            {
                ExcelUtils.CheckMandatoryParameter(inputAssetsIds, Parameters.AssetIds);

                var assets = inputAssetsIds.ToAssetResources();
                var currency = inputCurrency.ToCurrency(true);

                // Both branches yield one weight per asset row, in the same order as assets, which
                // the later weighted sum relies on.
                var weights = isWeighted
                    ? inputAmounts.ToWeights()
                    : ConvertToWeights(assets, inputAmounts.ToQuantities(), currency, inputPrices.ToPrices());

                var parameters = new RiskMeasureParameters
                {
                    Measure = inputMeasure.ToMeasure(RiskMeasureWithoutAverageLoss),
                    CalculationLevel = CalculationLevel.Portfolio,
                    Resources = assets,
                    Amounts = weights,
                    Currency = currency,
                    RiskHorizon = inputRiskHorizon.ToRiskHorizon(),
                    ConfidenceLevel = inputConfidenceLevel.ToConfidenceLevel(),
                    ScenarioType = inputScenarioType.ToScenarioType(),
                    MeasureType = Recco2.Enums.MeasureType.Relative,
                    Annualized = inputAnnualized.ToBoolOrNull(Annualized),
                    AmountScheme = AmountScheme.Weight
                };

                // Must run before the lines below, because they mutate the same parameters object
                // for the position-level request.
                RiskResult portfolioResult = GetRiskMeasure(parameters);

                parameters.CalculationLevel = CalculationLevel.Positions;
                parameters.AmountScheme = AmountScheme.Quantity;
                // Amounts are cleared so the service returns unscaled per-position risk; the
                // weights are applied afterwards in GetRiskMeasureWeightedSum.
                parameters.Amounts = null;
                var weightedSum = GetRiskMeasureWeightedSum(parameters, weights);

                // An exact zero is rejected to avoid dividing by it; if every position result is
                // an error or every weight is null, the sum stays 0 and this throws.
                if (weightedSum.Equals(0d))
                {
                    throw new ExplainedException("Diversification benefit cannot be computed", "Weighted sum cannot equals 0");
                }

                // Example: portfolio risk 8 against a weighted sum of 10 gives 1 - 8/10 = 0.2.
                double diversificationBenefit = 1 - portfolioResult.Value / weightedSum;

                return new object[]
                {
                    diversificationBenefit,
                    portfolioResult.IsPartial ? Partial : ""
                }.ToRow();
            });
        }

        /// <summary>
        /// Each asset's value is unit price times quantity, with a missing quantity counted as 1,
        /// and weights are values over their total. Example: prices 10 and 20 with quantities 2 and
        /// blank give values 20 and 20, total 40, weights 0.5 and 0.5.
        /// </summary>
        private static List<double?> ConvertToWeights(List<AssetResource> assets, List<double?> quantities, Currency currency, List<double?> inputPrices)
        {
            var assetPrices = GetUnitPrices(assets, inputPrices, currency)
                .Select((unitPrice, i) => unitPrice * quantities.GetValueOrDefault(i, 1)).ToList();

            double? sum = assetPrices.Sum();

            // Sum skips nulls and gives 0 for an empty list, so empty input or values cancelling
            // to zero end here.
            if (sum.Equals(0d))
            {
                throw new ExplainedException("Cannot convert quantities to weight", "The sum of asset prices cannot equals 0");
            }

            return assetPrices.Select(price => price / sum).ToList();
        }

        /// <summary>
        /// Builds one unit price per distinct asset and maps it back onto every input row, so a
        /// repeated asset takes the price from its first row and later prices are ignored.
        /// </summary>
        private static IEnumerable<double?> GetUnitPrices(List<AssetResource> assets, List<double?> inputPrices, Currency currency)
        {
            var unitPricesMap = new Dictionary<AssetResource, double?>();

            for (int i = 0; i < assets.Count; i++)
            {
                if (assets[i] != null && !unitPricesMap.ContainsKey(assets[i]))
                {
                    unitPricesMap.Add(assets[i], inputPrices.GetValueOrDefault(i));
                }
            }

            var missingPricesAssets = unitPricesMap
                .Where(assetPrice => !assetPrice.Value.HasValue)
                .Select(assetPrice => assetPrice.Key)
                .ToList();

            // Assets without a supplied price are priced together in one service call instead of
            // one call each.
            if (missingPricesAssets.Count > 0)
            {
                var missingPrices = GetCurrentPrices(missingPricesAssets, currency);

                for (int i = 0; i < missingPricesAssets.Count; i++)
                {
                    // Fetched prices are matched to assets by position, so GetCurrentPrices must
                    // return one entry per requested asset in request order.
                    unitPricesMap[missingPricesAssets[i]] = missingPrices[i];
                }
            }

            // Null asset rows get a unit price of 0 and so contribute nothing to the weights. The
            // sequence is lazy and is evaluated by the Select in ConvertToWeights.
            return assets.Select(asset => asset != null ? unitPricesMap[asset] : 0d);
        }

        /// <summary>
        /// Current NPV per position serves as the unit price. A not-found asset or any non-numeric
        /// result yields 0, while any other exception is rethrown and aborts the calculation.
        /// </summary>
        private static List<double> GetCurrentPrices(List<AssetResource> assets, Currency currency)
        {
            var parameters = new CurrentMeasureParameters
            {
                Measure = CurrentMeasureAttribute.Npv,
                CalculationLevel = CalculationLevel.Positions,
                Resources = assets,
                Currency = currency,
                MeasureType = Recco2.Enums.MeasureType.Absolute,
                AmountScheme = AmountScheme.Quantity
            };

            return RiskMetricService.GetCurrentMeasure(parameters, true).Result.Select(currentNpv =>
            {
                if (currentNpv is Exception exception && !IsNotFoundException(exception))
                {
                    throw exception;
                }

                return currentNpv is double npv ? npv : 0;
            }).ToList();
        }

        /// <summary>
        /// Results are read by the same index as weights; entries that are not doubles, such as
        /// errors, and null weights are skipped. Example: risks 5 and 10 with weights 0.4 and 0.6
        /// give 2 + 6 = 8.
        /// </summary>
        private static double GetRiskMeasureWeightedSum(RiskMeasureParameters parameters, IReadOnlyList<double?> weights)
        {
            var results = RiskMetricService.GetRiskMeasure(parameters, true).Result;
            double weightedSum = 0;

            for (int i = 0; i < results.Length; i++)
            {
                if (results[i] is double positionRisk)
                {
                    if (weights[i] != null)
                    {
                        weightedSum += weights[i].Value * positionRisk;
                    }
                }
            }

            return weightedSum;
        }

        /// <summary>
        /// Classification is done purely by message text: an exact match on one message or a prefix
        /// match on the other.
        /// </summary>
        private static bool IsNotFoundException(Exception exception)
        {
            return exception.Message.Equals("The asset was not found")
                   || exception.Message.StartsWith("Asset identifier is incorrect.");
        }
        
        /// <summary>
        /// Expects the first result element to hold the value or an exception and the second to
        /// hold the partial marker. Exceptions are rethrown, and anything else becomes a known
        /// error.
        /// </summary>
        private static RiskResult GetRiskMeasure(RiskMeasureParameters parameters)
        {
            var result = RiskMetricService.GetRiskMeasure(parameters, true).Result;

            if (result[0] is Exception exception)
            {
                throw exception;
            }

            if (result[0] is double value)
            {
                return new RiskResult(value, result[1].Equals(Partial));
            }

            throw new RexcelKnownException("Risk measure cannot be obtained");
        }

        /// <summary>
        /// Immutable pair of the portfolio risk value and whether the service marked it partial.
        /// </summary>
        private class RiskResult
        {
            public double Value { get; }
            public bool IsPartial { get; }
            public RiskResult(double value, bool isPartial)
            {
                Value = value;
                IsPartial = isPartial;
            }
        }
        #endregion
    }
}
