/*
 * Excel worksheet helpers that clean a quantity against a proxy, price a fixed-income shift, turn
 * portfolio weights into quantities, look up asset proxies, and list exposure types, stress
 * scenarios, stress drivers and PRC/PRG methodology details. Raw cell values are converted through
 * extension methods and parsers tied to the matching Parameters entry. Remote data comes from
 * RiskMetricService and StressTestsService, and the code waits on those tasks synchronously
 * through .Result. All functions but the exposure-type list run their body through the private
 * ExecuteSafe overloads, which give a scalar a 1x1 shape and hand the work to BaseUdf.ExecuteSafe
 * with this class's logger.
 */
using System;
using System.Linq;
using ExcelDna.Integration;
using log4net;
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Parsers;
using Ixdaria.Rexcel.Addin.Services.Scenarios;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions
{
    public class HelperUdf : BaseUdf
    {
        /// <summary>
        /// Logger named after the declaring type, passed to BaseUdf.ExecuteSafe in the array
        /// overload at the bottom of the class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A non-empty proxy always wins over the main quantity, so an error in the proxy is
        /// returned as it is even when the main quantity is valid. The main quantity's error only
        /// surfaces when the proxy is empty. Example: main 100 and empty proxy parses 100 as
        /// QuantityMain, while main 100 and proxy 50 parses 50 as QuantityOverride.
        /// </summary>
        [HelperFunction(
            "elProxyCleanQuantities",
            "Return a cleaned quantity between a main quantity and a proxy quantity"
        )]
        public static object[,] ElProxyCleanQuantities(
            [QuantityMain] object inputQuantity,
            [QuantityOverride] object inputProxy
        )
        {
            return ExecuteSafe(() =>
            {
                if (ExcelUtils.IsError(inputProxy))
                {
                    return inputProxy;
                }

                var proxyExists = !ExcelUtils.IsEmpty(inputProxy);

                if (!proxyExists && ExcelUtils.IsError(inputQuantity))
                {
                    return inputQuantity;
                }

                var input = proxyExists ? inputProxy : inputQuantity;
                // The cast gives both branches of the conditional a common type. Parsing with the
                // attribute of the chosen input lets parse errors name the argument that was
                // actually used.
                var parameter = proxyExists ? (ElExcelArgumentAttribute)Parameters.QuantityOverride : Parameters.QuantityMain;

                var cleanedQty = ValueParser.ParseQuantity(input, parameter);
                // Boxing to object lets a null parse result fall back to an empty string, which is
                // not the parsed type.
                return (object)cleanedQty ?? "";
            });
        }

        /// <summary>
        /// IR shift and DV01 are mandatory, and credit shift and CS01 must be given together or
        /// left out together. Convexity is converted without a mandatory check.
        /// </summary>
        [HelperFunction(
            "elFixedIncomeShift",
            "Get fixed income curve shift sensitivity"
        )]
        public static object[,] ElFixedIncomeShift(
            [IrShift] object inputIrShift,
            [Dv01] object inputDv01,
            [Convexity] object inputConvexity,
            [CreditShift] object inputCreditShift,
            [Cs01] object inputCs01
        )
        {
            return ExecuteSafe(() =>
            {
                ExcelUtils.CheckMandatoryParameter(inputIrShift, Parameters.IrShift);
                ExcelUtils.CheckMandatoryParameter(inputDv01, Parameters.Dv01);

                // A credit shift requires CS01, and a CS01 without a credit shift is reported as a
                // missing credit shift.
                if (!ExcelUtils.IsEmpty(inputCreditShift))
                {
                    ExcelUtils.CheckMandatoryParameter(inputCs01, Parameters.Cs01);
                }
                else if (!ExcelUtils.IsEmpty(inputCs01))
                {
                    ExcelUtils.ThrowMissingParameter(Parameters.CreditShift);
                }

                var irShift = inputIrShift.ToDouble(Parameters.IrShift);
                var dv01 = inputDv01.ToDouble(Parameters.Dv01);
                var convexity = inputConvexity.ToDouble(Parameters.Convexity);
                var creditShift = inputCreditShift.ToDouble(Parameters.CreditShift);
                var cs01 = inputCs01.ToDouble(Parameters.Cs01);

                // IR shift is divided by 10000 only inside the convexity term. Example with
                // irShift 50, dv01 200, convexity 1000 and zero credit terms: -50*200 = -10000,
                // (50/10000)^2 = 0.000025, times 0.5*1000 = 0.0125, giving -9999.9875.
                return -irShift * dv01 + 0.5 * Math.Pow(irShift / 10000.0, 2.0) * convexity +
                       creditShift * cs01;
            });
        }

        /// <summary>
        /// Weights are parsed without sum validation, so they need not add up to one. The service
        /// returns one current NPV per position, and each is matched to the weight at the same
        /// index to give quantity = weight * portfolioValue / NPV, returned as a column.
        /// </summary>
        [HelperFunction(
            "elPortWeightToQuantity",
            "Calculate the required quantity of an asset to reach a target weight in a portfolio with a given overall value"
        )]
        public static object[,] ElPortWeightToQuantity(
            [AssetIds(true)] object[] inputAssetsIds,
            [Weights(false)] object[] inputWeights,
            [PortfolioCurrency] object inputPortfolioCurrency,
            [PortfolioValue] object inputPortfolioValue
        )
        {
            return ExecuteSafe(() =>
            {
                ExcelUtils.CheckMandatoryParameter(inputPortfolioCurrency, Parameters.PortfolioCurrency);
                ExcelUtils.CheckMandatoryParameter(inputPortfolioValue, Parameters.PortfolioValue);

                var portfolioValue = inputPortfolioValue.ToDouble(Parameters.PortfolioValue);
                var weights = inputWeights.ToWeights(Parameters.WeightsWithoutSumValidation);

                // The NPV is requested per position in the portfolio currency, as an absolute
                // measure on a quantity amount scheme. The resulting per-unit value is what
                // CalculateQuantity divides by.
                var currentNpvRequest = new CurrentMeasureParameters
                {
                    Measure = CurrentMeasureAttribute.Npv,
                    CalculationLevel = CalculationLevel.Positions,
                    Resources = inputAssetsIds.ToAssetResources(),
                    Currency = inputPortfolioCurrency.ToCurrency(),
                    MeasureType = MeasureType.Absolute,
                    AmountScheme = AmountScheme.Quantity
                };
                
                // Blocks until the task completes, so a failure inside the task reaches the caller
                // wrapped by the task machinery.
                var currentNpvResponse = RiskMetricService.GetCurrentMeasure(currentNpvRequest, false).Result;

                // Results are paired by position with the weights. If there are more NPVs than
                // weights, ElementAtOrDefault yields a null weight, and the lifted arithmetic in
                // CalculateQuantity then gives a null quantity for that row.
                var quantities = currentNpvResponse
                    .Select((currentNpv, i) => CalculateQuantity(currentNpv, weights.ElementAtOrDefault(i), portfolioValue))
                    .ToArray();

                return quantities.ToColumn();
            });
        }

        /// <summary>
        /// An empty input gives an empty string. Otherwise the cell's text is looked up in the
        /// shared proxy configuration, and an asset without a proxy also gives an empty string.
        /// </summary>
        [HelperFunction(
            "elAssetProxy",
            "Returns Proxy ID if asset is replaced by a proxy"
        )]
        public static object[,] ElAssetProxy(
            [AssetIds(false)] object inputAssetId
        )
        {
            return ExecuteSafe(() =>
            {
                if (ExcelUtils.IsEmpty(inputAssetId))
                {
                    return String.Empty;
                }
                var assetProxy = AssetProxyConfig.Instance.GetProxyAsset(inputAssetId.ToString());
                return assetProxy?.ProxyId ?? "";
            });
        }

        [HelperFunction(
            "elEnumExposureTypes",
            "Get a list of available exposure types"
        )]
        public static object[,] ElEnumExposureTypes()
        {
            // Returns the allowed values directly as a column, outside the ExecuteSafe wrapper
            // used by the other functions.
            return Parameters.ExposureTypes.AllowedValues.ToArray().ToColumn();
        }

        [HelperFunction(
            "elStressScenarioIds",
            "Get a list of stress scenario ids"
        )]
        public static object[,] ElStressScenarioIds(
            [StressScenarioType] object inputStressScenarioType,
            [WithDescription] object inputWithDescription
        )
        {
            // One row per scenario of the requested type. The scenario name is added as a second
            // column only when the description flag is true, so a null or false flag gives ids
            // only.
            return ExecuteSafe(() =>
            {
                var stressType = inputStressScenarioType.ToStressScenarioType();
                var withDescription = inputWithDescription.ToBoolOrNull(Parameters.WithDescription);

                return StressTestsService.Instance.GetScenarios(stressType).Select(scenario =>
                {
                    var scenarioList = new List<object> { scenario.Id };

                    if (withDescription.HasValue && withDescription.Value)
                    {
                        scenarioList.Add(scenario.Name);
                    }

                    return scenarioList.ToArray();
                }).ToArray().ToTable();
            });
        }

        [HelperFunction(
            "elStressDriverIds",
            "Get a list of stress driver ids"
        )]
        public static object[,] ElStressDriverIds(
            [WithDescription] object inputWithDescription,
            [WithShockTypes] object inputWithShockTypes
        )
        {
            // Each driver row starts with its id. The description and the shock types are appended
            // only when their flags are true, so requesting shock types alone puts them in the
            // second column.
            return ExecuteSafe(() =>
            {
                var withDescription = inputWithDescription.ToBoolOrNull(Parameters.WithDescription);
                var withShockTypes = inputWithShockTypes.ToBoolOrNull(Parameters.WithShockTypes);

                return StressTestsService.Instance.GetStressDrivers().Select(stressDriver =>
                {
                    var stressDriverList = new List<object> { stressDriver.Id };

                    if (withDescription.HasValue && withDescription.Value)
                    {
                        stressDriverList.Add(stressDriver.Description);
                    }

                    if (withShockTypes.HasValue && withShockTypes.Value)
                    {
                        // Shock types collapse into one cell, for example A and B become "A, B".
                        stressDriverList.Add(string.Join(", ", stressDriver.ShockTypes));
                    }

                    return stressDriverList.ToArray();
                }).ToArray().ToTable();
            });
        }

        [HelperFunction(
            "elPrcMethodology",
            "Get information about PRC methodologies"
        )]
        public static object[,] ElPrcMethodology(
            [MethodologyName] object inputMethodologyName,
            [ShowDetails] object inputShowDetails
        )
        {
            return ExecuteSafe(() =>
            {
                // The methodology list is fetched before the name is checked, so even listing
                // every id needs a service call. ShowDetails defaults to false when the flag is
                // empty or null.
                var prcMethodologies = RiskMetricService.GetPrcMethodologies().Result;
                var showDetails = inputShowDetails.ToBoolOrNull(Parameters.ShowDetails) ?? false;

                if (ExcelUtils.IsEmpty(inputMethodologyName))
                {
                    // Display all methodologies names only
                    return prcMethodologies.Select(m => m.Id).ToColumn();
                }
                
                // Matching is exact, case-sensitive string equality on Id, and an unknown name
                // raises a known error instead of returning an empty table.
                var prcMethodology = prcMethodologies.FirstOrDefault(m => m.Id == inputMethodologyName.ToString());
                
                if (prcMethodology == null)
                {
                    throw new RexcelKnownException($"Methodology with name {inputMethodologyName} was not found");
                }

                // Methodology identifiers
                var outName = new List<object> { "Methodology name", prcMethodology.Id };
                
                // Methodology bounds
                var outGrades = new List<object> { "Grade" };
                // Each list becomes one output row with its label in the first cell, so the bounds
                // are laid out across columns, one column per interval. The PRCs row holds only
                // its label and acts as a heading.
                var outMinValues = new List<object> { "Minimum value" };
                var outMaxValues = new List<object> { "Maximum value" };
                var outPrcs = new List<object> { "PRCs" };

                // Setting bounds
                foreach (var interval in prcMethodology.Bounds.Intervals)
                {
                    outGrades.Add(interval.Grade);
                    // Bounds are rounded to three decimals, for example 0.12345 * 1000 = 123.45
                    // rounds to 123 and then becomes 0.123. Math.Round's default mode sends exact
                    // midpoints to the even neighbour.
                    outMinValues.Add(Math.Round(interval.MinValue * 1000) / 1000.0);
                    outMaxValues.Add(Math.Round(interval.MaxValue * 1000) / 1000.0);
                }

                if (!showDetails)
                {
                    // The short form keeps only the name, the PRCs heading and the three bound
                    // rows.
                    return new[] { outName.ToArray(), outPrcs.ToArray(), outGrades.ToArray(), outMinValues.ToArray(), outMaxValues.ToArray() }.ToTable();
                }

                // A row with no cells separates the detail rows from the bounds rows, and ToTable
                // decides how it is padded.
                var emptyRow = new object[0];
                var outMeasure = new List<object> { "Measure", prcMethodology.Measure };
                var outMeasureType = new List<object> { "Measure type", prcMethodology.Context.MeasureType };
                var outCLevel = new List<object> { "Confidence level", prcMethodology.Context.ConfidenceLevel };
                var outAnnualized = new List<object> { "Annualized", prcMethodology.Context.Annualized };
                var outScenarioType = new List<object> { "Scenario type", prcMethodology.Scenarios.Type };
                var outHorizon = new List<object> { "Time horizon", prcMethodology.Scenarios.TimeHorizon };
                var outIsDefault = new List<object> { "Default", prcMethodology.Default };

                return new[]
                {
                    outName.ToArray(),
                    outMeasure.ToArray(),
                    outMeasureType.ToArray(),
                    outCLevel.ToArray(),
                    outAnnualized.ToArray(),
                    outScenarioType.ToArray(),
                    outHorizon.ToArray(),
                    outIsDefault.ToArray(),
                    emptyRow,
                    outPrcs.ToArray(),
                    outGrades.ToArray(),
                    outMinValues.ToArray(),
                    outMaxValues.ToArray()
                }.ToTable();
            });
        }
        
        [HelperFunction(
            "elPrgMethodology",
            "Get information about PRG methodologies"
        )]
        public static object[,] ElPrgMethodology(
            [MethodologyCurrency] object inputMethodologyCurrency,
            [ShowDetails] object inputShowDetails
        )
        {
            return ExecuteSafe(() =>
            {
                // PRG methodologies are keyed by currency rather than by name. An empty currency
                // lists every currency as a column.
                var prgMethodologies = RiskMetricService.GetPrgMethodologies().Result;
                var showDetails = inputShowDetails.ToBoolOrNull(Parameters.ShowDetails) ?? false;

                // Without parameter display all methodologies currency only
                if (ExcelUtils.IsEmpty(inputMethodologyCurrency))
                {
                    return prgMethodologies.Select(m => m.Currency).ToColumn();
                }

                // The currency match is exact, case-sensitive string equality.
                var prgMethodology = prgMethodologies.FirstOrDefault(m => m.Currency == inputMethodologyCurrency.ToString());

                if (prgMethodology == null)
                {
                    // The error message names the currency of the methodology flagged Default.
                    // First throws if no methodology carries that flag.
                    var fallbackMethodology = prgMethodologies.First(m => m.Default);
                    throw new RexcelKnownException($"Methodology with currency {inputMethodologyCurrency} was not found. The fallback methodology is {fallbackMethodology.Currency}");
                }
                
                var emptyRow = new object[0];

                // Methodology identifiers
                var outCurrency = new List<object> { "Methodology currency", prgMethodology.Currency };
                var outMeasure = new List<object> { "Measure", prgMethodology.Measure };
                var outMeasureType = new List<object> { "Measure type", prgMethodology.Context.MeasureType };
                var outCLevel = new List<object> { "Confidence level", prgMethodology.Context.ConfidenceLevel };
                var outAnnualized = new List<object> { "Annualized", prgMethodology.Context.Annualized };
                var outLiquidityAdjusted = new List<object> { "Liquidity adjusted", prgMethodology.Context.LiquidityAdjusted };
                var outScenarioType = new List<object> { "Scenario type", prgMethodology.Scenarios.Type };
                var outHorizon = new List<object> { "Time horizon", prgMethodology.Scenarios.TimeHorizon };
                var outIsDefault = new List<object> { "Default", prgMethodology.Default };
                
                // Methodology bounds
                var outPrgs = new List<object> { "PRGs" };
                var outGrades = new List<object> { "Grade" };
                var outValues = new List<object> { "Value" };

                // Setting bounds
                foreach (var point in prgMethodology.Bounds.Points)
                {
                    // Grades are rounded to one decimal and values to three, for example a grade
                    // of 2.46 becomes 24.6, rounds to 25 and ends as 2.5.
                    outGrades.Add(Math.Round(point.Grade*10)/10.0);
                    outValues.Add(Math.Round(point.Value * 1000) / 1000.0);
                }

                // Without details, only the currency, the PRGs heading and the grade and value
                // rows are returned, with one column per bound point.
                if (!showDetails)
                {
                    return new[] {outCurrency.ToArray(),outPrgs.ToArray(),outGrades.ToArray(),outValues.ToArray() }.ToTable();
                }

                return new[]
                    {
                        outCurrency.ToArray(),
                        outMeasure.ToArray(),
                        outMeasureType.ToArray(),
                        outCLevel.ToArray(),
                        outAnnualized.ToArray(),
                        outLiquidityAdjusted.ToArray(),
                        outScenarioType.ToArray(),
                        outHorizon.ToArray(),
                        outIsDefault.ToArray(),
                        emptyRow,
                        outPrgs.ToArray(),
                        outGrades.ToArray(),
                        outValues.ToArray()
                    }.ToTable();
            });
        }

        /// <summary>
        /// Converts one position's NPV into the quantity that reaches its share of the portfolio
        /// value.
        /// </summary>
        private static object CalculateQuantity(
            object currentNpv,
            double? weight,
            double portfolioValue
        )
        {
            // A cell that is not a double, such as an error value from the service, is passed
            // through unchanged so the output row keeps it.
            if (!(currentNpv is double currentNpvValue))
            {
                return currentNpv;
            }

            // A zero NPV returns the exception as the cell's value rather than throwing it, so the
            // other rows are still computed.
            if (currentNpvValue.Equals(0d))
            {
                return new ExplainedException("Net Present Value of Asset cannot be 0",
                    "NPV of this asset equals 0. The function cannot port weight to quantity.");
            }

            // With weight 0.25, portfolio value 1,000,000 and NPV 50, the amount is 250,000 and
            // the quantity is 5,000. A negative NPV gives a negative quantity, and a null weight
            // gives null.
            var amount = weight * portfolioValue;
            var quantity = amount / currentNpvValue;

            return quantity;
        }

        /// <summary>
        /// Used when the body returns a single value, which C# selects from the lambda's return
        /// type. The task runs inside the delegate, so any exception it raises occurs within
        /// BaseUdf.ExecuteSafe, and the value lands in a 1x1 array.
        /// </summary>
        private static object[,] ExecuteSafe(Func<object> task)
        {
            return ExecuteSafe(() => new object[,] { { task() } });
        }

        /// <summary>
        /// Both overloads end here, so every wrapped function goes through BaseUdf.ExecuteSafe with
        /// this class's logger.
        /// </summary>
        private static object[,] ExecuteSafe(Func<object[,]> task)
        {
            return BaseUdf.ExecuteSafe(task, Log);
        }
    }
}
