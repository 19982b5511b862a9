/*
 * Required "Measure" argument for ex-post statistics, with six allowed codes exposed as public
 * constants.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ExPostMeasureAttribute : MeasureAttribute
    {
        public const string Performance = "performance";
        public const string Volatility = "volatility";
        public const string MaxDrawdown = "max-drawdown";
        public const string SharpeRatio = "sharpe-ratio";
        public const string TimeToRecovery = "time-to-recovery";
        public const string HistoricalVarMonthly95 = "historical-var-monthly-95";

        /// <summary>
        /// The help lists values in array order, where sharpe-ratio comes before max-drawdown,
        /// unlike the constant order. A null default leaves out the "Default value" line.
        /// </summary>
        public ExPostMeasureAttribute() : base(
                description: "The measure to compute",
                defaultValue: null,
                allowedValues: new[] { Performance, Volatility, SharpeRatio, MaxDrawdown, TimeToRecovery, HistoricalVarMonthly95 }
                )
        { }
    }
}
