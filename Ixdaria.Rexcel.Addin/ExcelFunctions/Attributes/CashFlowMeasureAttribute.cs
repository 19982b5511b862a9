/*
 * Required "Measure" argument whose only allowed value is expected-values, published as a constant
 * for reuse.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class CashFlowMeasureAttribute : MeasureAttribute
    {
        public const string ExpectedValues = "expected-values";

        public CashFlowMeasureAttribute() : base("Measure",
            "The measure to compute",
            allowedValues: new[] { ExpectedValues })
        { }
    }
}
