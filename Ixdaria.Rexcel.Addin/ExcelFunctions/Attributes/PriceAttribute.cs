/*
 * Required current price for which a yield is computed.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class PriceAttribute : ElExcelArgumentAttribute
    {
        public PriceAttribute() : base("Price", "The current price for which the yield is needed") { }
    }
}
