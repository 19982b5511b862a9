/*
 * Optional quantities matched to asset ids, defaulting to "1". The multiple flag only switches the
 * name between Quantities and Quantity.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class QuantitiesAttribute : ElExcelArgumentAttribute
    {
        public QuantitiesAttribute(bool multiple = true) : base(
            multiple? "Quantities" : "Quantity",
            "Asset quantities in the same order as the specified asset ids",
            optional: true,
            defaultValue: "1") { }
    }
}
