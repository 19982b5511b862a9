/*
 * Required scenario horizon in business days. The allowed values are the strings "10", "30" and
 * "252".
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class TimeHorizonAttribute : ElExcelArgumentAttribute
    {
        public TimeHorizonAttribute() : base("TimeHorizon",
            "The scenarios time horizon in business days, corresponding to the desired risk horizon.",
            allowedValues: new[] { "10", "30", "252" }) { }
    }
}
