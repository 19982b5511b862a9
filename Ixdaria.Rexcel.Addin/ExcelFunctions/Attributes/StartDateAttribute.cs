/*
 * Required start date in ISO8601 or Excel date form. Unlike EndDate, it has no default.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class StartDateAttribute : ElExcelArgumentAttribute
    {
        public StartDateAttribute() : base(
                "StartDate",
                "Start date of the measure period. Accepted formats: ISO8601 (YYYY-MM-DD) and Excel DateTime"
                )
        { }
    }
}
