/*
 * Optional argument for including all dates, defaulting to FALSE, with TRUE and FALSE allowed.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class AllDatesAttribute : ElExcelArgumentAttribute
    {
        public AllDatesAttribute()
            : base("AllDates", "Include all dates in the output", true, BooleanFalse, BooleanValues)
        { }
    }
}
