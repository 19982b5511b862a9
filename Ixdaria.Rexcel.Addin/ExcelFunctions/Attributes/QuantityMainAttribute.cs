/*
 * Required argument for a main quantity, with no default or allowed list.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class QuantityMainAttribute : ElExcelArgumentAttribute
    {
        public QuantityMainAttribute() : base(
                "QuantityMain", "A main quantity")
        {
        }
    }
}
