/*
 * Required backtest measure argument. Its five public constants hold the exact strings listed as
 * allowed values, so other code can reuse them.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class BacktestMeasureAttribute : MeasureAttribute
    {
        public const string Performance = "performance";
        public const string Price = "price";
        public const string Volatility = "volatility";
        public const string SharpeRatio = "sharpe-ratio";
        public const string MaxDrawdown = "max-drawdown";

        /// <summary>
        /// No name is passed, so MeasureAttribute's default name "Measure" applies. A null
        /// defaultValue leaves out the "Default value" line.
        /// </summary>
        public BacktestMeasureAttribute() : base(
                description: "The measure to compute",
                defaultValue: null,
                allowedValues: new[] { Performance, Price, Volatility, SharpeRatio, MaxDrawdown }
                )
        { }
    }
}
