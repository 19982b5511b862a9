/*
 * Optional cashflow time aggregation defaulting to monthly, with daily and monthly as the only
 * listed values.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class TimeAggregationAttribute : ElExcelArgumentAttribute
    {
        public TimeAggregationAttribute() : base(
                "TimeAggregation",
                "Time aggregation for the cashflow",
                true,
                "monthly",
                new string[] { "daily", "monthly" }
                )
        { }
    }
}
