/*
 * Optional price type defaulting to "clean", with "clean" and "dirty" allowed. The arguments are
 * passed by position.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class PriceTypeAttribute : ElExcelArgumentAttribute
    {
        public PriceTypeAttribute() : base("PriceType",
            "The type of the price: dirty - the price with accrued interest, clean - without interest", true, "clean",
            new[]
            {
                "clean",
                "dirty",
            })
        { }
    }
}
