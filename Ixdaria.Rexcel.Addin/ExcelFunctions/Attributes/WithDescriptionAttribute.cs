/*
 * Optional TRUE/FALSE flag that adds a scenario-name column to the result, defaulting to FALSE.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class WithDescriptionAttribute : ElExcelArgumentAttribute
    {
        public WithDescriptionAttribute() : base("WithDescription",
            "Add the column with scenario name",
            optional: true,
            defaultValue: BooleanFalse,
            allowedValues: BooleanValues)
        { }

    }
}
