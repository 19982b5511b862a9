using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Models;
using Ixdaria.Rexcel.Addin.Parsers;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Forecast.dto;
using Ixdaria.Rexcel.Recco2.Dto;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Extensions
{
    /// <summary>Turns raw Excel arguments into typed parameters (facade over the parsers).</summary>
    public static class InputExtensions
    {
        public static List<AssetResource> ToAssetResources(this object[] inputs) => AssetResourceParser.ParseAll(inputs);

        public static AssetResource ToAssetResource(this object input) => AssetResourceParser.Parse(input);

        public static List<double?> ToWeights(this object[] inputs, ElExcelArgumentAttribute attr = null) =>
            ValueParser.ParseAllWeights(inputs, attr);

        public static List<double?> ToQuantities(this object[] inputs, ElExcelArgumentAttribute attr = null) =>
            ValueParser.ParseAllQuantities(inputs, attr);

        public static List<double?> ToPrices(this object[] inputs) => ValueParser.ParseAllPrices(inputs);

        public static Currency ToCurrency(this object input, bool isBenchmark = false) => CurrencyParser.Parse(input, isBenchmark);

        public static string ToMeasure(this object input, ElExcelArgumentAttribute attr) => MeasureParser.Parse(input, attr);

        public static CalculationLevel ToCalculationLevel(this object input, ElExcelArgumentAttribute attr = null) =>
            CalculationLevelParser.Parse(input, attr);

        public static int? ToRiskHorizon(this object input) => PrimitiveParser.ParseInt(input, Parameters.RiskHorizon);

        public static int? ToIntOrNull(this object input, ElExcelArgumentAttribute attr) => PrimitiveParser.ParseInt(input, attr);

        public static int ToInt(this object input, ElExcelArgumentAttribute attr) =>
            PrimitiveParser.ParseInt(input, attr) ?? throw new MissingParameterException(attr);

        public static bool? ToBoolOrNull(this object input, ElExcelArgumentAttribute attr) => PrimitiveParser.ParseBool(input, attr);

        public static bool ToBoolOrDefault(this object input, ElExcelArgumentAttribute attr, bool defaultValue) =>
            PrimitiveParser.ParseBool(input, attr) ?? defaultValue;

        public static double ToDouble(this object input, ElExcelArgumentAttribute attr) => ValueParser.Parse(input, attr) ?? 0;

        public static double? ToConfidenceLevel(this object input) => ConfidenceLevelParser.Parse(input);

        public static ScenarioType ToScenarioType(this object input) => ScenarioTypeParser.Parse(input);

        public static MeasureType ToMeasureType(this object input) => MeasureTypeParser.Parse(input);

        public static AmountScheme ToAmountScheme(this object input, ElExcelArgumentAttribute attr) =>
            AmountSchemeParser.Parse(input, attr);

        public static List<List<TaxonItem>> ToTaxons(this object input) => TaxonsParser.ParseAll(input);

        public static int ToScenarioId(this object input) => input.ToInt(Parameters.ScenarioId);

        public static string ToStressDriverId(this object input) => StressDriverIdParser.Parse(input);

        public static ShockType ToShockType(this object input) => ShockTypeParser.Parse(input);

        public static List<ExposureType> ToExposureTypes(this object input) => ExposureTypesParser.Parse(input);

        public static DateTime ToDateTime(this object input, ElExcelArgumentAttribute attr) => DateTimeParser.Parse(input, attr);

        public static DateTime? ToOptionalDateTime(this object input, ElExcelArgumentAttribute attr, bool allowPeriods = false) =>
            DateTimeParser.ParseOptional(input, attr, allowPeriods);

        public static CashFlowTimeAggregation ToTimeAggregation(this object input) => CashFlowTimeAggregationParser.Parse(input);

        public static RebalancingFrequency ToRebalancingFrequency(this object input) => RebalancingFrequencyParser.Parse(input);

        public static SamplingFrequency ToSamplingFrequency(this object input) => SamplingFrequencyParser.Parse(input);

        public static StressScenarioType ToStressScenarioType(this object input) => StressScenarioTypeParser.Parse(input);

        public static string ToLimitedStringParameter(this object input, ElExcelArgumentAttribute attr) =>
            LimitedStringParameterParser.Parse(input, attr);
    }
}
