/*
 * Required argument for the performance calculation method. Its only allowed value,
 * market-assumptions, is kept as a public constant, and optional is passed as false explicitly.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MethodTypeAttribute : ElExcelArgumentAttribute
    {
        public const string MarketAssumptions = "market-assumptions";

        public MethodTypeAttribute() : base(
                "MethodType", "The method to use for the performance measure calculation",
                optional: false,
                allowedValues: new[] { MarketAssumptions })
        { }
    }
}
