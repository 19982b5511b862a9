/*
 * Optional TRUE/FALSE flag for displaying results in row direction. Unlike HeaderRow, it defaults
 * to TRUE.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class RowDirectionAttribute : ElExcelArgumentAttribute
    {
        public RowDirectionAttribute() : base("RowDirection",
            "Display results in row direction",
            optional: true,
            defaultValue: BooleanTrue,
            allowedValues: BooleanValues)
        { }
    }
}
