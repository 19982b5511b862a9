/*
 * Optional flag for showing cashflow type information, defaulting to FALSE, with TRUE and FALSE
 * allowed.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class DisplayCashflowTypeAttribute : ElExcelArgumentAttribute
    {
        public DisplayCashflowTypeAttribute()
            : base("DisplayCashflowType", "Display cashflow type information", true, BooleanFalse, BooleanValues)
        { }
    }
}
