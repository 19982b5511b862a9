/*
 * Optional backtest sampling frequency defaulting to monthly. It lists weekly, monthly, quarterly
 * and annually, with no "none" option.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class SamplingFrequencyAttribute : ElExcelArgumentAttribute
    {
        public SamplingFrequencyAttribute() : base(
                "SamplingFrequency",
                "The sampling frequency of the backtest",
                true,
                "monthly",
                new[] { "weekly", "monthly", "quarterly", "annually" }
                )
        { }
    }
}
