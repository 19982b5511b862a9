/*
 * Optional TRUE/FALSE flag for adding a header row to the result, defaulting to FALSE when left
 * out.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class HeaderRowAttribute : ElExcelArgumentAttribute
    {
        public HeaderRowAttribute()
            : base(
                name: "HeaderRow",
                description: "Add the header row",
                optional: true,
                defaultValue: BooleanFalse,
                allowedValues: BooleanValues
            )
        { }
    }
}
