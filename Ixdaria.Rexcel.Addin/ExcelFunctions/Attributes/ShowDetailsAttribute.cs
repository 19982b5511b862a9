/*
 * Optional TRUE/FALSE flag for extra risk context about the chosen methodology, defaulting to
 * FALSE.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ShowDetailsAttribute : ElExcelArgumentAttribute
    {
        public ShowDetailsAttribute()
            : base("ShowDetails", "Additionally show risk context for picked methodology", true, BooleanFalse, BooleanValues)
        { }
    }
}
