/*
 * Optional risk-classification methodology defaulting to "2017q4", with "2017q4" and "2020q3" as
 * the only listed values.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class MethodologyAttribute : ElExcelArgumentAttribute
    {
        public MethodologyAttribute() : base(
            "Methodology",
            "The name of the methodology to be used for risk value classification",
            optional: true,
            defaultValue: "2017q4",
            allowedValues: new[] { "2017q4", "2020q3"
            })
        { }
    }
}
