/*
 * Optional end date in ISO8601 or Excel date form. The default is the descriptive text "latest
 * computation date".
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class EndDateAttribute : ElExcelArgumentAttribute
    {
        public EndDateAttribute() : base(
                "EndDate",
                "End date of the measure period. Accepted formats: ISO8601 (YYYY-MM-DD) and Excel DateTime",
                true,
                "latest computation date"
                )
        { }
    }
}
