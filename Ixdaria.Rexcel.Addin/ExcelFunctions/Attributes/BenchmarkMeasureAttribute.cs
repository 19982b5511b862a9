/*
 * Required "Measure" argument for comparing a portfolio with its benchmark, with its three allowed
 * codes exposed as public constants.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class BenchmarkMeasureAttribute : MeasureAttribute
    {
        public const string TrackingError = "tracking-error";
        public const string Beta = "beta";
        public const string L2Distance = "l2-distance";

        /// <summary>
        /// A constant added above appears in the help only if it is also added to this array.
        /// </summary>
        public BenchmarkMeasureAttribute() : base("Measure",
            "The benchmark measure to be computed on both portfolio and benchmark portfolio",
            allowedValues: new[]
            {
                TrackingError,
                Beta,
                L2Distance,
            }
        )
        { }

    }
}
