/*
 * Optional convexity argument. Passing only true marks it optional, with no default or allowed
 * list in the help.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ConvexityAttribute : ElExcelArgumentAttribute
    {
        public ConvexityAttribute() : base(
            "Convexity",
            "The convexity of the asset: measures the non-linearity of the assets interest rate sensitivity.",
            true
        )
        {}
    }
}
