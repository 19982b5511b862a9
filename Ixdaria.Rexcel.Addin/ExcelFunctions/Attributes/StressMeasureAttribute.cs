/*
 * Required "Measure" argument whose only allowed value is pnl, exposed as a public constant.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class StressMeasureAttribute : MeasureAttribute
    {
        public const string Pnl = "pnl";

        public StressMeasureAttribute() : base("Measure",
            "The measure to compute",
            allowedValues: new[] { Pnl })
        { }
    }
}
