/*
 * Optional liquidity flag whose default text comes from Defaults.LiquidityAdjusted.ToString(),
 * read when the attribute is constructed.
 */
using Ixdaria.Rexcel.Addin.Services;

namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class LiquidityAdjustedAttribute : ElExcelArgumentAttribute
    {
        public LiquidityAdjustedAttribute() : base("LiquidityAdjusted",
            "Specify whether the risk measure should take into account liquidity risk",
            optional: true,
            defaultValue: Defaults.LiquidityAdjusted.ToString()) { }
    }
}
