/*
 * Optional parallel credit-curve shift in basis points, with no default or allowed values in its
 * help.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class CreditShiftAttribute : ElExcelArgumentAttribute
    {
        public CreditShiftAttribute() : base(
            "CreditShift",
            "The assumed parallel shift in the assets credit curve expressed in basis points (bp).",
            true
        )
        {}
    }
}
