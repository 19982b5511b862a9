/*
 * Optional per-unit prices matched to asset ids. The default text says they are retrieved
 * internally.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class PricesAttribute : ElExcelArgumentAttribute
    {
        public PricesAttribute() : base("Prices",
            "Asset prices per unit of quantity in the same orders as the specified asset ids",
            optional: true,
            defaultValue: "retrieved internally") { }
    }
}
