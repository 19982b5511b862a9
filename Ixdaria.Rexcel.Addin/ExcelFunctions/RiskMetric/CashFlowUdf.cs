/*
 * Exposes an Excel function that turns raw worksheet arguments into a cash-flow request, sends it
 * to the risk metric service and returns the answer as an Excel array. An extension method
 * converts each argument, and some calls pass their fallback values inline. The measure type is
 * fixed to absolute and amounts are always read as quantities. The whole body runs as a lambda
 * passed to the inherited ExecuteSafe.
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;
using ExcelDna.Integration;
using static Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes.Parameters;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.RiskMetric
{
    public class CashFlowUdf : BaseRiskMetric
    {
        [RiskQuantityFunction("elCashFlow", "Get cashflow")]
        public static object[,] ElCashFlow(
        [CashFlowMeasure] object inputMeasure,
        [CalculationsLevel(false, true)] object inputCalculationLevel,
        [AssetIds(true)] object[] inputAssetsIds,
        [Quantities(true)] object[] inputQuantities,
        [Currency(false)] object inputCurrency,
        [StartDate] object inputStartDate,
        [EndDate] object inputEndDate,
        [TimeAggregation] object inputTimeAggregation,
        [DisplayCashflowType] object inputDisplayCashflowType,
        [DisplayDates] object inputDisplayDates,
        [AllDates] object inputAllDates,
        [RowDirection] object inputRowDirection)
        {
            return  ExecuteSafe(() =>
            {
                // Asset ids are the only input checked as mandatory before conversion starts; the
                // other inputs go straight to their converters.
                ExcelUtils.CheckMandatoryParameter(inputAssetsIds, Parameters.AssetIds);

                // Start date is converted as a required date while end date goes through the
                // optional converter, so only the end of the range may be left blank.
                var param = new Services.RiskMetric.Parameters.CashFlowParameters
                {
                    Measure = inputMeasure.ToMeasure(CashFlowMeasure),
                    CalculationLevel = inputCalculationLevel.ToCalculationLevel(),
                    Resources = inputAssetsIds.ToAssetResources(),
                    Amounts = inputQuantities.ToQuantities(),
                    Currency = inputCurrency.ToCurrency(false),
                    StartDate = inputStartDate.ToDateTime(StartDate),
                    EndDate = inputEndDate.ToOptionalDateTime(EndDate, true),
                    TimeAggregation = inputTimeAggregation.ToTimeAggregation(),
                    AllDates = inputAllDates.ToBoolOrDefault(AllDates, false),
                    DisplayDates = inputDisplayDates.ToBoolOrDefault(DisplayDates, true),
                    DisplayCashflowType = inputDisplayCashflowType.ToBoolOrDefault(DisplayCashflowType, false),
                    RowDirection = inputRowDirection.ToBoolOrDefault(Parameters.RowDirection, true),
                    MeasureType = Recco2.Enums.MeasureType.Absolute,
                    AmountScheme = AmountScheme.Quantity
                };

                // ToTable reshapes the service result into the object[,] that Excel receives from
                // the function.
                return RiskMetricService.GetCashFlow(param).Result.ToTable();
            });
        }
    }
}
