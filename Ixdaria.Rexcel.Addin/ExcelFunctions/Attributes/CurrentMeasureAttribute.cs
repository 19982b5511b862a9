/*
 * Required "Measure" argument for current valuation and sensitivity measures. Ten public constants
 * hold the allowed codes so their exact strings can be reused.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class CurrentMeasureAttribute : MeasureAttribute
    {
        public const string Theta = "theta";
        public const string Npv = "npv";
        public const string Cva = "cva";
        public const string Delta = "delta";
        public const string Gamma = "gamma";
        public const string Vega = "vega";
        public const string Convexity = "convexity";
        /// <summary>
        /// DV01 and CS01 are stored in upper case while the other codes are lower case, so any
        /// exact string comparison must keep that case.
        /// </summary>
        public const string Dv01 = "DV01";
        public const string Cs01 = "CS01";
        public const string Duration = "duration";

        /// <summary>
        /// The help lists values in this array's order, starting with npv, not in the order the
        /// constants are declared.
        /// </summary>
        public CurrentMeasureAttribute() : base("Measure",
            "The measure to compute",
            allowedValues: new[]
            {
                Npv,
                Cva,
                Delta,
                Gamma,
                Theta,
                Vega,
                Convexity,
                Dv01,
                Cs01,
                Duration
            })
        { }
    }
}
