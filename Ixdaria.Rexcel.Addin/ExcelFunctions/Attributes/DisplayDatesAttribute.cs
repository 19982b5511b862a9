/*
 * Optional flag for including dates in the output, defaulting to TRUE.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class DisplayDatesAttribute : ElExcelArgumentAttribute
    {
        public DisplayDatesAttribute()
            : base("DisplayDates", "Display dates in the output", true, BooleanTrue, BooleanValues)
        { }
    }
}
