/*
 * Optional row-display flag defaulting to FALSE. No allowed-value list is passed, so none is
 * shown.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class IsRowAttribute : ElExcelArgumentAttribute
    {
        public IsRowAttribute() : base("IsRow", "Allow to display the results by row", true, BooleanFalse) { }
    }
}
