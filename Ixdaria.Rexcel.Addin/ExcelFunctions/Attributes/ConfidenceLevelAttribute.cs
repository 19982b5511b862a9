/*
 * Optional VaR/ES confidence level. The interpolated default formats 95D as "95", so the help
 * shows "95%".
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ConfidenceLevelAttribute : ElExcelArgumentAttribute
    {
        public ConfidenceLevelAttribute() : base("ConfidenceLevel",
            "The confidence level for the tail statistics estimators VaR and ES. A number in percent between 85 and 99 [%]",
            optional: true,
            defaultValue: $"{95D}%") { }
    }
}
