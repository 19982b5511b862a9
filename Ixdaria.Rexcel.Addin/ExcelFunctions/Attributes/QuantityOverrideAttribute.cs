/*
 * Required argument for a replacement quantity, with no default or allowed list.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class QuantityOverrideAttribute : ElExcelArgumentAttribute
    {
        public QuantityOverrideAttribute() : base(
                "QuantityOverride", "A replacement quantity")
        {
        }
    }
}
