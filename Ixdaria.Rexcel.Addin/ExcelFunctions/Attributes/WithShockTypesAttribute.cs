/*
 * Optional TRUE/FALSE flag that adds a column of supported shock types, defaulting to FALSE.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class WithShockTypesAttribute : ElExcelArgumentAttribute
    {
        public WithShockTypesAttribute() : base("WithShockTypes",
            "Add the column with supported shock types",
            optional: true,
            defaultValue: BooleanFalse,
            allowedValues: BooleanValues)
        { }
    }
}
