/*
 * Required parallel interest-rate shift in basis points. Unlike CreditShift, it is not marked
 * optional.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class IrShiftAttribute : ElExcelArgumentAttribute
    {
        public IrShiftAttribute() : base(
            "IRShift",
            "The assumed parallel shift in interest rates expressed in basis points (bp)."
        )
        {}
    }
}
