/*
 * Required "Measure" argument for performance calculations, allowing expected-return and
 * sharpe-ratio, both exposed as public constants.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class PerformanceMeasureAttribute : MeasureAttribute
    {
        public const string ExpectedReturn = "expected-return";
        public const string SharpeRatio = "sharpe-ratio";

        public PerformanceMeasureAttribute() : base(
                "Measure",
                "The measure to compute",
                allowedValues: new[] { ExpectedReturn, SharpeRatio }
                )
        { }
    }
}
