/*
 * Static registry of prebuilt argument attributes, one shared instance for each kind of argument.
 * Each name, description and allowed list is built once and then reused. Several fields use the
 * same class with different constructor flags, giving single and multiple forms or narrower
 * allowed lists. These are ordinary objects, not applied attributes. All fields are initialised
 * together, in declaration order, when the type is first used. A constructor that throws would
 * surface as a TypeInitializationException, and values read from Defaults are fixed at that
 * moment.
 */
using Ixdaria.Rexcel.Addin.Services;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public static class Parameters
    {
        public static readonly AnnualizedAttribute Annualized = new AnnualizedAttribute();
        public static readonly ApiKeyAttribute ApiKey = new ApiKeyAttribute();
        public static readonly JwtTokenAttribute JwtToken = new JwtTokenAttribute();
        /// <summary>
        /// Single form, named "AssetID", with a description that omits "or multiple".
        /// </summary>
        public static readonly AssetIdsAttribute AssetId = new AssetIdsAttribute(false);
        /// <summary>
        /// Multiple form, named "AssetIDs". The true argument matches the constructor default.
        /// </summary>
        public static readonly AssetIdsAttribute AssetIds = new AssetIdsAttribute(true);
        public static readonly AssetMeasureTypeAttribute AssetMeasureType = new AssetMeasureTypeAttribute();
        /// <summary>
        /// Uses the parameterless constructor, so Positions, Portfolio and Contributions names are
        /// all allowed.
        /// </summary>
        public static readonly CalculationsLevelAttribute CalculationsLevel = new CalculationsLevelAttribute();
        /// <summary>
        /// The arguments are (contributionsEnable, portfolioEnable), so this form allows only
        /// Positions and Portfolio.
        /// </summary>
        public static readonly CalculationsLevelAttribute CalculationsLevelWithoutContributions
            = new CalculationsLevelAttribute(false, true);

        /// <summary>
        /// With both flags false, Positions is the only allowed value.
        /// </summary>
        public static readonly CalculationsLevelAttribute CalculationsLevelOnlyPositions
            = new CalculationsLevelAttribute(false, false);
        public static readonly Cs01Attribute Cs01 = new Cs01Attribute();
        public static readonly ConfidenceLevelAttribute ConfidenceLevel = new ConfidenceLevelAttribute();
        /// <summary>
        /// Optional, with Defaults.Currency as the stated default and the "local" hint.
        /// </summary>
        public static readonly CurrencyAttribute Currency = new CurrencyAttribute();
        /// <summary>
        /// Required form, with no "(Optional)" prefix, no default line and no "local" hint.
        /// </summary>
        public static readonly CurrencyAttribute CurrencyRequired = new CurrencyAttribute(true);
        public static readonly CreditShiftAttribute CreditShift = new CreditShiftAttribute();
        /// <summary>
        /// Named "Measure" like several other measure fields below, so an equal Name does not mean
        /// equal allowed values.
        /// </summary>
        public static readonly CurrentMeasureAttribute CurrentMeasure = new CurrentMeasureAttribute();
        public static readonly ConvexityAttribute Convexity = new ConvexityAttribute();
        public static readonly Dv01Attribute Dv01 = new Dv01Attribute();
        public static readonly IrShiftAttribute IrShift = new IrShiftAttribute();
        public static readonly IsRowAttribute IsRow = new IsRowAttribute();
        public static readonly LengthAttribute Length = new LengthAttribute();
        /// <summary>
        /// Generic measure argument with no allowed-value list, unlike the specialised measure
        /// fields.
        /// </summary>
        public static readonly MeasureAttribute Measure = new MeasureAttribute();
        public static readonly MeasureTypeAttribute MeasureType = new MeasureTypeAttribute();
        public static readonly PortfolioCurrencyAttribute PortfolioCurrency = new PortfolioCurrencyAttribute();
        public static readonly PortfolioValueAttribute PortfolioValue = new PortfolioValueAttribute();
        public static readonly QuantitiesAttribute Quantities = new QuantitiesAttribute();
        /// <summary>
        /// Single form, named "Quantity". Its description and default "1" are the same as for
        /// Quantities.
        /// </summary>
        public static readonly QuantitiesAttribute Quantity = new QuantitiesAttribute(false);
        public static readonly QuantityMainAttribute QuantityMain = new QuantityMainAttribute();
        public static readonly QuantityOverrideAttribute QuantityOverride = new QuantityOverrideAttribute();
        public static readonly RiskHorizonAttribute RiskHorizon = new RiskHorizonAttribute();
        public static readonly ScalingHorizonAttribute ScalingHorizon = new ScalingHorizonAttribute();
        public static readonly LiquidityAdjustedAttribute LiquidityAdjusted = new LiquidityAdjustedAttribute();
        public static readonly RiskMeasureAttribute RiskMeasure = new RiskMeasureAttribute();
        /// <summary>
        /// Allows only var, es and volatility, while RiskMeasure also allows average-loss.
        /// </summary>
        public static readonly RiskMeasureAttribute RiskMeasureWithoutAverageLoss = new RiskMeasureAttribute(false);
        public static readonly ScenarioIdAttribute ScenarioId = new ScenarioIdAttribute();
        public static readonly ScenarioTypeAttribute ScenarioType = new ScenarioTypeAttribute();
        public static readonly ShockTypeAttribute ShockType = new ShockTypeAttribute();
        public static readonly ShockValueAttribute ShockValue = new ShockValueAttribute();
        public static readonly StressDriverIdAttribute StressDriverId = new StressDriverIdAttribute();
        public static readonly StressMeasureAttribute StressMeasure = new StressMeasureAttribute();
        public static readonly TimeHorizonAttribute TimeHorizon = new TimeHorizonAttribute();
        public static readonly TaxonsAttribute Taxons = new TaxonsAttribute();
        /// <summary>
        /// Leaves out the sentence requiring the weights to sum to 100%, which Weights includes.
        /// </summary>
        public static readonly WeightsAttribute WeightsWithoutSumValidation = new WeightsAttribute(false);
        /// <summary>
        /// Binds to the parameterless constructor, which forwards true.
        /// </summary>
        public static readonly WeightsAttribute Weights = new WeightsAttribute();
        public static readonly YieldMeasureAttribute YieldMeasure = new YieldMeasureAttribute();
        public static readonly PriceAttribute Price = new PriceAttribute();
        public static readonly PriceTypeAttribute PriceType = new PriceTypeAttribute();
        public static readonly PricesAttribute Prices = new PricesAttribute();
        public static readonly ValueDateAttribute ValueDate = new ValueDateAttribute();
        /// <summary>
        /// The four benchmark fields that follow give the benchmark's measure, ids, amounts and
        /// amount scheme.
        /// </summary>
        public static readonly BenchmarkMeasureAttribute BenchmarkMeasure = new BenchmarkMeasureAttribute();
        public static readonly BenchmarkAssetIdsAttribute BenchmarkAssetIds = new BenchmarkAssetIdsAttribute();
        public static readonly BenchmarkAmountsAttribute BenchmarkAmounts = new BenchmarkAmountsAttribute();
        public static readonly BenchmarkAmountSchemeAttribute BenchmarkAmountScheme = new BenchmarkAmountSchemeAttribute();
        public static readonly MethodologyAttribute Methodology = new MethodologyAttribute();
        public static readonly HeaderRowAttribute HeaderRow = new HeaderRowAttribute();
        public static readonly ExposureTypesAttribute ExposureTypes = new ExposureTypesAttribute();
        public static readonly StressScenarioTypeAttribute StressScenarioType = new StressScenarioTypeAttribute();
        public static readonly WithDescriptionAttribute WithDescription = new WithDescriptionAttribute();
        public static readonly WithShockTypesAttribute WithShockTypes = new WithShockTypesAttribute();
        public static readonly ShowDetailsAttribute ShowDetails = new ShowDetailsAttribute();
        public static readonly ShowAggregatedWeightsAttribute ShowAggregatedWeights = new ShowAggregatedWeightsAttribute();
        public static readonly MethodTypeAttribute MethodType = new MethodTypeAttribute();
        public static readonly PerformanceMeasureAttribute PerformanceMeasure = new PerformanceMeasureAttribute();
        public static readonly BacktestMeasureAttribute BacktestMeasure = new BacktestMeasureAttribute();
        public static readonly ExPostMeasureAttribute ExPostMeasure = new ExPostMeasureAttribute();
        /// <summary>
        /// StartDate is required, while EndDate below is optional with a descriptive default.
        /// </summary>
        public static readonly StartDateAttribute StartDate = new StartDateAttribute();
        public static readonly EndDateAttribute EndDate = new EndDateAttribute();
        public static readonly RebalancingFrequencyAttribute RebalancingFrequency = new RebalancingFrequencyAttribute();
        public static readonly SamplingFrequencyAttribute SamplingFrequency = new SamplingFrequencyAttribute();
        public static readonly MetricPeriodAttribute MetricPeriod = new MetricPeriodAttribute();
        public static readonly CashFlowMeasureAttribute CashFlowMeasure = new CashFlowMeasureAttribute();
        public static readonly TimeAggregationAttribute TimeAggregation = new TimeAggregationAttribute();
        public static readonly AllDatesAttribute AllDates = new AllDatesAttribute();
        public static readonly DisplayDatesAttribute DisplayDates = new DisplayDatesAttribute();
        public static readonly DisplayCashflowTypeAttribute DisplayCashflowType = new DisplayCashflowTypeAttribute();
        public static readonly RowDirectionAttribute RowDirection = new RowDirectionAttribute();
    }
}
