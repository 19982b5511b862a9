/*
 * Required "YieldMeasure" argument naming the bond measure to solve, limited to ytm, ytc, ytp and
 * current-yield.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class YieldMeasureAttribute : ElExcelArgumentAttribute
    {
        public YieldMeasureAttribute() : base("YieldMeasure",
            "Bond measure to be solved",
            allowedValues: new[]
            {
                "ytm",
                "ytc",
                "ytp",
                "current-yield"
            })
        { }
    }
}
