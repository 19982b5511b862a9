using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Services.AssetMeasure;
using Ixdaria.Rexcel.Addin.Services.RiskMetric;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.RiskMetric
{
    /// <summary>
    ///     Provides UDFs for RiskMetric system.
    /// </summary>
    public class RiskMetricUdf : BaseRiskMetric
    {
        #region Monitoring Functions

        /// <summary>
        ///     EL_RISK_MEASURE excel function
        ///     Get the Risk Measure
        /// </summary>
        /// <param name="inputMeasure">The risk measure</param>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <param name="inputScalingHorizon">The scalling horizon parameter</param>
        /// <param name="inputLiquidityAdjusted">True if the liquidity adjusted parameter is activated</param>
        /// <returns>The Risk Measure according to specified parameters</returns>
        [RiskQuantityFunction("elRiskMeasure", "Get the risk measure")]
        public static object[,] ElRiskMeasure(
            [RiskMeasure] object inputMeasure,
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized,
            [ScalingHorizon] object inputScalingHorizon = null,
            [LiquidityAdjusted]object inputLiquidityAdjusted = null

)
        {
            // Arguments are positional and all typed as object, so their order must match the
            // RiskMeasure helper exactly. Scaling horizon and liquidity adjusted come before the
            // trailing flag.
            return RiskMeasure(inputMeasure, inputCalculationLevel, inputAssetsIds, inputQuantities, inputCurrency,
                inputRiskHorizon, inputConfidenceLevel, inputScenarioType, inputMeasureType, inputAnnualized, 
                inputScalingHorizon,inputLiquidityAdjusted, false);
        }
        
        /// <summary>
        ///     EL_RISK_MEASURE_TAXONS excel function
        ///     Get the Risk Measure aggregated by taxons
        /// </summary>
        /// <param name="inputMeasure">The risk measure</param>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputTaxons">The taxon definition</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <param name="inputScalingHorizon">The scalling horizon parameter</param>
        /// <param name="inputLiquidityAdjusted">True if the liquidity adjusted parameter is activated</param>
        /// <returns>The Risk Measure aggregated by taxons according to specified parameters</returns>
        [RiskQuantityFunction("elRiskMeasureTaxons", "Get the risk measure aggregated by taxons")]
        public static object[,] ElRiskMeasureTaxons(
            [RiskMeasure] object inputMeasure,
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [Taxons] object inputTaxons,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized,
            [ScalingHorizon] object inputScalingHorizon,
            [LiquidityAdjusted]object inputLiquidityAdjusted
        )
        {
            // Taxons are the sixth Excel argument but are passed after the liquidity flag, because
            // the helper takes its arguments in a different order. Keep this mapping if either
            // signature changes.
            return RiskMeasureTaxons(inputMeasure, inputCalculationLevel, inputAssetsIds, inputQuantities, inputCurrency,
                inputRiskHorizon, inputConfidenceLevel, inputScenarioType, inputMeasureType, inputAnnualized,
                inputScalingHorizon, inputLiquidityAdjusted, inputTaxons, false, false);
        }
        
        /// <summary>
        ///     EL_CURRENT_MEASURE excel function
        ///     Get the Current Measure
        /// </summary>
        /// <param name="inputMeasure">The current measure type</param>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <returns>The current measure according to specified parameters</returns>
        [RiskQuantityFunction("elCurrentMeasure", "Get the current measure")]
        public static object[,] ElCurrentMeasure(
            [CurrentMeasure] object inputMeasure,
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [MeasureType] object inputMeasureType
        )
        {
            // Passes the arguments through in the same order, with the trailing false flag.
            return CurrentMeasure(inputMeasure, inputCalculationLevel, inputAssetsIds, inputQuantities, inputCurrency,
                inputMeasureType, false);
        }
        
        /// <summary>
        ///     EL_ASSET_MEASURE excel function
        ///     Get the asset measure
        /// </summary>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputAssetMeasure">An asset measure</param>
        /// <returns>The measure of the asset</returns>
        [RiskQuantityFunction("elAssetMeasure", "Get asset measure")]
        public static object[,] ElAssetMeasure(
            [AssetIds] object[] inputAssetsIds,
            [AssetMeasureType] object inputAssetMeasure
        )
        {
            // The conversions run inside ExecuteSafe, so conversion errors are handled the same
            // way as service errors.
            return ExecuteSafe((() =>
            {
                // The measure type is checked before ToString is called, so an empty cell fails as
                // a missing parameter instead of being sent on as text. Asset ids are not checked
                // here.
                ExcelUtils.CheckMandatoryParameter(inputAssetMeasure, Parameters.AssetMeasureType);
                var parameters = new AssetMeasureParameters()
                {
                    Resources = inputAssetsIds.ToAssetResources(),
                    AssetMeasureType = inputAssetMeasure.ToString()
                };
                // Result blocks the calling thread. The values come back as one column.
                return RiskMetricService.GetAssetMeasure(parameters).Result.ToColumn();
            }));
        }

        /// <summary>
        /// Get the Prc of the list of assets ids with the relative recommendation if the Prc is higher than
        /// the recommended Prc
        /// </summary>
        /// <param name="inputAssetsIds">The list of assets id to evaluate</param>
        /// <param name="inputMethodology">The methodology to use to armonize the PRC of multiple assets</param>
        /// <returns>The PRC of the asset and the recommendation if it's too high</returns>
        [RiskQuantityFunction("elPrc", "Get the Product Risk Classification (PRC) of instruments")]
        public static object[,] ElPrc([AssetIds] object[] inputAssetsIds, [Methodology] object inputMethodology)
        {
            // The conversions run inside ExecuteSafe, so a bad asset id is handled the same way as
            // a service error.
            return ExecuteSafe((() =>
            {
                var parameters = new PrcParameters()
                {
                    Resources = inputAssetsIds.ToAssetResources(),
                    Methodology = ExcelUtils.IsEmpty(inputMethodology) ? null : inputMethodology.ToString()
                };
                // Result blocks the calling thread. The values come back as one column.
                return RiskMetricService.GetPrc(parameters).Result.ToColumn();
            }));
        }

        /// <summary>
        /// Get the Prg of the portfolio from the arrays of assets ids and quantities.
        /// </summary>
        /// <param name="inputAssetsIds">An array list of assets ids</param>
        /// <param name="inputQuantities">An array list of quantities</param>
        /// <param name="inputCurrency">The currency in which the deal is valued</param>
        /// <returns>The PRG of the portfolio</returns>
        [RiskQuantityFunction("elPrg", "Get the Portfolio Risk Grade (PRG) of a portfolio")]
        public static object[,] ElPrg(
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency)
        {
            // Delegates with the trailing false flag. The currency may be left empty because of
            // Currency(false).
            return Prg(inputAssetsIds, inputQuantities, inputCurrency, false);
        }
        #endregion

        #region Scenario Analysis Functions

        /// <summary>
        ///     EL_STRESS_SCENARIO excel function
        ///     Get the Stress Scenario
        /// </summary>
        /// <param name="inputMeasure">The measure type</param>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputScenarioId">The scenario id</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <returns>The Risk Measure according to specified parameters</returns>
        [RiskQuantityFunction("elStressScenario", "Get the stress scenario")]
        public static object[,] ElStressScenario(
            [StressMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [ScenarioId] object inputScenarioId,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [MeasureType] object inputMeasureType)
        {
            // Passes the arguments in declaration order, followed by the trailing false flag.
            return StressScenarioList(inputMeasure, inputCalculationLevel, inputScenarioId, inputAssetsIds,
                inputQuantities, inputCurrency, inputMeasureType, false);
        }

        /// <summary>
        /// EL_STRESS_DRIVER excel function
        /// Get the asset value applyng the changed induced by the spefified stress driver
        /// </summary>
        /// <param name="inputMeasure">The measure type</param>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputStressDriverId">The stress driver id</param>
        /// <param name="inputShockType">The shock type</param>
        /// <param name="inputShockValue">The shock value</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <returns>The Risk Measure according to specified parameters</returns>
        [RiskQuantityFunction("elStressDriver", "Get the asset value changed by specified stress driver")]
        public static object[,] ElStressDriver(
            [StressMeasure] object inputMeasure,
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [StressDriverId] object inputStressDriverId,
            [ShockType] object inputShockType,
            [ShockValue] object inputShockValue,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [MeasureType] object inputMeasureType)
        {
            // Passes the shock type and shock value between the driver id and the asset ids,
            // followed by the trailing false flag.
            return StressDriverList(inputMeasure, inputCalculationLevel, inputStressDriverId, inputShockType,
                inputShockValue, inputAssetsIds, inputQuantities, inputCurrency, inputMeasureType, false);
        }
        #endregion

        #region Wrapper

        /// <summary>
        /// EL_ES excel function
        /// Get the Expected Shortfall of an instrument or of a portfolio
        /// </summary>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <returns>The Expected Shortfall of an instrument or of a portfolio given the list of asset ids and quantities</returns>
        [RiskQuantityFunction("elEs", "Get the Expected Shortfall of an instrument or of a portfolio")]
        public static object[,] ElEs(
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized
        )
        {
            // The measure is fixed to Es. Scaling horizon is passed as null and liquidity adjusted
            // is left at its default, so this wrapper never exposes those options.
            return ElRiskMeasure(RiskMeasureAttribute.Es, inputCalculationLevel, inputAssetsIds,
                inputQuantities, inputCurrency, inputRiskHorizon, inputConfidenceLevel, inputScenarioType,
                inputMeasureType, inputAnnualized,null);
        }
        
        /// <summary>
        ///     EL_VAR excel function
        ///     Get the Value at Risk (Var) of an instrument or of a portfolio
        /// </summary>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <returns>The Value at Risk of an instrument or of a portfolio given the list of asset ids and quantities</returns>
        [RiskQuantityFunction("elVar", "Get the Value at Risk (Var) of an instrument or of a portfolio")]
        public static object[,] ElVar(
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ConfidenceLevel] object inputConfidenceLevel,
            [ScenarioType] object inputScenarioType,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized  
        )
        {
            // The measure is fixed to Var, with the same null scaling horizon and default
            // liquidity adjustment as ElEs.
            return ElRiskMeasure(RiskMeasureAttribute.Var, inputCalculationLevel, inputAssetsIds, inputQuantities,
                inputCurrency, inputRiskHorizon, inputConfidenceLevel, inputScenarioType, inputMeasureType,
                inputAnnualized, null);
        }
        /// <summary>
        /// EL_VOLATILITY excel function
        /// Get the volatility of an instrument or of a portfolio
        /// </summary>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <returns>The volatility of an instrument or of a portfolio given the list of asset ids and quantities</returns>
        [RiskQuantityFunction("elVolatility", "Get the volatility for a list of instruments")]
        public static object[,] ElVolatility(
            [CalculationsLevel] object inputCalculationLevel,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [MeasureType] object inputMeasureType,
            [Annualized] object inputAnnualized
        )
        {
            // Volatility takes no confidence level, so null is passed in that position. Scaling
            // horizon and liquidity adjusted stay null.
            return ElRiskMeasure(RiskMeasureAttribute.Volatility, inputCalculationLevel, inputAssetsIds,
                inputQuantities, inputCurrency, inputRiskHorizon, null,
                inputScenarioType, inputMeasureType, inputAnnualized, null);
        }
        
        /// <summary>
        /// EL_CURRENT_NPV excel function
        /// Get the current NPV of the selected portfolio or instrument
        /// </summary>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <returns>The Current NPV of the selected portfolio or instrument</returns>
        [RiskQuantityFunction("elCurrentNpv", "Get the current npv")]
        public static object[,] ElCurrentNpv(
            [AssetIds] object[] inputAssetsIds,
            [Currency(false)] object inputCurrency
        )
        {
            // The calculation level and measure type are passed as their Name strings, so they go
            // through the same parsing as text typed in a cell. Quantities are null, so the
            // position amounts are not supplied.
            return ElCurrentMeasure(CurrentMeasureAttribute.Npv, 
                CalculationLevel.Positions.Name,
                inputAssetsIds, null,
                inputCurrency,
                MeasureType.Absolute.Name);
        }

        /// <summary>
        /// EL_YIELD_SOLVING excel function
        /// Solve YTM/YTC/YTP/current-yield for a bond asset
        /// </summary>
        /// <param name="inputYieldMeasure">The yield measure</param>
        /// <param name="inputAssetId">The bond asset Id</param>
        /// <param name="inputPrice">Price</param>
        /// <param name="inputPriceType">Price type</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputValueDate">Value date</param>        
        /// <returns>Yield solving value</returns>
        [RiskQuantityFunction("elYieldSolving", "Solve YTM/YTC/YTP/current-yield for a bond asset")]
        public static object[,] ElYieldSolving(
            [YieldMeasure] object inputYieldMeasure,
            [AssetIds(false)] object inputAssetId,
            [Price] object inputPrice,
            [PriceType] object inputPriceType,
            [Currency(true)] object inputCurrency,
            [ValueDate] object inputValueDate
       )
        {
            // Everything, including the universe lookup, runs inside ExecuteSafe.
            return ExecuteSafe((() =>
            {
                // An empty asset cell returns a single empty-string cell instead of an error, so
                // blank rows in a sheet stay blank.
                if (ExcelUtils.IsEmpty(inputAssetId))
                {
                    return new object[,] { { string.Empty } };
                }
                var assetResource = inputAssetId.ToAssetResource();
                Services.Universe.UniverseService.Instance.IsInUniverse(assetResource, true);

                // Price is mandatory and is checked only after the asset has been resolved. The
                // value date may be left empty.
                ExcelUtils.CheckMandatoryParameter(inputPrice,Parameters.Price);

                // The measure, price type and value date are all converted inside the initializer,
                // so a bad value in any of them fails the whole call before the service is
                // reached.
                var parameters = new YieldSolvingParameters
                {
                    Measure = inputYieldMeasure.ToMeasure(Parameters.YieldMeasure),
                    Asset = assetResource,
                    Price = inputPrice.ToDouble(Parameters.Price),
                    PriceType = inputPriceType.ToLimitedStringParameter(Parameters.PriceType),
                    ValueDate = inputValueDate.ToOptionalDateTime(Parameters.ValueDate, false),
                    Currency = inputCurrency.ToCurrency(true)
                };
                // Result blocks until the service returns. The answer is laid out as a single
                // column.
                return RiskMetricService.GetSolvingBondYield(parameters).Result.ToColumn();
            }));
        }
        #endregion

        #region WrapperScenarioAnalysis
        /// <summary>
        ///     EL_SCENARIO_PNL excel function
        ///     Get the PnL for a specific scenario
        /// </summary>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputScenarioId">The scenario id</param>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <returns>The Risk Measure according to specified parameters</returns>
        [RiskQuantityFunction("elScenarioPnl", "Get the PnL for a specific scenario")]
        public static object[,] ElScenarioPnl(
            [AssetIds] object[] inputAssetsIds,
            [ScenarioId] object inputScenarioId,
            [CalculationsLevel] object inputCalculationLevel,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [MeasureType] object inputMeasureType)
        {
            // Asset ids come first in this function but third in ElStressScenario, so the
            // arguments are reordered here. The measure is always Pnl.
            return ElStressScenario(StressMeasureAttribute.Pnl, inputCalculationLevel, inputScenarioId, inputAssetsIds,
                inputQuantities, inputCurrency, inputMeasureType);
        }
        
        /// <summary>
        ///     EL_STRESS_DRIVER_PNL excel function
        ///     Get the PnL for a specific stress driver
        /// </summary>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputStressDriverId">The stress driver id</param>
        /// <param name="inputShockType">The shock type</param>
        /// <param name="inputShockValue">The shock value</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <returns>The Risk Measure according to specified parameters</returns>
        [RiskQuantityFunction("elStressDriverPnl", "Get the PnL for a specific stress driver")]
        public static object[,] ElStressDriverPnl(
            [CalculationsLevel(false, true)] object inputCalculationLevel,
            [StressDriverId] object inputStressDriverId,
            [ShockType] object inputShockType,
            [ShockValue] object inputShockValue,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(false)] object inputCurrency,
            [MeasureType] object inputMeasureType)
        {
            // The stress measure is always Pnl. The other arguments keep the same order as
            // ElStressDriver.
            return ElStressDriver(StressMeasureAttribute.Pnl, inputCalculationLevel, inputStressDriverId,
                inputShockType, inputShockValue, inputAssetsIds, inputQuantities, inputCurrency, inputMeasureType);
        }
        /// <summary>
        /// EL_BENCHMARK_MEASURE excel function
        /// Get benchmark measure between a portfolio and a benchmark portfolio
        /// </summary>
        /// <param name="inputMeasure">The benchmark measure type</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputBenchmarkAssetIds">The list of benchmark assets ids</param>
        /// <param name="inputBenchmarkAmountScheme">The type of benchmark amount</param>
        /// <param name="inputBenchmarkAmounts">The the list of benchmark amounts</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <param name="inputScalingHorizon">The scalling horizon parameter</param>
        /// <param name="inputLiquidityAdjusted">True if the liquidity adjusted parameter is activated</param>
        /// <returns></returns>
        [RiskQuantityFunction("elBenchmarkMeasure", "Get benchmark measure between a portfolio and a benchmark portfolio")]
        public static object[,] ElBenchmarkMeasure(
            [BenchmarkMeasure] object inputMeasure,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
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
            // The helper expects scaling horizon and liquidity adjusted before confidence level
            // and annualized, unlike the order of this function's own parameters. Arguments are
            // positional and share the object type, so a swap would still compile.
            return BenchmarkMeasure(inputMeasure, inputAssetsIds, inputQuantities, inputBenchmarkAssetIds, 
                inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency, inputRiskHorizon, inputScenarioType, 
                inputScalingHorizon, inputLiquidityAdjusted, inputConfidenceLevel, inputAnnualized, false);
        }
        
        /// <summary>
        /// EL_TRACKING_ERROR excel function
        /// Get tracking error between a portfolio and a benchmark portfolio
        /// </summary>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputBenchmarkAssetIds">The list of benchmark assets ids</param>
        /// <param name="inputBenchmarkAmountScheme">The type of benchmark amount</param>
        /// <param name="inputBenchmarkAmounts">The the list of benchmark amounts</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <returns>Tracking error measure</returns>
        [RiskQuantityFunction("elTrackingError", "Get tracking error between a portfolio and a benchmark portfolio")]
        public static object[,] ElTrackingError(
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [BenchmarkAssetIds] object[] inputBenchmarkAssetIds,
            [BenchmarkAmountScheme] object inputBenchmarkAmountScheme,
            [BenchmarkAmounts] object[] inputBenchmarkAmounts,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [ConfidenceLevel] object inputConfidenceLevel,
            [Annualized] object inputAnnualized)
        {
            // The measure is fixed to tracking error. Scaling horizon and liquidity adjusted fall
            // back to the null defaults of ElBenchmarkMeasure.
            return ElBenchmarkMeasure(BenchmarkMeasureAttribute.TrackingError, inputAssetsIds, inputQuantities, 
                inputBenchmarkAssetIds, inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency, 
                inputRiskHorizon, inputScenarioType, inputConfidenceLevel, inputAnnualized);
        }
        
        /// <summary>
        /// EL_BETA excel function
        /// Get beta measure between a portfolio and a benchmark portfolio
        /// </summary>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputBenchmarkAssetIds">The list of benchmark assets ids</param>
        /// <param name="inputBenchmarkAmountScheme">The type of benchmark amount</param>
        /// <param name="inputBenchmarkAmounts">The the list of benchmark amounts</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <returns>Beta measure</returns>
        [RiskQuantityFunction("elBeta", "Get beta measure between a portfolio and a benchmark portfolio")]
        public static object[,] ElBeta(
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [BenchmarkAssetIds] object[] inputBenchmarkAssetIds,
            [BenchmarkAmountScheme] object inputBenchmarkAmountScheme,
            [BenchmarkAmounts] object[] inputBenchmarkAmounts,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [ConfidenceLevel] object inputConfidenceLevel,
            [Annualized] object inputAnnualized)
        {
            // The measure is fixed to beta, with the same null scaling horizon and liquidity
            // defaults as the other benchmark wrappers.
            return ElBenchmarkMeasure(BenchmarkMeasureAttribute.Beta, inputAssetsIds, inputQuantities,
                inputBenchmarkAssetIds, inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency,inputRiskHorizon, 
                inputScenarioType, inputConfidenceLevel, inputAnnualized);
        }

        /// <summary>
        /// EL_L2_DISTANCE excel function
        /// Get L2 distance between a portfolio and a benchmark portfolio
        /// </summary>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputBenchmarkAssetIds">The list of benchmark assets ids</param>
        /// <param name="inputBenchmarkAmountScheme">The type of benchmark amount</param>
        /// <param name="inputBenchmarkAmounts">The the list of benchmark amounts</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputRiskHorizon">The time span used for the risk computation</param>
        /// <param name="inputScenarioType">The type of calculation scenario</param>
        /// <param name="inputConfidenceLevel">The confidence level of the risk measure</param>
        /// <param name="inputAnnualized">True if the risk measures is annualized</param>
        /// <returns>L2 distance</returns>
        [RiskQuantityFunction("elL2Distance", "Get L2 distance between a portfolio and a benchmark portfolio")]
        public static object[,] ElL2Distance(
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [BenchmarkAssetIds] object[] inputBenchmarkAssetIds,
            [BenchmarkAmountScheme] object inputBenchmarkAmountScheme,
            [BenchmarkAmounts] object[] inputBenchmarkAmounts,
            [Currency(true)] object inputCurrency,
            [RiskHorizon] object inputRiskHorizon,
            [ScenarioType] object inputScenarioType,
            [ConfidenceLevel] object inputConfidenceLevel,
            [Annualized] object inputAnnualized)
        {
            // The measure is fixed to L2 distance, with the same null defaults for scaling horizon
            // and liquidity adjusted.
            return ElBenchmarkMeasure(BenchmarkMeasureAttribute.L2Distance, inputAssetsIds, inputQuantities, 
                inputBenchmarkAssetIds, inputBenchmarkAmountScheme, inputBenchmarkAmounts, inputCurrency, 
                inputRiskHorizon, inputScenarioType, inputConfidenceLevel, inputAnnualized);
        }
        #endregion
        
        #region Exposure Functions

        /// <summary>
        /// EL_RISKFACTOR_EXPOSURE_AGGREGATE excel function
        /// Get a risk factor exposure decomposition computed for positions or portfolios aggregates
        /// </summary>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputHeaderRow">The option that tell if the header has to appears</param>
        /// <returns>A risk factor exposure decomposition</returns>
        [RiskQuantityFunction("elRiskFactorExposureAggregate", "Get a risk factor exposure decomposition of instruments (aggregated)")]
        public static object[,] ElRiskFactorExposureAggregate(
            [CalculationsLevel(false, false)] object inputCalculationLevel,
            [AssetIds] object[] inputAssetsIds,
            [Quantities] object[] inputQuantities,
            [Currency(true)] object inputCurrency,
            [HeaderRow] object inputHeaderRow
        )
        {
            // Exposure types are not offered here and are passed as null. The two flags differ
            // from the full variant: the header row comes from the caller and the aggregate flag
            // is true.
            return RiskFactorsExposures(inputCalculationLevel, inputAssetsIds, inputQuantities, inputCurrency,
                inputHeaderRow, false, true, null);
        }
        
        /// <summary>
        /// EL_RISKFACTOR_EXPOSURE_FULL excel function
        /// Get a risk factor exposure decomposition computed for instruments without aggregation
        /// </summary>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsId">The assets id</param>
        /// <param name="inputQuantity">The quantity</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputExposureTypes">The types of exposure that you would like to compute</param>
        /// <returns></returns>
        [RiskQuantityFunction("elRiskFactorExposureFull", "Get a risk factor exposure decomposition of instruments (details)")]
        public static object[,] ElRiskFactorExposureFull(
            [CalculationsLevel(false, false)] object inputCalculationLevel,
            [AssetIds(false)] object inputAssetsId,
            [Quantities(false)] object inputQuantity,
            [Currency(true)] object inputCurrency,
            [ExposureTypes] object inputExposureTypes
        )
        {
            // The single asset and quantity are wrapped into one-element arrays so the shared
            // helper can treat them as lists. The header row is forced to true and the aggregate
            // flag is false.
            return RiskFactorsExposures(inputCalculationLevel, new object[] {inputAssetsId}, new object[] {inputQuantity}, 
                inputCurrency, true, false, false, inputExposureTypes);
        }
        #endregion

        #region Performance Functions
        /// <summary>
        /// Get the performance of the positions or of the portfolio
        /// </summary>
        /// <param name="inputMeasure">The performance measure</param>
        /// <param name="inputMethodType">The method type</param>
        /// <param name="inputCalculationLevel">The calculation level by portfolio or instrument</param>
        /// <param name="inputAssetsIds">The list of assets ids</param>
        /// <param name="inputQuantities">The list of quantities</param>
        /// <param name="inputCurrency">The reference currency</param>
        /// <param name="inputMeasureType">The type of the displayed amount</param>
        /// <returns>The performance measure according to specified parameters</returns>
        [RiskQuantityFunction("elPerformanceMeasure", "Get the performance of your positions or portfolio")]
        public static object[,] ElPerformanceMeasure([PerformanceMeasure]object inputMeasure, [MethodType]object inputMethodType,  [CalculationsLevel(false, true)] object inputCalculationLevel, [AssetIds]object[] inputAssetsIds, [Quantities]object[] inputQuantities, [Currency(false)]object inputCurrency, [MeasureType]object inputMeasureType)
        {
            // Passes every argument in declaration order, followed by the trailing false flag.
            return PerformanceMeasure(inputMeasure, inputMethodType, inputCalculationLevel, inputAssetsIds, inputQuantities, inputCurrency, inputMeasureType, false);
        }
        #endregion

    }
}
