/*
 * Optional rebalancing strategy defaulting to "none", with none, monthly, quarterly and annually
 * as the listed values.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class RebalancingFrequencyAttribute : ElExcelArgumentAttribute
    {
        public RebalancingFrequencyAttribute() : base(
                "RebalancingFrequency",
                "Portfolio re-balancing strategy",
                true,
                "none",
                new[] { "none", "monthly", "quarterly", "annually" }
                )
        { }
    }
}
