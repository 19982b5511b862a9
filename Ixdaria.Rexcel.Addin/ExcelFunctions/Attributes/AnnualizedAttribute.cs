/*
 * Optional TRUE/FALSE argument for annualizing results. Unlike most boolean flags here it defaults
 * to TRUE, so leaving it out gives annualized figures.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class AnnualizedAttribute : ElExcelArgumentAttribute
    {
        public AnnualizedAttribute() : base("Annualized",
            "Whether the result should be expressed as an annualized figure",
            optional: true,
            defaultValue: BooleanTrue,
            allowedValues: BooleanValues
        )
        {
        }
    }
}
